/*
 * An exception that names an attribute type as unsupported and keeps that Type.
 */
namespace Dalvinia.Data.Access
{
	using System;

	public class UnknownAttributeTypeException : Exception
	{
		public UnknownAttributeTypeException(Type type) : base("Attribute type " + type.Name + " is not supported")
		{
			Type = type;
		}
		
		public Type Type { get; protected set; }
	}
}

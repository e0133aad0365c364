using System;

namespace Dalvinia.Service
{
	/// <summary>
	/// A query parameter sent with every request for a model type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class ServiceParameter : Attribute
	{
		public ServiceParameter(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }
	}
}

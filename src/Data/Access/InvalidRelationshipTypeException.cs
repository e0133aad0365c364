/*
 * An exception that carries the relationship whose type was rejected and puts that type into its
 * message.
 */
namespace Dalvinia.Data.Access
{
	using System;
	using global::Dalvinia.Data.Store;
	
	public class InvalidRelationshipTypeException : Exception
	{
		public InvalidRelationshipTypeException(ManagedRelationship relationship) : base("Invalid relationship type " + relationship.Type)
		{
			Relationship = relationship;
		}

		/// <summary>
		/// The extra message follows the type after ". ", for example "Invalid relationship type X.
		/// detail".
		/// </summary>
		public InvalidRelationshipTypeException(ManagedRelationship relationship, string message) : base("Invalid relationship type " + relationship.Type + ". " + message)
		{
			Relationship = relationship;
		}
		
		public ManagedRelationship Relationship { get; protected set; }
	}
}

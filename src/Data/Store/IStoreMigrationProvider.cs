/*
 * Declares a schema migration that adds or removes entity types and their properties and
 * relationships. Perform returns a bool.
 */
using System;

namespace Dalvinia.Data.Store

{
	public interface IStoreMigrationProvider
	{
		bool Perform();

		void AddEntity(Type entity);
		void RemoveEntity(Type entity);

		void AddProperty(Type entity, ManagedProperty property);
		void RemoveProperty(Type entity, ManagedProperty property);

		void AddRelationship(Type entity, ManagedRelationship relationship);
		void RemoveRelationship(Type entity, ManagedRelationship relationship);
	}

}

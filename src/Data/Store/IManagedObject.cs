/*
 * Declares the contract for an object tracked by an IManagedObjectContext. It exposes an
 * identifier, new, fault and changed state, and typed attribute access by name or by attribute
 * descriptor. It also has callbacks through which a store and relationship collections report
 * loaded values, persisted changes and dirty-state transitions back to the object.
 */
using System.Collections.Generic;

namespace Dalvinia.Data.Store
{
	public interface IManagedObject
	{
		string ObjectID { get; }

		bool IsNew { get; }
		bool IsFault { get; }

		bool HasChanges { get; }
		IManagedObjectContext Context { get; }

		IReadOnlyDictionary<string, object> UpdatedProperties { get; }
		IReadOnlyDictionary<string, ManagedObjectCollection> UpdatedRelationships { get; }

		T GetValue<T>(string attributeName);
		T GetValue<T>(ManagedAttribute attribute);
		void SetValue<T>(string attributeName, T value);
		void SetValue<T>(ManagedAttribute attribute, T value);

		void ChangesPersisted(PersistentStore store);
		ManagedObjectCollection GetCollectionForRelationship(ManagedRelationship relationship);

		/// <summary>
		/// Receives the property and relationship values a store loaded for this object, each keyed
		/// by a string.
		/// </summary>
		void FaultFired(PersistentStore store, Dictionary<string, object> propertyValues, Dictionary<string, ManagedObjectCollection> relationshipValues);
		/// <summary>
		/// Lets a relationship collection tell its owning object when it gains or loses unsaved
		/// changes.
		/// </summary>
		void CollectionDidEnterDirtyState(ManagedObjectCollection collection);
		void CollectionDidLeaveDirtyState(ManagedObjectCollection collection);

		void DidAddToRelationship(IManagedObject entity, ManagedRelationship relationship);
		void DidRemoveFromRelationship(IManagedObject entity, ManagedRelationship relationship);
	}
}

/*
 * Declares the unit-of-work surface that managed objects talk to. It registers inserted, updated,
 * deleted and loaded objects and issues new identifiers per type. It fetches by identifier, by one
 * property value or all of a type, and fires faults singly or in batches. It saves synchronously
 * or asynchronously, or discards or resets pending changes.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Threading.Tasks;

namespace Dalvinia.Data.Store
{
	public interface IManagedObjectContext
	{
		bool HasChanges { get; }

		void InsertObject(IManagedObject managedObject);
		void UpdateObject(IManagedObject managedObject);
		void DeleteObject(IManagedObject managedObject);
		void DidLoadObject(IManagedObject managedObject);

		string NewObjectID<T>() where T : IManagedObject;
		string NewObjectID(Type type);

		IManagedObject FetchObjectOfTypeWhere(Type type, string property, object value);
		T FetchObjectWhere<T>(string property, object value) where T : IManagedObject;
		T[] FetchAll<T>() where T : IManagedObject;

		void FireFaultForObject<T>(T managedObject) where T : IManagedObject;
		void FireFaultForObjects<T>(IEnumerable<T> managedObjects) where T : IManagedObject;

		/// <summary>
		/// Unlike FetchObjectWithID, takes the type as a runtime value and returns the untyped
		/// interface.
		/// </summary>
		IManagedObject FetchedObjectWithID(Type type, string objectID);
		T FetchObjectWithID<T>(string objectID) where T : IManagedObject;

		void Save();
		Task SaveAsync();
		void DiscardChanges();
		void Reset();
	}
}

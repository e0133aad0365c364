/*
 * Keeps an in-memory map of objects known to be in a PersistentStore, keyed by runtime type, and
 * stages inserts, updates and deletes in separate per-type lists until Save sends them to the
 * store. Most public members lock the store's PersistanceLock, so staging, fetching and saving are
 * serialized against other users of that store. Lookups merge staged state with store data:
 * pending inserts are searched before the store is queried, and pending deletes are removed from
 * store results. Failures in fetching, faulting and saving are logged and reported instead of
 * thrown, so callers see empty results or changes that remain pending.
 */
namespace Dalvinia.Data.Access
{
	using System;
	using System.Collections.Generic;
	using global::Dalvinia.Data.Store;
	using global::Dalvinia.Utils;
	using System.Threading.Tasks;
	using System.Linq;

	public class ManagedObjectContext : IManagedObjectContext
	{
		#region Default context
		
		/// <summary>
		/// Read by the request classes' context-less constructors at construction time.
		/// </summary>
		public static ManagedObjectContext DefaultContext { get; set; }
		
		#endregion

		#region Constructors
		
		public ManagedObjectContext(PersistentStore persistentStore)
		{
			// Every method locks on the store's PersistanceLock, so a missing store is rejected
			// here instead of failing on first use.
			if (persistentStore == null) throw new ArgumentNullException("persistentStore");
			PersistentStore = persistentStore;
		}
		
		#endregion
		
		#region Properties
		
		public PersistentStore PersistentStore { get; protected set; }
		
		#endregion
		
		#region Managed objects
		
		/// <summary>
		/// Objects known to exist in the store, filled by fetches, DidLoadObject and Save;
		/// FetchedObjectWithID searches only this map.
		/// </summary>
		private Dictionary<Type, List<IManagedObject>> _managedObjects = new Dictionary<Type, List<IManagedObject>>();
		/// <summary>
		/// Pending changes are filed under the object's GetType(), so an instance of a subclass is
		/// not found under its base type.
		/// </summary>
		private Dictionary<Type, List<IManagedObject>> _updatedObjects = new Dictionary<Type, List<IManagedObject>>();
		private Dictionary<Type, List<IManagedObject>> _insertedObjects = new Dictionary<Type, List<IManagedObject>>();
		private Dictionary<Type, List<IManagedObject>> _deletedObjects = new Dictionary<Type, List<IManagedObject>>();
		/// <summary>
		/// Set whenever something is staged and cleared only by Save or DiscardChanges; the Remove
		/// helpers leave them set even when a list becomes empty.
		/// </summary>
		private bool _hasUpdatedObjects = false;
		private bool _hasInsertedObjects = false;
		private bool _hasDeletedObjects = false;
		
		#endregion
		
		#region Executing a request

		public IEnumerable<T> ExecuteRequest<T>(FetchRequest<T> request) where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				try {
					// Copied into a List so that pending deletes can be removed before returning.
					var result = new List<T>(PersistentStore.ExecuteRequest(request));
					// remove deleted objects from result, as our stores may not yet support deletions
					var deletedObjsets = DeletedObjectsOfType(typeof(T));
					if (deletedObjsets != null) {
						foreach (var obj in deletedObjsets) {
							// Remove drops only the first equal entry.
							result.Remove((T)obj);
						}
					}
					// Results are filed under typeof(T) and appended without a duplicate check, so
					// fetching the same rows again adds them again.
					AddManagedObjects(typeof(T), result.Cast<IManagedObject>());
					return result;
				} catch (Exception ex) {
					Log.WriteLine(Log.Layer.DAL, "Failed to execute request: {0}", ex);
					Xamarin.Insights.Report(ex);
					return new List<T>();
				}
			}
		}
		
		#endregion
		
		#region IManagedObjectContext

		public bool HasChanges {
			get
			{
				lock(PersistentStore.PersistanceLock) {
					return _hasUpdatedObjects || _hasInsertedObjects || _hasDeletedObjects;
				}
			}
		}

		/// <summary>
		/// Only staged; nothing reaches the store until Save, and no object ID is assigned here.
		/// </summary>
		public void InsertObject(IManagedObject managedObject)
		{
			lock(PersistentStore.PersistanceLock) {
				AddInsertedObject(managedObject.GetType(), managedObject);
			}
		}

		public void UpdateObject(IManagedObject managedObject)
		{
			lock(PersistentStore.PersistanceLock) {
				AddUpdatedObject(managedObject.GetType(), managedObject);
			}
		}
		
		public void DeleteObject(IManagedObject managedObject)
		{
			lock(PersistentStore.PersistanceLock) {
				AddDeletedObject(managedObject.GetType(), managedObject);
			}
		}

		/// <summary>
		/// Registers an object loaded outside ExecuteRequest so FetchedObjectWithID can find it.
		/// </summary>
		public void DidLoadObject(IManagedObject managedObject)
		{
			lock(PersistentStore.PersistanceLock) {
				AddManagedObject(managedObject);
			}
		}
		
		public string NewObjectID<T>() where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				return NewObjectID(typeof(T));
			}
		}

		/// <summary>
		/// The type is ignored; every ID is a new GUID in its hyphenated 36-character text form.
		/// </summary>
		public string NewObjectID(Type type)
		{
			return Guid.NewGuid().ToString();
		}

		#endregion
		
		public IManagedObject FetchObjectOfTypeWhere(Type type, string property, object value)
		{
			// Closes the generic FetchObjectWhere over a runtime Type so callers holding only a
			// Type can use the same lookup.
			var method = GetType().GetMethod("FetchObjectWhere").MakeGenericMethod(type);
			return (IManagedObject)method.Invoke(this, new object[] { property, value });
		}

		public T FetchObjectWhere<T>(string property, dynamic value) where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				// first look through added objects
				var addedObjs = InsertedObjectsOfType(typeof(T));
				if (addedObjs != null) {
					foreach (var obj in addedObjs) {
						dynamic val = obj.GetValue<object>(property);
						// Both sides are dynamic, so == binds at runtime to the actual types,
						// comparing string contents or numeric values instead of boxed references.
						if (value == val) {
							return (T)obj;
						}
					}
				}
				// Reached only when no pending insert matches; ExecuteRequest also filters out
				// pending deletes and records the results.
				var request = new FetchRequest<T>(this) { Predicate = Predicate<T, object>.Equal(property, value) };
				var objs = ExecuteRequest(request);
				foreach (var obj in objs) {
					// Returns the first store match; with none, default(T) is returned, which is
					// null for reference types.
					return obj;
				}
				return default(T);
			}
		}
		
		public T[] FetchAll<T>() where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				var result = new List<T>();
				var insertedObjects = InsertedObjectsOfType(typeof(T));
				if (insertedObjects != null) {
					// Pending inserts come first in the result, followed by store results.
					result.AddRange(insertedObjects.ConvertAll(x => (T)x));
				}
				result.AddRange(ExecuteRequest(new FetchRequest<T>(this)));
				return result.ToArray();
			}
		}

		public void FireFaultForObject<T>(T managedObject) where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				if (managedObject == null) throw new ArgumentNullException("managedObject");
				// The argument is wrapped in an IManagedObject array, so the fault request is
				// built with T as IManagedObject.
				FireFaultForObjects(new IManagedObject[] { managedObject });
			}
		}
		
		public void FireFaultForObjects<T>(IEnumerable<T> managedObjects) where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				try {
					// Thrown inside the try, so a null argument is logged and reported instead of
					// reaching the caller.
					if (managedObjects == null) throw new ArgumentNullException("managedObjects");
					PersistentStore.ExecuteFaultRequest(new FaultRequest<T>(this, managedObjects));
				} catch (Exception ex) {
					Log.WriteLine(Log.Layer.DAL, "Failed to fire fault: {0}", ex);
					Xamarin.Insights.Report(ex);
				}
			}
		}

		public T FetchedObjectWithID<T>(string objectID) where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				return (T)FetchedObjectWithID(typeof(T), objectID);
			}
		}

		/// <summary>
		/// Searches only the in-memory map, not pending inserts or the store, and returns null when
		/// absent.
		/// </summary>
		public IManagedObject FetchedObjectWithID(Type type, string objectID)
		{
			lock(PersistentStore.PersistanceLock) {
				var objs = ManagedObjectsOfType(type);
				if (objs != null) {
					foreach (var obj in objs) {
						if (obj.ObjectID == objectID) {
							return obj;
						}
					}
				}
				return null;
			}
		}

		public T FetchObjectWithID<T>(string objectID) where T : IManagedObject
		{
			lock(PersistentStore.PersistanceLock) {
				// Checks the in-memory map first and queries the store only when that misses; a
				// store hit is recorded by ExecuteRequest.
				var result = FetchedObjectWithID<T>(objectID);
				if (result == null) {
					// ObjectID is the key column, not a managed property, so Equal could not look it up by name.
					var objs = ExecuteRequest(new FetchRequest<T>(this) { Predicate = new Predicate<T, string>(new ManagedProperty("ObjectID"), PredicateOperator.Equal, objectID) });
					result = objs.FirstOrDefault();
				}
				return result;
			}
		}
		
		/// <summary>
		/// Sends inserts, then updates, then deletes, clearing each staged set only after its
		/// request returns; if the update request throws, inserts are already cleared while updates
		/// and deletes stay pending, and the exception is logged, not rethrown.
		/// </summary>
		public void Save()
		{
			try {
				lock(PersistentStore.PersistanceLock) {
					// HasChanges takes the same lock again, which works because lock is reentrant
					// on the owning thread.
					if (HasChanges) {
						DebugTimer.Time(Log.Layer.DAL, "Context Save", () =>
						                {
											var newObjs = InsertedObjects;
											// All types are flattened into one InsertRequest, and
											// it is sent even when empty, for example when only
											// deletes are pending.
											PersistentStore.ExecuteRequest(new InsertRequest<IManagedObject>(this, newObjs));
											foreach (var newObj in newObjs) {
												// Saved objects join the in-memory map so ID lookups
												// find them without a store query.
												AddManagedObject(newObj);
											}
											_insertedObjects = new Dictionary<Type, List<IManagedObject>>();
											_hasInsertedObjects = false;
											
											var updatedObjs = UpdatedObjects;
											PersistentStore.ExecuteRequest(new UpdateRequest<IManagedObject>(this, updatedObjs));
											_updatedObjects = new Dictionary<Type, List<IManagedObject>>();
											_hasUpdatedObjects = false;

											var deletedObjs = DeletedObjects;
											PersistentStore.ExecuteRequest(new DeleteRequest<IManagedObject>(this, deletedObjs));
											foreach (var deletedObj in DeletedObjects) {
												// Deleted objects leave the in-memory map, so ID
												// lookups no longer return them.
												RemoveManagedObject(deletedObj);
											}
											_deletedObjects = new Dictionary<Type, List<IManagedObject>>();
											_hasDeletedObjects = false;
						                });
					}
				}
			} catch (Exception ex) {
				Log.WriteLine(Log.Layer.DAL, "Error while saving context: {0}", ex);
				Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
			}
		}
		
		public System.Threading.Tasks.Task SaveAsync()
		{
			// Save catches its own exceptions, so the returned task completes normally even when
			// the store fails.
			return Task.Run(() => {
				Save();
			});
		}
		
		/// <summary>
		/// Drops only staged changes; the in-memory map and the objects' own state are left as they
		/// are.
		/// </summary>
		public void DiscardChanges()
		{
			lock(PersistentStore.PersistanceLock) {
				_updatedObjects = new Dictionary<Type, List<IManagedObject>>();
				_insertedObjects = new Dictionary<Type, List<IManagedObject>>();
				_deletedObjects = new Dictionary<Type, List<IManagedObject>>();
				_hasUpdatedObjects = false;
				_hasInsertedObjects = false;
				_hasDeletedObjects = false;
			}
		}

		public void Reset()
		{
			lock(PersistentStore.PersistanceLock) {
				// Clears the in-memory map before resetting the store, so no cached object
				// outlives the store's state.
				_managedObjects = new Dictionary<Type, List<IManagedObject>>();
				DiscardChanges();
				PersistentStore.Reset();
			}
		}

		/// <summary>
		/// Builds a new flattened list across all types on each access, so Save works on a
		/// snapshot.
		/// </summary>
		protected List<IManagedObject> InsertedObjects
		{
			get {
				var result = new List<IManagedObject>();
				foreach (var key in _insertedObjects.Keys) {
					result.AddRange(_insertedObjects[key]);
				}
				return result;
			}
		}

		protected List<IManagedObject> UpdatedObjects
		{
			get {
				var result = new List<IManagedObject>();
				foreach (var key in _updatedObjects.Keys) {
					result.AddRange(_updatedObjects[key]);
				}
				return result;
			}
		}
		
		protected List<IManagedObject> DeletedObjects
		{
			get {
				var result = new List<IManagedObject>();
				foreach (var key in _deletedObjects.Keys) {
					result.AddRange(_deletedObjects[key]);
				}
				return result;
			}
		}

		/// <summary>
		/// Files objects under the given type rather than each object's runtime type, unlike
		/// AddManagedObject.
		/// </summary>
		protected void AddManagedObjects(Type type, IEnumerable<IManagedObject> managedObjects)
		{
			var objs = ManagedObjectsOfType(type);
			if (objs == null) {
				objs = new List<IManagedObject>();
				_managedObjects.Add(type, objs);
			}
			objs.AddRange(managedObjects);
		}

		protected void AddManagedObject(IManagedObject managedObject)
		{
			var type = managedObject.GetType();
			var objs = ManagedObjectsOfType(type);
			if (objs == null) {
				objs = new List<IManagedObject>();
				_managedObjects.Add(type, objs);
			}
			objs.Add(managedObject);
		}

		protected void RemoveManagedObject(IManagedObject managedObject)
		{
			var type = managedObject.GetType();
			var objs = ManagedObjectsOfType(type);
			if (objs != null) {
				objs.Remove(managedObject);
			}
		}

		/// <summary>
		/// Returns the live list, which callers mutate, or null when the type has never been seen.
		/// </summary>
		protected List<IManagedObject> ManagedObjectsOfType(Type type)
		{
			if (_managedObjects.ContainsKey(type)) {
				return _managedObjects[type];
			}
			return null;
		}
		
		protected void AddUpdatedObject(Type type, IManagedObject managedObject)
		{
			var updatedObjs = UpdatedObjectsOfType(type);
			if (updatedObjs == null) {
				updatedObjs = new List<IManagedObject>();
				_updatedObjects.Add(type, updatedObjs);
			}
			// No duplicate check, so updating an object twice lists it twice in the update
			// request.
			updatedObjs.Add(managedObject);
			_hasUpdatedObjects = true;
		}
		
		/// <summary>
		/// Leaves _hasUpdatedObjects set even if the list becomes empty.
		/// </summary>
		protected void RemoveUpdatedObject(Type type, IManagedObject managedObject)
		{
			var updatedObjs = UpdatedObjectsOfType(type);
			if (updatedObjs != null) {
				updatedObjs.Remove(managedObject);
			}
		}
		
		protected List<IManagedObject> UpdatedObjectsOfType(Type type)
		{
			if (_updatedObjects.ContainsKey(type)) {
				return _updatedObjects[type];
			}
			return null;
		}
		
		protected void AddInsertedObject(Type type, IManagedObject managedObject)
		{
			var insertedObjs = InsertedObjectsOfType(type);
			if (insertedObjs == null) {
				insertedObjs = new List<IManagedObject>();
				_insertedObjects.Add(type, insertedObjs);
			}
			insertedObjs.Add(managedObject);
			_hasInsertedObjects = true;
		}
		
		protected void RemoveInsertedObject(Type type, IManagedObject managedObject)
		{
			var insertedObjs = InsertedObjectsOfType(type);
			if (insertedObjs != null) {
				insertedObjs.Remove(managedObject);
			}
		}
		
		protected List<IManagedObject> InsertedObjectsOfType(Type type)
		{
			// as this may be called early on when creating initial database
			if (_insertedObjects != null) {
				if (_insertedObjects.ContainsKey(type)) {
					return _insertedObjects[type];
				}
			}
			return null;
		}

		protected void AddDeletedObject(Type type, IManagedObject managedObject)
		{
			var deletedObjs = DeletedObjectsOfType(type);
			if (deletedObjs == null) {
				deletedObjs = new List<IManagedObject>();
				_deletedObjects.Add(type, deletedObjs);
			}
			// Like the other staging lists, duplicates are kept.
			deletedObjs.Add(managedObject);
			_hasDeletedObjects = true;
		}

		protected void RemoveDeletedObject(Type type, IManagedObject managedObject)
		{
			var deletedObjs = DeletedObjectsOfType(type);
			if (deletedObjs != null) {
				deletedObjs.Remove(managedObject);
			}
		}

		protected List<IManagedObject> DeletedObjectsOfType(Type type)
		{
			if (_deletedObjects.ContainsKey(type)) {
				return _deletedObjects[type];
			}
			return null;
		}

	}
}

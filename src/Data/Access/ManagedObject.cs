/*
 * Gives persisted entities lazy loading and change tracking on top of a context and a persistent
 * store. Each object keeps committed values (PropertyValues, RelationshipValues) apart from
 * pending edits (the updated dictionaries). Reads look at pending edits first and then at
 * committed values, calling FireFault first so an object known only by ID asks its Context to
 * load. Writes go only to the pending side and notify the Context, and ChangesPersisted later
 * folds them into the committed side. Relationship collections report their dirty state back
 * through the delegate methods, and most members serialize on PersistentStore.PersistanceLock,
 * which C# lock lets the same thread re-enter across these nested calls.
 */
using Dalvinia.Data.Store;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvinia.Data.Access
{
    public abstract class ManagedObject : IManagedObject
    {
        /// <summary>
        /// Committed state as last loaded or persisted; both stay null while the object is a fault,
        /// and IsFault depends on that.
        /// </summary>
        protected Dictionary<string, object> PropertyValues { get; set; }
        protected Dictionary<string, ManagedObjectCollection> RelationshipValues { get; set; }

        private Dictionary<string, object> _updatedPropertiesDictionary = null;
        /// <summary>
        /// Created on first access, so UpdatedProperties and HasChanges can count it without a null
        /// check.
        /// </summary>
        protected Dictionary<string, object> UpdatedPropertiesDictionary
        {
            get
            {
                if (_updatedPropertiesDictionary == null)
                    _updatedPropertiesDictionary = new Dictionary<string, object>();

                return _updatedPropertiesDictionary;
            }
        }

        private Dictionary<string, ManagedObjectCollection> _updatedRelationshipsDictionary = null;
        protected Dictionary<string, ManagedObjectCollection> UpdatedRelationshipsDictionary
        {
            get
            {
                if (_updatedRelationshipsDictionary == null)
                    _updatedRelationshipsDictionary = new Dictionary<string, ManagedObjectCollection>();

                return _updatedRelationshipsDictionary;
            }
        }

        #region IManagedObject

        public string ObjectID { get; protected set; }
        public bool IsNew { get; protected set; }
        /// <summary>
        /// An object counts as a fault only when it was not created new and has no committed
        /// properties or relationships; a new object with null dictionaries is not a fault.
        /// </summary>
        public bool IsFault
        {
            get
            {
                lock (PersistentStore.PersistanceLock)
                {
                    return !IsNew && PropertyValues == null && RelationshipValues == null;
                }
            }
        }

        public bool HasChanges
        {
            get
            {
                lock (PersistentStore.PersistanceLock)
                {
                    return UpdatedProperties.Count > 0 || UpdatedRelationships.Count > 0;
                }
            }
        }

        public IManagedObjectContext Context { get; protected set; }

        public IReadOnlyDictionary<string, object> UpdatedProperties
        {
            get
            {
                return UpdatedPropertiesDictionary;
            }
        }

        public IReadOnlyDictionary<string, ManagedObjectCollection> UpdatedRelationships
        {
            get
            {
                return UpdatedRelationshipsDictionary;
            }
        }


        /// <summary>
        /// The name is resolved against the runtime type; if no attribute is found the overload
        /// below returns default(T).
        /// </summary>
        public T GetValue<T>(string attributeName)
        {
            lock (PersistentStore.PersistanceLock)
            {
                ManagedAttribute attribute = GetType().GetEntityAttribute<ManagedAttribute>(attributeName);
                return GetValue<T>(attribute);
            }
        }

        /// <summary>
        /// The dynamic casts convert at run time, so asking for a T that does not match the stored
        /// value fails only when the call runs.
        /// </summary>
        public T GetValue<T>(ManagedAttribute attribute)
        {
            lock (PersistentStore.PersistanceLock)
            {
                if (attribute != null)
                {
                    FireFault();

                    if (attribute is ManagedProperty)
                    {
                        if (UpdatedProperties != null)
                        {
                            // Pending edits shadow committed values; a property absent from both
                            // falls through to default(T).
                            if (UpdatedProperties.ContainsKey(attribute.Name))
                                return (dynamic)UpdatedProperties[attribute.Name];
                        }

                        if (PropertyValues != null)
                        {
                            if (PropertyValues.ContainsKey(attribute.Name))
                                return (dynamic)PropertyValues[attribute.Name];
                        }
                    }
                    else if (attribute is ManagedRelationship)
                    {
                        ManagedRelationship relationship = (ManagedRelationship)attribute;
                        ManagedObjectCollection collection = GetCollectionForRelationship(relationship);

                        // A ToMany relationship hands back the live collection itself, while ToOne
                        // returns only its SomeValue.
                        if (relationship.Type == RelationshipType.ToMany)
                            return (dynamic)collection;
                        else if (relationship.Type == RelationshipType.ToOne)
                            return (dynamic)collection.SomeValue;
                        else
                            throw new InvalidRelationshipTypeException(relationship);
                    }
                    else
                    {
                        throw new UnknownAttributeTypeException(attribute.GetType());
                    }
                }
                // Reached for a null attribute or an unset property, e.g. 0 for int or null for a
                // reference type.
                return default(T);
            }
        }

        public void SetValue<T>(string attributeName, T value)
        {
            lock (PersistentStore.PersistanceLock)
            {
                ManagedAttribute attribute = GetType().GetEntityAttribute<ManagedAttribute>(attributeName);

                SetValue<T>(attribute, value);
            }
        }

        /// <summary>
        /// Property writes never touch PropertyValues; they wait in the pending dictionary until
        /// ChangesPersisted.
        /// </summary>
        public void SetValue<T>(ManagedAttribute attribute, T value)
        {
            lock (PersistentStore.PersistanceLock)
            {
                FireFault();

                if (attribute is ManagedProperty)
                {
                    UpdatedPropertiesDictionary[attribute.Name] = value;
                    Context.UpdateObject(this);
                }
                else if (attribute is ManagedRelationship)
                {
                    ManagedRelationship relationship = (ManagedRelationship)attribute;

                    // A ToOne relationship is kept as a collection of at most one element: it is
                    // emptied, then refilled unless value is null. ToMany collections must be
                    // changed through the collection returned by GetValue.
                    if (relationship.Type == RelationshipType.ToOne)
                    {
                        ManagedObjectCollection collection = GetCollectionForRelationship(relationship);
                        collection.Clear();
                        if (value != null) collection.Add((dynamic)value);
                    }
                    else
                        throw new InvalidRelationshipTypeException(relationship, "Cannot set a ToMany relationship");
                }
                else
                {
                    throw new UnknownAttributeTypeException(attribute.GetType());
                }
            }
        }

        #endregion
        #region IPersistedObject

        /// <summary>
        /// Folds pending edits into committed state after the store has saved them, then marks the
        /// object as no longer new.
        /// </summary>
        public void ChangesPersisted(PersistentStore store)
        {
            lock (PersistentStore.PersistanceLock)
            {
                if (store == null)
                    throw new ArgumentNullException("store");

                // New objects start with null committed dictionaries, so they are created on the
                // first persist.
                if (PropertyValues == null)
                {
                    PropertyValues = new Dictionary<string, object>();
                }

                foreach (string key in UpdatedProperties.Keys)
                {
                    PropertyValues[key] = UpdatedProperties[key];
                }

                // Pending property edits are dropped only after being copied, so none is lost.
                UpdatedPropertiesDictionary.Clear();

                if (RelationshipValues == null)
                {
                    RelationshipValues = new Dictionary<string, ManagedObjectCollection>();
                }

                // Keys are copied first so the loop is unaffected if DidPersistChanges changes the
                // dirty-collection dictionary during the loop.
                var keys = new List<string>(UpdatedRelationships.Keys);

                foreach (string key in keys)
                {
                    RelationshipValues[key] = UpdatedRelationships[key];

                    UpdatedRelationships[key].DidPersistChanges(store);

                }

                IsNew = false;
            }
        }

        #endregion
        #region IManagedObject

        /// <summary>
        /// Returns the one cached collection per relationship name, creating it if needed.
        /// </summary>
        public ManagedObjectCollection GetCollectionForRelationship(ManagedRelationship relationship)
        {
            lock (PersistentStore.PersistanceLock)
            {
                if (relationship == null)
                    throw new ArgumentNullException("relationship");

                // Must load before touching RelationshipValues: creating the dictionary on a fault
                // would make IsFault false and the loaded relationships would never arrive.
                FireFault();

                if (RelationshipValues == null)
                {
                    RelationshipValues = new Dictionary<string, ManagedObjectCollection>();
                }

                ManagedObjectCollection collection = null;

                if (RelationshipValues.ContainsKey(relationship.Name))
                {
                    collection = RelationshipValues[relationship.Name];
                }
                else
                {
                    // Builds a ManagedCollection of the relationship's target type, passing the
                    // relationship name and this object as owner.
                    collection = (ManagedObjectCollection)Activator.CreateInstance(typeof(ManagedCollection<>).MakeGenericType(relationship.Target), relationship.Name, this);
                    RelationshipValues.Add(relationship.Name, collection);
                }
                return collection;
            }
        }

        /// <summary>
        /// Filled in by the store when a fault loads; non-null dictionaries end the fault state,
        /// while passing both as null leaves the object a fault.
        /// </summary>
        public void FaultFired(PersistentStore store, Dictionary<string, object> propertyValues, Dictionary<string, ManagedObjectCollection> relationshipValues)
        {
            lock (PersistentStore.PersistanceLock)
            {
                if (store == null)
                    throw new ArgumentNullException("store");

                PropertyValues = propertyValues;
                RelationshipValues = relationshipValues;
            }
        }

        #endregion
        #region IManagedObjectCollectionDelegate

        /// <summary>
        /// Registers a dirty collection under its attribute name; a repeat call just overwrites the
        /// same entry. Unlike its neighbours it takes no lock.
        /// </summary>
        public void CollectionDidEnterDirtyState(ManagedObjectCollection collection)
        {
            UpdatedRelationshipsDictionary[collection.AttributeName] = collection;

            //Called from FireFault and AddManagedObjectToUpdatedObjects throws an exception since we're still initializing the object
            if (HasChanges && !IsNew)
            {
                // New objects are skipped because the constructor already registered them with
                // InsertObject.
                Context.UpdateObject(this);
            }
        }

        public void CollectionDidLeaveDirtyState(ManagedObjectCollection collection)
        {
            // Removing a name that is not registered does nothing.
            UpdatedRelationshipsDictionary.Remove(collection.AttributeName);
        }

        /// <summary>
        /// Empty hooks for subclasses to override.
        /// </summary>
        public virtual void DidAddToRelationship(IManagedObject entity, ManagedRelationship relationship)
        {
        }
        
        public virtual void DidRemoveFromRelationship(IManagedObject entity, ManagedRelationship relationship)
        {
        }


        #endregion
        #region IManagedObjectAction

        /// <summary>
        /// Pending edits are dropped before the Context is asked to delete.
        /// </summary>
        public void Delete()
        {
            lock (PersistentStore.PersistanceLock)
            {
                DiscardChanges();
                Context.DeleteObject(this);
            }
        }

        /// <summary>
        /// Does nothing for loaded or new objects; for a fault the Context is expected to call
        /// FaultFired with the loaded values.
        /// </summary>
        public void FireFault()
        {
            lock (PersistentStore.PersistanceLock)
            {
                if (IsFault)
                {
                    Context.FireFaultForObject(this);
                }
            }
        }

        /// <summary>
        /// Pending property edits are cleared here, while relationship edits are undone by each
        /// committed collection; on a fault RelationshipValues is null, so no collection is
        /// touched.
        /// </summary>
        public void DiscardChanges()
        {
            lock (PersistentStore.PersistanceLock)
            {
                UpdatedPropertiesDictionary.Clear();

                if (RelationshipValues != null)
                {
                    foreach (string key in RelationshipValues.Keys)
                    {
                        ManagedObjectCollection collection = RelationshipValues[key];
                        collection.DiscardChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Identity is runtime type plus ObjectID, not reference, so two instances loaded with the
        /// same ID compare equal.
        /// </summary>
        public bool Equals(IManagedObject other)
        {
            lock (PersistentStore.PersistanceLock)
            {
                return GetType() == other.GetType() && ObjectID.Equals(other.ObjectID);
            }
        }

        #endregion

        #region == and !=

        public static bool operator ==(ManagedObject entityA, ManagedObject entityB)
        {
            // Casting to object keeps these null checks from recursing into this operator.
            if ((object)entityA != null && (object)entityB != null)
            {
                return entityA.GetType() == entityB.GetType() && entityA.ObjectID == entityB.ObjectID;
            }
            else if ((object)entityA == null && (object)entityB == null)
            {
                return true;
            }
            else
            {
                // Only one side is null here, so this yields false.
                return Object.ReferenceEquals(entityA, entityB);
            }
        }

        public static bool operator !=(ManagedObject entityA, ManagedObject entityB)
        {
            return !(entityA == entityB);
        }


        #endregion

        #region Constructors
        public ManagedObject()
            : this(ManagedObjectContext.DefaultContext)
        { }

        public ManagedObject(string objectID):
            this(ManagedObjectContext.DefaultContext, objectID)
        {

        }

        /// <summary>
        /// A new object gets a fresh ID from the context and is registered for insertion; IsNew
        /// keeps it from counting as a fault despite its empty state.
        /// </summary>
        public ManagedObject(ManagedObjectContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            Context = context;
            ObjectID = context.NewObjectID(GetType());
            IsNew = true;

            Context.InsertObject(this);
        }

        /// <summary>
        /// Represents an existing record: with IsNew false and no committed values it starts as a
        /// fault and loads on first access. A null or empty ID throws ArgumentNullException.
        /// </summary>
        public ManagedObject(ManagedObjectContext context, string objectID)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            if (String.IsNullOrEmpty(objectID))
                throw new ArgumentNullException("objectID");

            Context = context;
            ObjectID = objectID;
            IsNew = false;


            Context.DidLoadObject(this);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Matches the == operator: same runtime type and equal ObjectID.
        /// </summary>
        public override bool Equals(object obj)
        {
            lock (PersistentStore.PersistanceLock)
            {
                if (obj != null)
                {
                    ManagedObject o = obj as ManagedObject;

                    if (o != null)
                    {
                        return o.GetType() == GetType() && o.ObjectID == ObjectID;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Hashes the type name joined to the ID, e.g. Person with ID 42 hashes the string
        /// "Person42"; types with the same Name in different namespaces share hashes, but Equals
        /// still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            lock (PersistentStore.PersistanceLock)
            {
                return (GetType().Name + ObjectID).GetHashCode();
            }
        }


        #endregion
    }
}

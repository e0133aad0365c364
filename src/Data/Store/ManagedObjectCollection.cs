/*
 * Tracks one side of a managed relationship for Owner using four lists: the snapshot as last
 * persisted, pending inserts, pending removals and the current members. Add, Remove and Clear
 * change this collection and also the item's inverse collection, which is found through the
 * relationship metadata. They then notify the item and report dirty state to Owner. DiscardChanges
 * undoes the pending work on both sides and rebuilds the current list from the snapshot.
 * DidPersistChanges makes the current members the new snapshot. Each list is created on first
 * access.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalvinia.Data.Store
{
    public abstract class ManagedObjectCollection : IReadOnlyCollection<IManagedObject>
    {
        /// <summary>
        /// Each backing field stays null until its protected property getter first runs, so code
        /// must go through the properties rather than these fields.
        /// </summary>
        List<IManagedObject> _originalObjectsList;
        List<IManagedObject> _insertedObjectsList;
        List<IManagedObject> _removedObjectsList;
        List<IManagedObject> _objectsList;

        public ManagedObjectCollection (string attributeName, IManagedObject owner)
        {
            if(string.IsNullOrEmpty(attributeName)) throw new ArgumentNullException("attributeName");
            if(owner == null) throw new ArgumentNullException("owner");

            AttributeName = attributeName;
            Owner = owner;
        }

        /// <summary>
        /// The same items seed both the snapshot and the current list, so a new collection starts
        /// with HasChanges false; initialValues is enumerated twice, and a null sequence makes
        /// AddRange throw ArgumentNullException.
        /// </summary>
        public ManagedObjectCollection (string attributeName, IManagedObject owner, IEnumerable<IManagedObject> initialValues)
        {
            if(string.IsNullOrEmpty(attributeName)) throw new ArgumentNullException("attributeName");
            if(owner == null) throw new ArgumentNullException("owner");

            AttributeName = attributeName;
            Owner = owner;

            OriginalObjectsList.AddRange(initialValues);
            ObjectsList.AddRange(initialValues);
        }

        public string AttributeName { get; protected set; }
        public IManagedObject Owner {get; protected set; }
        /// <summary>
        /// Dirty whenever an insert or removal is pending since the last persist or discard; an
        /// insert and a removal of the same object cancel out.
        /// </summary>
        public bool HasChanges { get { return InsertedObjectsList.Count > 0 || RemovedObjectsList.Count > 0; } }

        /// <summary>
        /// Returns the first current member in list order, or null when the collection is empty.
        /// </summary>
        public IManagedObject SomeValue {
            get 
            {
                if (ObjectsList.Count > 0) {
                    return ObjectsList[0];
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// These views return the internal lists themselves, not copies, so they reflect every
        /// later change.
        /// </summary>
        public IReadOnlyCollection<IManagedObject> OriginalObjects { get { return OriginalObjectsList; } }
        public IReadOnlyCollection<IManagedObject> InsertedObjects { get { return InsertedObjectsList; } }
        public IReadOnlyCollection<IManagedObject> RemovedObjects { get { return RemovedObjectsList; } }
        public IReadOnlyCollection<IManagedObject> Objects { get { return ObjectsList; } }

        /// <summary>
        /// Enumerates the live current list, so adding or removing members during a foreach throws
        /// InvalidOperationException; Clear iterates over a copy for this reason.
        /// </summary>
        public IEnumerator<IManagedObject> GetEnumerator ()
        {
            return ObjectsList.GetEnumerator ();
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return ObjectsList.GetEnumerator ();
        }

        public int Count { 
            get {
                return ObjectsList.Count;
            }
        }

        protected List<IManagedObject> OriginalObjectsList
        {
            get {
                if (_originalObjectsList == null) {
                    _originalObjectsList = new List<IManagedObject> ();
                }
                return _originalObjectsList;
            }
        }

        protected List<IManagedObject> InsertedObjectsList
        {
            get {
                if (_insertedObjectsList == null) {
                    _insertedObjectsList = new List<IManagedObject> ();
                }
                return _insertedObjectsList;
            }
        }

        protected List<IManagedObject> RemovedObjectsList
        {
            get {
                if (_removedObjectsList == null) {
                    _removedObjectsList = new List<IManagedObject> ();
                }
                return _removedObjectsList;
            }
        }

        protected List<IManagedObject> ObjectsList
        {
            get {
                if (_objectsList == null) {
                    _objectsList = new List<IManagedObject> ();
                }
                return _objectsList;
            }
        }

        /// <summary>
        /// For each pending insert, Owner is removed from the item's inverse inserted and current
        /// lists and the item is told it left the relationship. For example, after A.Add(B) and
        /// then A.DiscardChanges(), A no longer appears in B's collection.
        /// </summary>
        public void DiscardChanges ()
        {
            foreach(var item in InsertedObjectsList) {
                var inverseCol = item.GetCollectionForRelationship (InverseRelationship);
                inverseCol.InsertedObjectsList.Remove (Owner);
                inverseCol.ObjectsList.Remove (Owner);

                item.DidRemoveFromRelationship (Owner, Relationship);
            }
            InsertedObjectsList.Clear ();

            // Undoes pending removals on both sides: the inverse's pending-removal entry is
            // dropped and Owner is put back into the inverse's current list.
            foreach (var item in RemovedObjectsList) {
                var inverseCol = item.GetCollectionForRelationship (InverseRelationship);
                inverseCol.RemovedObjectsList.Remove (Owner);
                inverseCol.ObjectsList.Add (Owner);

                item.DidAddToRelationship (Owner, Relationship);
            }
            RemovedObjectsList.Clear();

            // The current list is rebuilt from the snapshot, so member order after a discard
            // follows the original order.
            ObjectsList.Clear ();
            ObjectsList.AddRange (OriginalObjectsList);

            Owner.CollectionDidLeaveDirtyState(this);
        }

        /// <summary>
        /// Only this collection's lists change; store is checked for null but otherwise unused, and
        /// the inverse collection is left as it is.
        /// </summary>
        public void DidPersistChanges(PersistentStore store)
        {
            if(store == null) throw new ArgumentNullException("store");

            InsertedObjectsList.Clear ();
            RemovedObjectsList.Clear ();
            OriginalObjectsList.Clear ();

            // The snapshot is cleared before the copy so it ends up holding exactly the current
            // members, and HasChanges becomes false.
            OriginalObjectsList.AddRange (ObjectsList);

            Owner.CollectionDidLeaveDirtyState(this);
        }

        /// <summary>
        /// Drops managedObject from the inserted, snapshot and current lists but not from pending
        /// removals, and reports dirty state to Owner; store is only null-checked.
        /// </summary>
        public void DidRemoveObject(PersistentStore store, IManagedObject managedObject)
        {
            if(store == null) throw new ArgumentNullException("store");
            if(managedObject == null) throw new ArgumentNullException("managedObject");

            InsertedObjectsList.Remove (managedObject);
            OriginalObjectsList.Remove (managedObject);
            ObjectsList.Remove(managedObject);

            Owner.CollectionDidEnterDirtyState(this);
        }

        /// <summary>
        /// Adding an object that is already present does nothing. Re-adding a removed object
        /// cancels its pending removal and is not recorded as inserted.
        /// </summary>
        void AddObject (IManagedObject item)
        {
            if (item != null) {
                if (!ObjectsList.Contains (item)) {
                    // Worked case: with B in the snapshot, Remove(B) moves B to the removed list;
                    // a later Add(B) takes it out of that list and back into the current list,
                    // leaving HasChanges false.
                    if (!RemovedObjectsList.Remove (item))
                        InsertedObjectsList.Add (item);
                    ObjectsList.Add (item);

                    Owner.CollectionDidEnterDirtyState(this);
                }
            }
        }

        /// <summary>
        /// Returns false without any notification when the item is not a current member.
        /// </summary>
        bool RemoveObject(IManagedObject item)
        {
            // Removing a pending insert only cancels it; an object that was stored is recorded
            // as removed.
            if (ObjectsList.Remove (item)) {
                if (!InsertedObjectsList.Remove (item))
                    RemovedObjectsList.Add(item);
                Owner.CollectionDidEnterDirtyState(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The item's DidAddToRelationship runs on every call, even when both sides already held
        /// each other and AddObject did nothing.
        /// </summary>
        public void Add (IManagedObject item)
        {
            AddObject (item);

            // The inverse collection is taken from the item itself, using the relationship that
            // Relationship.Inverse names on the target type.
            var inverseCol = item.GetCollectionForRelationship (InverseRelationship);
            inverseCol.AddObject (Owner);

            item.DidAddToRelationship (Owner, Relationship);
        }

        public bool Remove (IManagedObject item)
        {
            var inverseCol = item.GetCollectionForRelationship (InverseRelationship);

            // Because && short-circuits, the inverse side is touched only when this side held the
            // item. The result is true only when both sides removed each other, and only then is
            // the item notified.
            bool findInverse = RemoveObject(item) && inverseCol.RemoveObject (Owner);
            if (findInverse)
            {
                item.DidRemoveFromRelationship (Owner, Relationship);
            }

            return findInverse;
        }

        public void Clear ()
        {
            // Each current member is removed as Remove does: a pending insert is cancelled and a
            // stored object is marked removed, on this side and in its inverse collection.
            foreach(var item in new List<IManagedObject> (ObjectsList)) {
                var inverseCol = item.GetCollectionForRelationship (InverseRelationship);

                // Unlike Remove, the results of both RemoveObject calls are ignored, so every
                // current member is notified even if its inverse side did not hold Owner.
                RemoveObject (item);
                inverseCol.RemoveObject (Owner);

                item.DidRemoveFromRelationship (Owner, Relationship);
            }

            // Owner is notified once more here, even when the collection was already empty.
            Owner.CollectionDidEnterDirtyState(this);
        }

        public bool Contains (IManagedObject item)
        {
            return ObjectsList.Contains (item);
        }

        public bool IsReadOnly { 
            get {
                return false;
            } 
        }

        /// <summary>
        /// Looked up on each access through the per-type relationship cache; it is null when
        /// Owner's type has no relationship named AttributeName, and InverseRelationship then
        /// throws NullReferenceException.
        /// </summary>
        ManagedRelationship Relationship
        {
            get {
                return Owner.GetType ().GetEntityRelationship (AttributeName);
            }
        }

        /// <summary>
        /// Resolves the relationship on the target type whose name equals Relationship.Inverse, so
        /// both sides must declare matching names.
        /// </summary>
        ManagedRelationship InverseRelationship
        {
            get {
                return Relationship.Target.GetEntityRelationship (Relationship.Inverse);
            }
        }
    }
}

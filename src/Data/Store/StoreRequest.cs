/*
 * Describes one store operation: its kind, the entity type taken from T, the context, an optional
 * predicate and the objects it acts on. PersistentStore.ExecuteRequest dispatches on Type.
 */
using System;
using System.Collections.Generic;

using Dalvinia.Utils;

namespace Dalvinia.Data.Store
{
    public abstract class StoreRequest<T> where T : IManagedObject
    {
        public enum RequestType {
            Insert,
            Fetch,
            Update,
            Delete,
            Fault,

            Undefined
        }

        public RequestType Type { get; protected set; }
        public Type Entity { get; protected set; }
        public IManagedObjectContext Context { get; protected set; }
        /// <summary>
        /// Predicate is the only member with a public setter, so it can be set after construction.
        /// </summary>
        public IPredicate<T> Predicate { get; set; }
        public IEnumerable<T> ManagedObjects { get; protected set; }

        /// <summary>
        /// The chained constructor runs first, so a null context is rejected before managedObjects
        /// is checked; the two-argument form leaves ManagedObjects null.
        /// </summary>
        public StoreRequest(IManagedObjectContext context, RequestType type, IEnumerable<T> managedObjects) : this(context, type) {
            if(managedObjects == null) throw new ArgumentNullException("managedObjects");
            ManagedObjects = managedObjects;
        }

        public StoreRequest(IManagedObjectContext context, RequestType type) {
            if(context == null) throw new ArgumentNullException("context");
            Type = type;
            Entity = typeof(T);
            Context = context;
        }
    }
}

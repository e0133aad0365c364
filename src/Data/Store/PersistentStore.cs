/*
 * Abstract base for storage backends. A concrete store implements object fetch, the existence
 * check, one method per request kind and Reset, while ExecuteRequest routes a StoreRequest to the
 * matching method by its Type. The generic helpers wrap the Type-based members with a cast.
 */
using System;
using System.Collections.Generic;

using Dalvinia.Utils;

namespace Dalvinia.Data.Store
{
    public abstract class PersistentStore
    {
        /// <summary>
        /// One lock object shared by all stores; GetPropertyForColumn takes it while it reads
        /// cached property metadata.
        /// </summary>
        public static object PersistanceLock = new object ();

        public PersistentStore ()
        {
        }

        /// <summary>
        /// The dispatch runs inside DebugTimer.Time with a label built from the request type. Fetch
        /// returns the store's results, while Insert, Update and Delete return null. Fault and
        /// Undefined requests reach the final branch and throw UnknownRequestException.
        /// </summary>
        public virtual IEnumerable<T> ExecuteRequest<T>(StoreRequest<T> request) where T : IManagedObject
        {
            return DebugTimer.Time(Log.Layer.DL, "Request: " + request.Type, () => {
                if (request.Type == StoreRequest<T>.RequestType.Fetch) {
                    return ExecuteFetchRequest(request);
                } else if (request.Type == StoreRequest<T>.RequestType.Insert) {
                    ExecuteInsertRequest(request);
                } else if (request.Type == StoreRequest<T>.RequestType.Update) {
                    ExecuteUpdateRequest(request);
                } else if (request.Type == StoreRequest<T>.RequestType.Delete) {
                    ExecuteDeleteRequest(request);
                } else {
                    throw new UnknownRequestException();
                }
                return null;
            });
        }

        public abstract IManagedObject FetchObject (Type type, string objectID, IManagedObjectContext context);

        public virtual T FetchObject<T>(string objectID, IManagedObjectContext context) where T : IManagedObject
        {
            // The non-generic result is cast to T, so an object of an unrelated type throws
            // InvalidCastException.
            return (T) FetchObject(typeof(T), objectID, context);
        }

        public abstract bool ObjectExists (Type type, string objectID, IManagedObjectContext context);

        public virtual bool ObjectExists<T> (string objectID, IManagedObjectContext context) where T : IManagedObject
        {
            // Decides existence by fetching the object and checking for null, without calling the
            // abstract Type-based ObjectExists.
            return FetchObject<T>(objectID, context) != null;
        }

        public abstract IEnumerable<T> ExecuteFetchRequest<T>(StoreRequest<T> request) where T : IManagedObject;
        public abstract void ExecuteFaultRequest<T>(StoreRequest<T> request) where T : IManagedObject;
        public abstract void ExecuteInsertRequest<T>(StoreRequest<T> request) where T : IManagedObject;
        public abstract void ExecuteUpdateRequest<T>(StoreRequest<T> request) where T : IManagedObject;
        public abstract void ExecuteDeleteRequest<T>(StoreRequest<T> request) where T : IManagedObject;
        public abstract void Reset();
    }
}

/*
 * Wraps new managed objects in a store request of type Insert, bound to a given context or to
 * ManagedObjectContext.DefaultContext.
 */
namespace Dalvinia.Data.Access
{
	using global::Dalvinia.Data.Store;
	using System.Collections.Generic;
	
	public class InsertRequest<T> : StoreRequest<T> where T : IManagedObject
	{
		public InsertRequest(IManagedObjectContext context, IEnumerable<T> managedObjects) : base(context, StoreRequest<T>.RequestType.Insert, managedObjects)
		{
		}
		
		/// <summary>
		/// The default context is read at construction, so assign it before using this overload.
		/// </summary>
		public InsertRequest(IEnumerable<T> managedObjects) : this(ManagedObjectContext.DefaultContext, managedObjects)
		{
		}
	}
}

/*
 * Wraps a set of managed objects in a store request of type Delete, bound to a given context or to
 * ManagedObjectContext.DefaultContext.
 */
namespace Dalvinia.Data.Access
{
	using System.Collections.Generic;
	using global::Dalvinia.Data.Store;
	
	public class DeleteRequest<T> : StoreRequest<T> where T : IManagedObject
	{
		public DeleteRequest(IManagedObjectContext context, IEnumerable<T> managedObjects) : base(context, StoreRequest<T>.RequestType.Delete, managedObjects)
		{
		}

		/// <summary>
		/// The default context is read when the request is constructed, so it must already be
		/// assigned by then.
		/// </summary>
		public DeleteRequest(IEnumerable<T> managedObjects) : this(ManagedObjectContext.DefaultContext, managedObjects)
		{
		}
	}
}

/*
 * Wraps managed objects in a store request of type Fetch, which the context passes to
 * ExecuteFaultRequest to load their data.
 */
namespace Dalvinia.Data.Access
{
	using System.Collections.Generic;
	using global::Dalvinia.Data.Store;
	
	public class FaultRequest<T> : StoreRequest<T> where T : IManagedObject
	{
		public FaultRequest(IManagedObjectContext context, IEnumerable<T> managedObjects) : base(context, StoreRequest<T>.RequestType.Fetch, managedObjects)
		{
		}

		/// <summary>
		/// The default context is read at construction, so assign it before using this overload.
		/// </summary>
		public FaultRequest(IEnumerable<T> managedObjects) : this(ManagedObjectContext.DefaultContext, managedObjects)
		{
		}
	}
}

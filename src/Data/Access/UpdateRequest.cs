namespace Dalvinia.Data.Access
{
	using global::Dalvinia.Data.Store;
	using System.Collections.Generic;
	
	/// <summary>
	/// Wraps changed managed objects in a store request of type Update, bound to a given context or
	/// to ManagedObjectContext.DefaultContext.
	/// </summary>
	public class UpdateRequest<T> : StoreRequest<T> where T : IManagedObject
	{
		public UpdateRequest(IManagedObjectContext context, IEnumerable<T> managedObjects) : base(context, StoreRequest<T>.RequestType.Update, managedObjects)
		{
		}

		/// <summary>
		/// The default context is read at construction, so assign it before using this overload.
		/// </summary>
		public UpdateRequest(IEnumerable<T> managedObjects) : this(ManagedObjectContext.DefaultContext, managedObjects)
		{
		}
	}
}

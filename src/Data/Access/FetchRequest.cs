/*
 * A store request of type Fetch that starts with no objects.
 */
namespace Dalvinia.Data.Access
{
	using global::Dalvinia.Data.Store;

	public class FetchRequest<T> : StoreRequest<T> where T : IManagedObject
	{
		public FetchRequest(IManagedObjectContext context) : base(context, StoreRequest<T>.RequestType.Fetch)
		{
		}
		
		/// <summary>
		/// Binds to whatever DefaultContext holds at construction time.
		/// </summary>
		public FetchRequest() : this(ManagedObjectContext.DefaultContext)
		{
		}
	}
}

namespace Dalvinia.Data
{
	/// <summary>
	/// A model the service knows by its Id. Etag is the tag of the response it was last read from.
	/// </summary>
	public interface IEntity
	{
		string Id { get; }

		string Etag { get; set; }
	}
}

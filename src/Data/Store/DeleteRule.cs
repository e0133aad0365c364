namespace Dalvinia.Data.Store
{
	/// <summary>
	/// What deleting an object does to the objects on the other end of a relationship.
	/// </summary>
	public enum DeleteRule
	{
		Nullify,
		Cascade
	}
}

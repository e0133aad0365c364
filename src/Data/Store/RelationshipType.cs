/*
 * Distinguishes relationships holding many related objects from those holding one.
 */
namespace Dalvinia.Data.Store
{
	public enum RelationshipType
	{
		ToMany,
		ToOne
	}
}

/*
 * Declares an empty contract with no members to implement.
 */
namespace Dalvinia
{
	public interface IAlertManager
	{
	}
}

/*
 * Exposes a single read-only string Id and nothing else.
 */
namespace Dalvinia
{
	public interface IUser
	{
		string Id { get; }
	}
}

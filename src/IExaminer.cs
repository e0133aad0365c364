/*
 * Exposes two read-only string properties, Id and Name.
 */
namespace Dalvinia
{
	public interface IExaminer
	{
		string Id { get; }

		string Name { get; }
	}
}

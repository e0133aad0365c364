/*
 * Lets an object expose a navigator that others can read or replace.
 */
namespace Dalvinia.Droid
{
	public interface INavigatorProvider
	{
		INavigator Navigator { get; set; }
	}
}

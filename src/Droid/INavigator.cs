/*
 * Defines screen navigation as a request-and-event exchange. Callers pass the current screen, the
 * action taken and its data to Next, or call Back. Event carries NavigationEvent reactions such as
 * BACK or PRESENT_PRODUCT along with NavigationData. The screen, action, event and swipe
 * enumerations used on both sides live here too.
 */
namespace Dalvinia.Droid
{
	public delegate void OnNavigationEvent(NavigationEvent reaction, NavigationData data);

	public interface INavigator
	{
		event OnNavigationEvent Event;

		void Back();
		void Next(NavigationScreen currentScreen, NavigationAction action, NavigationData data);
	}

	public enum SwipeDirection
	{
		LEFT, RIGHT
	}

	public enum NavigationScreen
	{
		QUALIFICATION_LIST,
		QUALIFICATION,
		EXAMINER_LIST,
		PRODUCT_LIST,
		MORE_PRODUCT_LIST
	}

	public enum NavigationAction
	{
		SELECT_QUALIFICATION,
		SELECT_SUBJECT,
		SELECT_PRODUCT,
		SELECT_EXAMINER
	}

	public enum NavigationEvent
	{
		BACK, PRESENT_QUALIFICATION, PRESENT_EXAMINER_LIST, PRESENT_PRODUCT_LIST, PRESENT_PRODUCT
	}
}

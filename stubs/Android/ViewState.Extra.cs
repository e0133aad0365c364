// Stand-in for Android's saved view state: while a fragment waits on the back stack, its views with an id keep
// their state (here a pager's page), as FragmentManager's saveFragmentViewState / restoreViewState keep it.
using System.Collections.Generic;

namespace Android.Views
{
	public partial class View
	{
		internal virtual object SaveState() { return null; }
		internal virtual void RestoreState(object state) { }

		internal Dictionary<int, object> SaveHierarchyState(Dictionary<int, object> states = null)
		{
			states = states ?? new Dictionary<int, object>();
			var state = Id != NoId ? SaveState() : null;
			if (state != null) states[Id] = state;
			if (this is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++) group.GetChildAt(i).SaveHierarchyState(states);
			return states;
		}

		internal void RestoreHierarchyState(Dictionary<int, object> states)
		{
			if (Id != NoId && states.TryGetValue(Id, out var state)) RestoreState(state);
			if (this is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++) group.GetChildAt(i).RestoreHierarchyState(states);
		}
	}
}

namespace Android.Support.V4.View
{
	public partial class ViewPager
	{
		internal override object SaveState() { return mCurItem; }
		internal override void RestoreState(object state) { SetCurrentItem((int)state, false); }
	}
}

namespace Android.Support.V4.App
{
	public partial class Fragment
	{
		internal Dictionary<int, object> SavedViewState;
	}
}

// Stand-in for the Android support library v4 (Android.Support.V4.App fragments and their manager, V4.View ViewPager, V4.Widget DrawerLayout, V4.Content ContextCompat).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	/// <summary>States: 0 initializing, 1 created, 2 view and activity created, 3 started, 4 resumed.</summary>
	public partial class Fragment : Java.Lang.Object
	{
		internal int State;
		internal int ContainerId;
		internal bool Added, Detached, Hidden, FromLayout;
		internal int BackStackNesting;
		internal FragmentManager Manager;
		internal FragmentActivity HostActivity;
		internal Fragment Parent;
		internal ViewGroup InflateParent;
		private FragmentManager mChildManager;

		public Fragment() { }
		public Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public FragmentActivity Activity => HostActivity;
		public Context Context => HostActivity;
		/// <summary>
		/// Comes from the process-wide Host, so it answers even for a fragment not attached to an
		/// activity, where the support library throws IllegalStateException.
		/// </summary>
		public Android.Content.Res.Resources Resources => Host.Resources;
		public View View { get; internal set; }
		public Bundle Arguments { get; set; }
		public int Id { get; internal set; }
		public string Tag { get; internal set; }
		public bool HasOptionsMenu { get; set; }
		public bool MenuVisible { get; private set; } = true;
		public bool UserVisibleHint { get; set; } = true;
		public bool RetainInstance { get; set; }
		public bool IsAdded => HostActivity != null && Added;
		public bool IsDetached => Detached;
		public bool IsHidden => Hidden;
		public bool IsResumed => State == 4;
		public bool IsVisible => IsAdded && !Hidden && View != null && View.IsShown;
		public FragmentManager FragmentManager => Manager;
		public Fragment ParentFragment => Parent;
		public FragmentManager ChildFragmentManager => mChildManager ?? (mChildManager = new FragmentManager(HostActivity, this, State));

		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params object[] formatArgs) { return Resources.GetString(resId, formatArgs); }

		/// <summary>
		/// Only records the flag; the support library also invalidates the host's options menu when
		/// the fragment has a menu and is added and not hidden.
		/// </summary>
		public virtual void SetMenuVisibility(bool menuVisible) { MenuVisible = menuVisible; }
		public virtual void SetUserVisibleHint(bool isVisibleToUser) { UserVisibleHint = isVisibleToUser; }

		public virtual void OnAttach(Context context) { OnAttach(context as Android.App.Activity); }
		public virtual void OnAttach(Android.App.Activity activity) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnHiddenChanged(bool hidden) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

		/// <summary>
		/// Before attach HostActivity is null, so this throws NullReferenceException, where the
		/// support library throws IllegalStateException.
		/// </summary>
		public void StartActivity(Intent intent) { HostActivity.StartActivity(intent); }
		/// <summary>
		/// The request code goes to the activity unchanged; the support library encodes the
		/// fragment's index into its upper bits so the result comes back to this fragment's
		/// OnActivityResult.
		/// </summary>
		public void StartActivityForResult(Intent intent, int requestCode) { HostActivity.StartActivityForResult(intent, requestCode); }

		internal FragmentManager ChildManagerOrNull => mChildManager;
	}

	public partial class FragmentActivity : Android.App.Activity
	{
		private FragmentManager mFragments;

		public FragmentActivity() { }
		public FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public FragmentManager SupportFragmentManager => mFragments ?? (mFragments = new FragmentManager(this, null));

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SupportFragmentManager.DispatchState(1);
		}

		protected override void OnStart()
		{
			base.OnStart();
			SupportFragmentManager.DispatchState(2);
			SupportFragmentManager.DispatchState(3);
			SupportFragmentManager.ExecutePendingTransactions();
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();
			SupportFragmentManager.DispatchState(4);
			SupportFragmentManager.ExecutePendingTransactions();
		}

		protected override void OnPause()
		{
			base.OnPause();
			SupportFragmentManager.DispatchState(3);
		}

		protected override void OnStop()
		{
			base.OnStop();
			SupportFragmentManager.DispatchState(2);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SupportFragmentManager.DispatchState(0);
		}

		/// <summary>Pops the fragment back stack, or finishes when it is empty.</summary>
		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
		}

		internal override bool CreateOptionsMenu(IMenu menu)
		{
			bool show = OnCreateOptionsMenu(menu);
			var inflater = MenuInflater;
			foreach (var f in SupportFragmentManager.MenuFragments())
			{
				f.OnCreateOptionsMenu(menu, inflater);
				show = true;
			}
			show &= OnPrepareOptionsMenu(menu);
			foreach (var f in SupportFragmentManager.MenuFragments()) f.OnPrepareOptionsMenu(menu);
			return show;
		}

		internal override bool PerformOptionsItemSelected(IMenuItem item)
		{
			if (OnOptionsItemSelected(item)) return true;
			foreach (var f in SupportFragmentManager.MenuFragments())
				if (f.OnOptionsItemSelected(item)) return true;
			return false;
		}
	}

	public partial interface IBackStackEntry
	{
		int Id { get; }
		string Name { get; }
	}

	/// <summary>
	/// Commits run on the UI looper after the current work, as on Android (ExecutePendingTransactions runs them
	/// at once). The host state follows the activity, or the parent fragment for a child manager; each
	/// fragment is moved through the lifecycle callbacks in Android's order.
	/// </summary>
	public partial class FragmentManager : Java.Lang.Object
	{
		public const int PopBackStackInclusive = 1;

		private readonly FragmentActivity mActivity;
		private readonly Fragment mParent;
		private readonly List<Fragment> mActive = new List<Fragment>();
		private readonly List<Fragment> mAdded = new List<Fragment>();
		private readonly List<FragmentTransaction> mBackStack = new List<FragmentTransaction>();
		private readonly List<Action> mPending = new List<Action>();
		private int mHostState;
		private int mNextIndex;
		private bool mExecuting;

		internal FragmentManager(FragmentActivity activity, Fragment parent, int hostState = 0)
		{
			mActivity = activity;
			mParent = parent;
			mHostState = hostState;
		}

		/// <summary>The active fragments (added ones and those kept by the back stack), in the order they became active.</summary>
		public IList<Fragment> Fragments => mActive.ToList();
		public int BackStackEntryCount => mBackStack.Count;
		public IBackStackEntry GetBackStackEntryAt(int index) { return mBackStack[index]; }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

		public Fragment FindFragmentById(int id)
		{
			return mAdded.LastOrDefault(f => f.Id == id) ?? mActive.LastOrDefault(f => f.Id == id);
		}

		public Fragment FindFragmentByTag(string tag)
		{
			return tag == null ? null : mAdded.LastOrDefault(f => f.Tag == tag) ?? mActive.LastOrDefault(f => f.Tag == tag);
		}

		public void PopBackStack() { Enqueue(() => PopState(null, 0)); }
		public void PopBackStack(string name, int flags) { Enqueue(() => PopState(name, flags)); }

		/// <summary>Pops the entries above the one with this id (that one too with PopBackStackInclusive); an id
		/// not on the stack pops nothing.</summary>
		public void PopBackStack(int id, int flags)
		{
			Enqueue(() =>
			{
				// An id that is not on the stack, a negative one included, quietly pops nothing;
				// the support library throws IllegalArgumentException for a negative id.
				int index = mBackStack.FindIndex(t => t.Id == id);
				if (index < 0) return;
				if ((flags & PopBackStackInclusive) != 0) index--;
				for (int i = mBackStack.Count - 1; i > index; i--)
				{
					var t = mBackStack[i];
					mBackStack.RemoveAt(i);
					Undo(t);
				}
				MoveAll();
			});
		}

		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			return PopState(null, 0);
		}

		public bool PopBackStackImmediate(string name, int flags)
		{
			ExecutePendingTransactions();
			return PopState(name, flags);
		}

		public bool ExecutePendingTransactions()
		{
			// A nested call returns false, where the support library throws IllegalStateException
			// when it is already executing transactions.
			if (mExecuting) return false;
			bool any = false;
			mExecuting = true;
			try
			{
				while (true)
				{
					Action next;
					lock (mPending)
					{
						if (mPending.Count == 0) break;
						next = mPending[0];
						mPending.RemoveAt(0);
					}
					next();
					any = true;
				}
			}
			finally { mExecuting = false; }
			return any;
		}

		internal void Enqueue(Action action)
		{
			lock (mPending) mPending.Add(action);
			new Handler(Looper.MainLooper).Post(() => ExecutePendingTransactions());
		}

		internal int Commit(FragmentTransaction t)
		{
			int index = t.AddToBack ? mNextIndex++ : -1;
			t.Index = index;
			Enqueue(() => Run(t));
			return index;
		}

		internal void CommitNow(FragmentTransaction t) { Run(t); }

		private void Run(FragmentTransaction t)
		{
			if (t.AddToBack)
			{
				foreach (var op in t.Ops) { op.Fragment.BackStackNesting++; foreach (var r in op.Removed) r.BackStackNesting++; }
				mBackStack.Add(t);
			}
			foreach (var op in t.Ops)
			{
				var f = op.Fragment;
				switch (op.Kind)
				{
					case FragmentTransaction.Op.Add:
						f.ContainerId = f.Id = op.ContainerId;
						if (op.Tag != null) f.Tag = op.Tag;
						AddFragment(f);
						break;
					case FragmentTransaction.Op.Replace:
						f.ContainerId = f.Id = op.ContainerId;
						if (op.Tag != null) f.Tag = op.Tag;
						op.Removed.Clear();
						foreach (var old in mAdded.Where(o => o.ContainerId == op.ContainerId && o != f).ToList())
						{
							op.Removed.Add(old);
							if (t.AddToBack) old.BackStackNesting++;
							RemoveFragment(old);
						}
						AddFragment(f);
						break;
					case FragmentTransaction.Op.Remove: RemoveFragment(f); break;
					case FragmentTransaction.Op.Detach: DetachFragment(f); break;
					case FragmentTransaction.Op.Attach: AttachFragment(f); break;
					case FragmentTransaction.Op.Hide: SetHidden(f, true); break;
					case FragmentTransaction.Op.Show: SetHidden(f, false); break;
				}
			}
			MoveAll();
		}

		private bool PopState(string name, int flags)
		{
			int index = -1;
			if (name == null && (flags & PopBackStackInclusive) == 0)
			{
				index = mBackStack.Count - 2;
				if (mBackStack.Count == 0) return false;
			}
			else if (name != null)
			{
				index = mBackStack.FindLastIndex(t => t.Name == name);
				if (index < 0) return false;
				if ((flags & PopBackStackInclusive) != 0)
				{
					index--;
					while (index >= 0 && mBackStack[index].Name == name) index--;
				}
			}
			if (index == mBackStack.Count - 1) return false;
			for (int i = mBackStack.Count - 1; i > index; i--)
			{
				var t = mBackStack[i];
				mBackStack.RemoveAt(i);
				Undo(t);
			}
			MoveAll();
			return true;
		}

		private void Undo(FragmentTransaction t)
		{
			foreach (var op in t.Ops) { op.Fragment.BackStackNesting--; foreach (var r in op.Removed) r.BackStackNesting--; }
			for (int i = t.Ops.Count - 1; i >= 0; i--)
			{
				var op = t.Ops[i];
				var f = op.Fragment;
				switch (op.Kind)
				{
					case FragmentTransaction.Op.Add: RemoveFragment(f); break;
					case FragmentTransaction.Op.Replace:
						RemoveFragment(f);
						foreach (var old in op.Removed) AddFragment(old);
						break;
					case FragmentTransaction.Op.Remove: AddFragment(f); break;
					case FragmentTransaction.Op.Detach: AttachFragment(f); break;
					case FragmentTransaction.Op.Attach: DetachFragment(f); break;
					case FragmentTransaction.Op.Hide: SetHidden(f, false); break;
					case FragmentTransaction.Op.Show: SetHidden(f, true); break;
				}
			}
		}

		private void MakeActive(Fragment f)
		{
			if (mActive.Contains(f)) return;
			mActive.Add(f);
			f.Manager = this;
			f.Parent = mParent;
		}

		/// <summary>Removed fragments move down at once; added ones move up with the rest when the transaction (or
		/// the whole pop) is done, so a fragment passed over by a pop of several entries gets no view.</summary>
		private void AddFragment(Fragment f)
		{
			MakeActive(f);
			// Adding a fragment that is already added changes nothing here; the support library
			// throws IllegalStateException for it.
			if (!f.Detached && !mAdded.Contains(f)) mAdded.Add(f);
			f.Added = true;
		}

		private void RemoveFragment(Fragment f)
		{
			mAdded.Remove(f);
			f.Added = false;
			MoveTo(f, Target(f));
		}

		private void DetachFragment(Fragment f)
		{
			if (f.Detached) return;
			f.Detached = true;
			mAdded.Remove(f);
			f.Added = false;
			MoveTo(f, Target(f));
		}

		private void AttachFragment(Fragment f)
		{
			if (!f.Detached) return;
			f.Detached = false;
			if (!mAdded.Contains(f)) mAdded.Add(f);
			f.Added = true;
			MoveTo(f, Target(f));
		}

		private void SetHidden(Fragment f, bool hidden)
		{
			if (f.Hidden == hidden) return;
			f.Hidden = hidden;
			if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
			f.OnHiddenChanged(hidden);
		}

		private int Target(Fragment f)
		{
			if (f.Added && !f.Detached) return mHostState;
			if (f.Detached || f.BackStackNesting > 0) return Math.Min(1, mHostState);
			return 0;
		}

		private void MoveAll()
		{
			foreach (var f in mActive.ToList()) MoveTo(f, Target(f));
		}

		/// <summary>Moves the host to a new state and every fragment with it.</summary>
		internal void DispatchState(int state)
		{
			mHostState = state;
			MoveAll();
		}

		internal IEnumerable<Fragment> MenuFragments()
		{
			foreach (var f in mAdded.ToList())
			{
				if (f.Hidden || f.HostActivity == null) continue;
				if (f.HasOptionsMenu && f.MenuVisible) yield return f;
				if (f.ChildManagerOrNull != null && f.MenuVisible)
					foreach (var c in f.ChildManagerOrNull.MenuFragments()) yield return c;
			}
		}

		private ViewGroup FindContainer(int id)
		{
			if (id == 0) return null;
			var root = mParent != null ? mParent.View : mActivity.Decor;
			return root?.FindViewById(id) as ViewGroup;
		}

		private void MoveTo(Fragment f, int target)
		{
			while (f.State < target)
			{
				switch (f.State)
				{
					case 0:
						f.HostActivity = mActivity;
						f.Manager = this;
						f.Parent = mParent;
						f.OnAttach((Context)mActivity);
						// OnCreate gets null every time here, where the support library passes the
						// fragment's saved state when it is restored.
						f.OnCreate(null);
						f.State = 1;
						f.ChildManagerOrNull?.DispatchState(1);
						if (f.FromLayout && f.View == null) CreateView(f, f.InflateParent, false);
						break;
					case 1:
						if (f.View == null) CreateView(f, FindContainer(f.ContainerId), true);
						f.OnActivityCreated(null);
						f.State = 2;
						f.ChildManagerOrNull?.DispatchState(2);
						if (f.View != null && f.SavedViewState != null) f.View.RestoreHierarchyState(f.SavedViewState);
						f.SavedViewState = null;
						break;
					case 2:
						f.OnStart();
						f.State = 3;
						f.ChildManagerOrNull?.DispatchState(3);
						break;
					case 3:
						f.OnResume();
						f.State = 4;
						f.ChildManagerOrNull?.DispatchState(4);
						break;
				}
			}
			while (f.State > target)
			{
				switch (f.State)
				{
					case 4:
						f.ChildManagerOrNull?.DispatchState(3);
						f.OnPause();
						f.State = 3;
						break;
					case 3:
						f.ChildManagerOrNull?.DispatchState(2);
						f.OnStop();
						f.State = 2;
						break;
					case 2:
						if (f.View != null) f.SavedViewState = f.View.SaveHierarchyState();
						f.ChildManagerOrNull?.DispatchState(1);
						f.OnDestroyView();
						if (f.View?.Parent is ViewGroup container) container.RemoveView(f.View);
						f.View = null;
						f.State = 1;
						break;
					case 1:
						f.ChildManagerOrNull?.DispatchState(0);
						f.OnDestroy();
						f.OnDetach();
						f.State = 0;
						f.HostActivity = null;
						break;
				}
			}
			if (f.State == 0 && !f.Added && f.BackStackNesting <= 0 && !f.Detached)
			{
				mActive.Remove(f);
				f.Manager = null;
			}
		}

		private void CreateView(Fragment f, ViewGroup container, bool attach)
		{
			var view = f.OnCreateView(LayoutInflater.From(mActivity), container, null);
			f.View = view;
			if (view == null) return;
			if (f.FromLayout && f.Id != 0) view.Id = f.Id;
			if (attach && container != null) container.AddView(view);
			if (f.Hidden) view.Visibility = ViewStates.Gone;
			f.OnViewCreated(view, null);
		}

		/// <summary>A &lt;fragment android:name=... android:id=...&gt; in a layout: the fragment is made, added to
		/// the activity's manager with the parent as its container, and its view is returned in the tag's place.</summary>
		internal static View InflateFragment(Context context, ViewGroup parent, AttributeSet attrs)
		{
			var activity = context as FragmentActivity
				?? throw new InflateException("<fragment> needs a FragmentActivity, not " + context);
			var name = attrs.Android("name") ?? attrs.Any("class");
			var type = TypeFinder.Find(name);
			if (type == null || !typeof(Fragment).IsAssignableFrom(type))
				throw new InflateException("Binary XML: error inflating fragment class " + name);
			var fm = activity.SupportFragmentManager;
			int id = attrs.Android("id") is string idValue ? attrs.ResolveId(idValue) : 0;
			var tag = attrs.Android("tag");
			// Looks up an existing fragment only by id; the support library also tries the tag and
			// then the container id, and throws IllegalArgumentException when none of the three is
			// given.
			var fragment = (id != 0 ? fm.FindFragmentById(id) : null) ?? (Fragment)Activator.CreateInstance(type);
			fragment.FromLayout = true;
			fragment.Id = id;
			fragment.Tag = tag;
			fragment.ContainerId = parent?.Id ?? 0;
			fragment.InflateParent = parent;
			fm.MakeActive(fragment);
			if (!fm.mAdded.Contains(fragment)) fm.mAdded.Add(fragment);
			fragment.Added = true;
			fm.MoveTo(fragment, Math.Max(1, fm.mHostState));
			if (fragment.View == null) fm.CreateView(fragment, parent, false);
			fragment.InflateParent = null;
			return fragment.View ?? throw new InflateException("Fragment " + name + " did not create a view");
		}
	}

	public partial class FragmentTransaction : Java.Lang.Object, IBackStackEntry
	{
		internal enum Op { Add, Replace, Remove, Detach, Attach, Hide, Show }

		internal sealed class Step
		{
			public Op Kind;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
			public readonly List<Fragment> Removed = new List<Fragment>();
		}

		private readonly FragmentManager mManager;
		private bool mCommitted;
		internal readonly List<Step> Ops = new List<Step>();
		internal bool AddToBack;
		internal int Index = -1;

		internal FragmentTransaction(FragmentManager manager) { mManager = manager; }

		public string Name { get; private set; }
		public int Id => Index;

		private FragmentTransaction Do(Op kind, Fragment f, int containerId = 0, string tag = null)
		{
			Ops.Add(new Step { Kind = kind, Fragment = f, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Do(Op.Add, fragment, containerViewId); }
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { return Do(Op.Add, fragment, containerViewId, tag); }
		public FragmentTransaction Add(Fragment fragment, string tag) { return Do(Op.Add, fragment, 0, tag); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Do(Op.Replace, fragment, containerViewId); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { return Do(Op.Replace, fragment, containerViewId, tag); }
		public FragmentTransaction Remove(Fragment fragment) { return Do(Op.Remove, fragment); }
		public FragmentTransaction Detach(Fragment fragment) { return Do(Op.Detach, fragment); }
		public FragmentTransaction Attach(Fragment fragment) { return Do(Op.Attach, fragment); }
		public FragmentTransaction Hide(Fragment fragment) { return Do(Op.Hide, fragment); }
		public FragmentTransaction Show(Fragment fragment) { return Do(Op.Show, fragment); }

		public FragmentTransaction AddToBackStack(string name)
		{
			AddToBack = true;
			Name = name;
			return this;
		}

		/// <summary>
		/// Animations and transitions are ignored: fragments are added and removed with no
		/// animation.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit) { return this; }
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) { return this; }
		public FragmentTransaction SetTransition(int transit) { return this; }

		private void CheckOnce()
		{
			if (mCommitted) throw new InvalidOperationException("commit already called");
			mCommitted = true;
		}

		public int Commit() { CheckOnce(); return mManager.Commit(this); }
		/// <summary>
		/// Same as Commit, since this stub never checks for saved instance state; the support
		/// library's Commit throws IllegalStateException once the state is saved.
		/// </summary>
		public int CommitAllowingStateLoss() { return Commit(); }
		/// <summary>
		/// Transactions with AddToBackStack are accepted here and go on the back stack; the support
		/// library's CommitNow throws IllegalStateException for them.
		/// </summary>
		public void CommitNow() { CheckOnce(); mManager.CommitNow(this); }
		public void CommitNowAllowingStateLoss() { CommitNow(); }
	}

	/// <summary>Pages are fragments of the given manager, tagged android:switcher:&lt;pager id&gt;:&lt;item id&gt;;
	/// pages out of reach are detached, not destroyed.</summary>
	public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		private readonly FragmentManager mManager;
		private FragmentTransaction mCurTransaction;
		private Fragment mCurrentPrimary;

		protected FragmentPagerAdapter(FragmentManager fm) { mManager = fm; }

		public abstract Fragment GetItem(int position);
		public virtual long GetItemId(int position) { return position; }

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (mCurTransaction == null) mCurTransaction = mManager.BeginTransaction();
			string name = "android:switcher:" + container.Id + ":" + GetItemId(position);
			var fragment = mManager.FindFragmentByTag(name);
			if (fragment != null) mCurTransaction.Attach(fragment);
			else
			{
				fragment = GetItem(position);
				mCurTransaction.Add(container.Id, fragment, name);
			}
			if (fragment != mCurrentPrimary)
			{
				fragment.SetMenuVisibility(false);
				fragment.SetUserVisibleHint(false);
			}
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
		{
			if (mCurTransaction == null) mCurTransaction = mManager.BeginTransaction();
			mCurTransaction.Detach((Fragment)obj);
		}

		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj)
		{
			var fragment = obj as Fragment;
			if (fragment == mCurrentPrimary) return;
			if (mCurrentPrimary != null)
			{
				mCurrentPrimary.SetMenuVisibility(false);
				mCurrentPrimary.SetUserVisibleHint(false);
			}
			if (fragment != null)
			{
				fragment.SetMenuVisibility(true);
				fragment.SetUserVisibleHint(true);
			}
			mCurrentPrimary = fragment;
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (mCurTransaction == null) return;
			var t = mCurTransaction;
			mCurTransaction = null;
			t.CommitNowAllowingStateLoss();
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object obj) { return ((Fragment)obj).View == view; }
	}
}

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public abstract partial class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		internal event Action DataSetChanged;

		protected PagerAdapter() { }

		public abstract int Count { get; }
		public abstract bool IsViewFromObject(View view, Java.Lang.Object obj);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { throw new NotSupportedException("InstantiateItem"); }
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj) { }
		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj) { }
		public virtual void StartUpdate(ViewGroup container) { }
		public virtual void FinishUpdate(ViewGroup container) { }
		public virtual int GetItemPosition(Java.Lang.Object obj) { return PositionUnchanged; }
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }
		public string GetPageTitle(int position) { return GetPageTitleFormatted(position)?.ToString(); }
		public void NotifyDataSetChanged() { DataSetChanged?.Invoke(); }
	}

	/// <summary>Keeps the current page and one page each side instantiated; swipes turn pages when it takes the touch.</summary>
	public partial class ViewPager : ViewGroup
	{
		public partial interface IPageTransformer { void TransformPage(View page, float position); }

		public partial interface IOnPageChangeListener
		{
			void OnPageScrollStateChanged(int state);
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
		}

		public partial class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		private PagerAdapter mAdapter;
		private int mCurItem;
		private int mOffscreenLimit = 1;
		private readonly SortedDictionary<int, Java.Lang.Object> mItems = new SortedDictionary<int, Java.Lang.Object>();
		private readonly List<IOnPageChangeListener> mListeners = new List<IOnPageChangeListener>();

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public PagerAdapter Adapter
		{
			get => mAdapter;
			set
			{
				if (mAdapter != null)
				{
					mAdapter.DataSetChanged -= OnDataSetChanged;
					mAdapter.StartUpdate(this);
					foreach (var item in mItems) mAdapter.DestroyItem(this, item.Key, item.Value);
					mAdapter.FinishUpdate(this);
					mItems.Clear();
				}
				mAdapter = value;
				mCurItem = 0;
				if (mAdapter != null)
				{
					mAdapter.DataSetChanged += OnDataSetChanged;
					Populate();
				}
				AdapterChanged?.Invoke();
			}
		}

		internal event Action AdapterChanged;

		public int OffscreenPageLimit
		{
			get => mOffscreenLimit;
			set { mOffscreenLimit = Math.Max(1, value); Populate(); }
		}

		public int CurrentItem
		{
			get => mCurItem;
			set => SetCurrentItem(value, true);
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (mAdapter == null || mAdapter.Count == 0) return;
			item = Math.Max(0, Math.Min(mAdapter.Count - 1, item));
			bool changed = item != mCurItem;
			mCurItem = item;
			Populate();
			if (!changed) return;
			// Listeners get OnPageSelected only; a ViewPager also reports OnPageScrolled and
			// OnPageScrollStateChanged while pages scroll.
			foreach (var l in mListeners.ToList()) l.OnPageSelected(item);
			PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener) { mListeners.Add(listener); }
		public void RemoveOnPageChangeListener(IOnPageChangeListener listener) { mListeners.Remove(listener); }
		/// <summary>
		/// The transformer is dropped, so TransformPage is never called; ViewPager calls it for
		/// each page as pages scroll.
		/// </summary>
		public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer) { }

		/// <summary>The shown page's view, or null while it has none.</summary>
		public View CurrentPageView
		{
			get
			{
				if (mAdapter == null || !mItems.TryGetValue(mCurItem, out var obj)) return null;
				for (int i = 0; i < ChildCount; i++)
					if (mAdapter.IsViewFromObject(GetChildAt(i), obj)) return GetChildAt(i);
				return null;
			}
		}

		/// <summary>Takes horizontal drags while it has pages.</summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev) { return mAdapter != null && mAdapter.Count > 1; }

		private void OnDataSetChanged()
		{
			if (mAdapter == null) return;
			mAdapter.StartUpdate(this);
			foreach (var item in mItems.ToList())
			{
				int pos = mAdapter.GetItemPosition(item.Value);
				// Only PositionNone or a position past the new count drops a page; a new position
				// returned by GetItemPosition is ignored, where ViewPager moves the page there.
				if (pos == PagerAdapter.PositionNone || item.Key >= mAdapter.Count)
				{
					mItems.Remove(item.Key);
					mAdapter.DestroyItem(this, item.Key, item.Value);
				}
			}
			mAdapter.FinishUpdate(this);
			mCurItem = Math.Max(0, Math.Min(mCurItem, mAdapter.Count - 1));
			Populate();
		}

		private void Populate()
		{
			if (mAdapter == null) return;
			int count = mAdapter.Count;
			mAdapter.StartUpdate(this);
			int first = Math.Max(0, mCurItem - mOffscreenLimit), last = Math.Min(count - 1, mCurItem + mOffscreenLimit);
			foreach (var item in mItems.ToList())
				if (item.Key < first || item.Key > last)
				{
					mItems.Remove(item.Key);
					mAdapter.DestroyItem(this, item.Key, item.Value);
				}
			for (int pos = first; pos <= last; pos++)
				if (!mItems.ContainsKey(pos)) mItems[pos] = mAdapter.InstantiateItem(this, pos);
			if (mItems.TryGetValue(mCurItem, out var primary)) mAdapter.SetPrimaryItem(this, mCurItem, primary);
			mAdapter.FinishUpdate(this);
		}
	}
}

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	/// <summary>The first child is the content; children with android:layout_gravity start/left/end/right are drawers.</summary>
	public partial class DrawerLayout : ViewGroup
	{
		public partial interface IDrawerListener
		{
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
			void OnDrawerSlide(View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}

		private readonly List<IDrawerListener> mListeners = new List<IDrawerListener>();
		private View mOpen;

		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetDrawerListener(IDrawerListener listener)
		{
			// Clears every listener, including those given to AddDrawerListener; DrawerLayout
			// removes only the one set by the previous SetDrawerListener call.
			mListeners.Clear();
			if (listener != null) mListeners.Add(listener);
		}

		public void AddDrawerListener(IDrawerListener listener) { mListeners.Add(listener); }

		private bool IsDrawer(View child)
		{
			var g = child.LayoutGravity;
			if (g != null) return g.Contains("start") || g.Contains("left") || g.Contains("end") || g.Contains("right");
			// A child with no layout gravity counts as a drawer unless it is the first child;
			// DrawerLayout treats every child without a left, right, start or end gravity as
			// content.
			return IndexOfChild(child) > 0;
		}

		/// <summary>
		/// The gravity is ignored and the first drawer child is taken, or null, which makes
		/// OpenDrawer do nothing; DrawerLayout picks the drawer with that gravity and throws
		/// IllegalArgumentException when none has it.
		/// </summary>
		private View Drawer(int gravity) { return Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(IsDrawer); }

		public bool IsDrawerOpen(View drawer) { return drawer != null && mOpen == drawer; }
		/// <summary>
		/// Ignores the gravity: true while any drawer is open.
		/// </summary>
		public bool IsDrawerOpen(int gravity) { return mOpen != null; }

		public void OpenDrawer(View drawer)
		{
			if (drawer == null || mOpen == drawer) return;
			mOpen = drawer;
			// The drawer opens at once with a single slide to 1 and no OnDrawerStateChanged calls,
			// unlike DrawerLayout, which animates and reports dragging and settling states.
			foreach (var l in mListeners.ToList()) { l.OnDrawerSlide(drawer, 1f); l.OnDrawerOpened(drawer); }
		}

		public void OpenDrawer(int gravity) { OpenDrawer(Drawer(gravity)); }

		public void CloseDrawer(View drawer)
		{
			if (drawer == null || mOpen != drawer) return;
			mOpen = null;
			// Closing also happens at once, with a single slide to 0.
			foreach (var l in mListeners.ToList()) { l.OnDrawerSlide(drawer, 0f); l.OnDrawerClosed(drawer); }
		}

		/// <summary>
		/// The gravity is ignored and whichever drawer is open is closed.
		/// </summary>
		public void CloseDrawer(int gravity) { CloseDrawer(mOpen); }
		public void CloseDrawers() { CloseDrawer(mOpen); }

		/// <summary>What is on screen: the open drawer, else the content.</summary>
		internal IEnumerable<View> ShownChildren()
		{
			if (mOpen != null) return new[] { mOpen };
			return Enumerable.Range(0, ChildCount).Select(GetChildAt).Where(c => !IsDrawer(c)).ToList();
		}
	}
}

namespace Android.Support.V4.Content
{
	public static partial class ContextCompat
	{
		public static Android.Graphics.Color GetColor(Context context, int id) { return context.Resources.GetColor(id); }
		public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) { return context.Resources.GetDrawable(id); }
	}
}

/*
 * A RecyclerView adapter base whose rows can be swiped to reveal a menu. Each row is a two-page
 * ViewPager holding an item view and a menu view, both supplied by subclasses. SwipeDirection
 * decides the order of the pages, the starting page and the depth animation that runs during the
 * swipe. It must be set before rows are created, because it is read only in CreateSwipeViewHolder.
 */
using System;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;

namespace Dalvinia.Droid
{
	public abstract class SwipeListAdapter : RecyclerView.Adapter
	{
		protected abstract RecyclerView.ViewHolder OnCreateSwipeItemViewHolder(ViewGroup parent);
		protected abstract RecyclerView.ViewHolder OnCreateSwipeMenuViewHolder(ViewGroup parent);

		public SwipeDirection SwipeDirection
		{
			get { return mSwipeDir; }
			set { mSwipeDir = value; }
		}

		private SwipeDirection mSwipeDir = SwipeDirection.LEFT;

		public SwipeListAdapter()
		{
		}

		protected RecyclerView.ViewHolder CreateSwipeViewHolder(ViewGroup parent)
		{
			var inflater = LayoutInflater.From(parent.Context);
			var view = inflater.Inflate(Resource.Layout.swipe_list_item, parent, false);
			var holder = new SwipeViewHolder(view);

			// Both child holders are created with the pager as parent and their views are added to
			// it at once. This is why InstantiateItem checks Parent before adding.
			holder.ItemViewHolder = OnCreateSwipeItemViewHolder(holder.ViewPager);
			holder.ViewPager.AddView(holder.ItemViewHolder.ItemView);
			holder.MenuViewHolder = OnCreateSwipeMenuViewHolder(holder.ViewPager);
			holder.ViewPager.AddView(holder.MenuViewHolder.ItemView);

			// For a left swipe the pages are [item, menu] starting on the item. For a right swipe
			// they are [menu, item] starting on page 1, the item, so the menu lies to the left.
			if (mSwipeDir == SwipeDirection.LEFT)
			{
				holder.ViewPager.SetPageTransformer(true, new DepthPageTransformerSwipingLeft());
				holder.ViewPager.Adapter = new ItemPagerAdapter(new View[] { holder.ItemViewHolder.ItemView, holder.MenuViewHolder.ItemView });
				holder.ViewPager.CurrentItem = 0;
			}
			else
			{
				holder.ViewPager.SetPageTransformer(false, new DepthPageTransformerSwipingRight());
				holder.ViewPager.Adapter = new ItemPagerAdapter(new View[] { holder.MenuViewHolder.ItemView, holder.ItemViewHolder.ItemView });
				holder.ViewPager.CurrentItem = 1;
			}

			return holder;
		}

		protected class SwipeViewHolder : RecyclerView.ViewHolder
		{
			public ViewPager ViewPager { get; set; }
			public RecyclerView.ViewHolder ItemViewHolder { get; set; }
			public RecyclerView.ViewHolder MenuViewHolder { get; set; }

			public SwipeViewHolder(View view) : base(view)
			{
				ViewPager = view.FindViewById<ViewPager>(Resource.Id.swipe_view_pager);
			}
		}

		private class ItemPagerAdapter : PagerAdapter
		{
			private View[] mViews = new View[2];

			public ItemPagerAdapter(View[] views)
			{
				mViews = views;
			}

			public override bool IsViewFromObject(View view, Java.Lang.Object obj)
			{
				return view.Equals(obj);
			}

			/// <summary>
			/// The count is fixed at 2: one item page and one menu page.
			/// </summary>
			public override int Count
			{
				get { return 2; }
			}

			public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
			{
				// The views were added to the pager when the holder was made.
				if (mViews[position].Parent == null) container.AddView(mViews[position]);
				return mViews[position];
			}

			public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
			{
				container.RemoveView(obj as View);
			}

			public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj)
			{
				base.SetPrimaryItem(container, position, obj);
				// The current page is brought to the front so that it draws above the other page
				// while they overlap.
				if (obj != null && obj is View)
				{
					(obj as View).BringToFront();
				}
			}
		}

		private class DepthPageTransformerSwipingLeft : Java.Lang.Object, ViewPager.IPageTransformer
		{
			private static float MIN_SCALE = 0.75f;

			/// <summary>
			/// Pages at or left of the centre (position −1 to 0) are drawn normally. The page
			/// coming in from the right fades, shrinks and is translated back against the slide. At
			/// position 0.5 that gives alpha 0.5, TranslationX −0.5×width and scale
			/// 0.75+0.25×0.5=0.875. Pages beyond one width are hidden.
			/// </summary>
			public void TransformPage(View view, float position)
			{
				int pageWidth = view.Width;

				if (position < -1f)
				{
					view.Alpha = 0f;
				}
				else if (position <= 0f)
				{
					view.Alpha = 1f;
					view.TranslationX = 0f;
					view.ScaleX = 1f;
					view.ScaleY = 1f;
				}
				else if (position <= 1f)
				{
					view.Alpha = 1f - position;
					view.TranslationX = pageWidth * -position;
					float scaleFactor = MIN_SCALE + (1f - MIN_SCALE) * (1f - Math.Abs(position));
					view.ScaleX = scaleFactor;
					view.ScaleY = scaleFactor;
				}
				else
				{
					view.Alpha = 0f;
				}
			}
		}

		private class DepthPageTransformerSwipingRight : Java.Lang.Object, ViewPager.IPageTransformer
		{
			private static float MIN_SCALE = 0.75f;

			/// <summary>
			/// This mirrors the left-swipe effect. Pages from 0 to 1 are drawn normally, and the
			/// page on the left fades and shrinks. At position −0.5 that gives alpha 0.5,
			/// TranslationX 0.5×width and scale 0.875. Pages beyond one width are hidden.
			/// </summary>
			public void TransformPage(View view, float position)
			{
				int pageWidth = view.Width;

				if (position < -1f)
				{
					view.Alpha = 0f;
				}
				else if (position <= 0f)
				{
					view.Alpha = 1f + position;
					view.TranslationX = pageWidth * -position;
					float scaleFactor = MIN_SCALE + (1f - MIN_SCALE) * (1f - Math.Abs(position));
					view.ScaleX = scaleFactor;
					view.ScaleY = scaleFactor;
				}
				else if (position <= 1f)
				{
					view.Alpha = 1f;
					view.TranslationX = 0f;
					view.ScaleX = 1f;
					view.ScaleY = 1f;
				}
				else
				{
					view.Alpha = 0f;
				}
			}
		}
	}
}

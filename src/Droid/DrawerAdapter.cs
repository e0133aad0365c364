/*
 * Builds the navigation drawer as a two-row list. Position 0 is a header with a rotating arrow,
 * and position 1 is a container holding a nested list of menu entries. Neither outer row is
 * enabled, so interaction comes from two places. The arrow toggles the nested list's visibility
 * through the ArrowClick hook, which is set when the container is inflated. The nested list
 * forwards its item ids through ItemClick. DrawerMainMenuAdapter fills the nested list from a
 * fixed table of DrawerItem entries, in which dividers and subheaders carry id -1 and are
 * disabled.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Receives the id of the tapped menu entry, taken from DrawerMainMenuAdapter.GetItemId.
    /// </summary>
    public delegate void ItemClickDelegate (long itemId);

    /// <summary>
    /// Numbered 0, 1 and 2 in declaration order, the same values BuildDisplayList gives the
    /// library, quiz settings and info entries.
    /// </summary>
    public enum DrawerItemIds
    {
        HOME, SETTINGS, INFO
    }

    /// <summary>
    /// Drawer adapter.
    /// </summary>
    public class DrawerAdapter : BaseAdapter
    {
        public ItemClickDelegate ItemClick { get; set; }

        /// <summary>
        /// Set by GetSubMenus to toggle the most recently inflated container; until that row is
        /// built it stays null, and an arrow tap only rotates the arrow.
        /// </summary>
        private ArrowClickDelegate ArrowClick { get; set; }

        private Context mContext;
        private LayoutInflater mInflater;

        public DrawerAdapter(Context context)
        {
            mContext = context;
            mInflater = LayoutInflater.From(context);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        /// <summary>
        /// Fixed at two rows: the header and the menu container.
        /// </summary>
        public override int Count
        {
            get { return 2; }
        }

        /// <summary>
        /// Outer rows are never enabled, so taps are handled only by the arrow and the nested list.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return false;
        }

        /// <summary>
        /// convertView is not reused. Each call inflates a fresh view, and for position 1 that also
        /// points ArrowClick at the new container.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position == 0)
            {
                return GetHeader(parent);
            }
            else
            {
                return GetSubMenus(parent);
            }
        }

        private View GetHeader(ViewGroup parent)
        {
            var view = mInflater.Inflate(Resource.Layout.drawer_header, parent, false);
            var arrowView = view.FindViewById<ImageView>(Resource.Id.arrowView);
            arrowView.SetClick((s, e) => OnArrowClick(arrowView));
            return view;
        }

        private View GetSubMenus(ViewGroup parent)
        {
            var view = mInflater.Inflate(Resource.Layout.drawer_menus, parent, false);

            ArrowClick = delegate { ToggleMenus(view); };
            var listview = view.FindViewById<ListView>(Resource.Id.drawer_menu_listview);
            listview.Adapter = new DrawerMainMenuAdapter(mContext);
            // e.Id is the value returned by DrawerMainMenuAdapter.GetItemId, that is, the tapped
            // DrawerItem's Id.
            listview.ItemClick += (s, e) => OnItemClick(e.Id);
            return view;
        }

        private void OnArrowClick(ImageView arrowView)
        {
            // The arrow stays unclickable during the 500 ms half turn and is re-enabled by the end
            // action, so rapid taps cannot stack rotations; each accepted tap also flips the menu
            // list once.
            arrowView.Clickable = false;
            arrowView.Animate().SetDuration(500).RotationBy(180).WithEndAction(new Java.Lang.Runnable(delegate
            {
                arrowView.Clickable = true;
            })).Start();

            if (ArrowClick != null)
            {
                ArrowClick();
            }
        }

        private void OnItemClick(long itemId)
        {
            if (ItemClick != null)
            {
                ItemClick(itemId);
            }
        }

        /// <summary>
        /// Switches between Visible and Gone; Gone also removes the list from layout, so the
        /// container shrinks.
        /// </summary>
        private void ToggleMenus(View menuContainer)
        {
            var submenus = menuContainer.FindViewById(Resource.Id.drawer_menu_listview);
            if (submenus.Visibility == ViewStates.Visible)
            {
                submenus.Visibility = ViewStates.Gone;
            }
            else
            {
                submenus.Visibility = ViewStates.Visible;
            }
        }
    }

    /// <summary>
    /// Adapter for the drawer's main menus.
    /// </summary>
    class DrawerMainMenuAdapter : BaseAdapter
    {
        private LayoutInflater mInflater;
        private List<DrawerItem> mItemList;

        public DrawerMainMenuAdapter(Context context)
        {
            mInflater = LayoutInflater.From(context);
            BuildDisplayList();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the DrawerItem itself, which is allowed because DrawerItem derives from
            // Java.Lang.Object.
            return mItemList[position];
        }

        public override long GetItemId(int position)
        {
            return mItemList[position].Id;
        }

        public override int Count
        {
            get { return mItemList.Count; }
        }

        public override bool IsEnabled(int position)
        {
            // Dividers and subheaders are disabled, so the list raises no clicks for them.
            return mItemList[position].Clickable;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = mItemList[position];
            // The divider check comes before the subheader check, and an entry that is neither
            // becomes a regular cell.
            if (item.IsDivider)
            {
                return GetDividerView(parent);
            }
            else if (item.IsSubheader)
            {
                return GetSubheaderView(item, parent);
            }

            return GetItemView(item, parent);
        }

        private View GetDividerView(ViewGroup parent)
        {
            return mInflater.Inflate(Resource.Layout.drawer_menu_divider, parent, false);
        }

        private View GetSubheaderView(DrawerItem item, ViewGroup parent)
        {
            var view = mInflater.Inflate(Resource.Layout.drawer_menu_subheader, parent, false);
            var titleView = view.FindViewById<TextView>(Resource.Id.drawer_submenu_title);
            titleView.Text = parent.Resources.GetString(item.Title);
            return view;
        }

        private View GetItemView(DrawerItem item, ViewGroup parent)
        {
            var view = mInflater.Inflate(Resource.Layout.drawer_menu_cell, parent, false);
            
            // A title or icon of 0 means none, so the inflated cell keeps its layout defaults for
            // that part.
            if (item.Title != 0)
            {
                var titleView = view.FindViewById<TextView>(Resource.Id.drawer_submenu_title);
                titleView.Text = parent.Resources.GetString(item.Title);
            }
            if (item.Drawable != 0)
            {
                var iconView = view.FindViewById<ImageView>(Resource.Id.drawer_submenu_icon);
                iconView.SetImageResource(item.Drawable);
            }
              
            return view;
        }

        /// <summary>
        /// Builds the main menu list. Also defines the item id values which will be used to identify
        /// individual menu item.
        /// </summary>
        private void BuildDisplayList()
        {
            // Entries appear in this order. Ids 0, 1 and 2 are the values
            // DrawerPresenter.OnItemClick switches on, and -1 marks the divider and the subheader.
            mItemList = new List<DrawerItem>();
            mItemList.Add(MakeItem(0, Resource.String.library, Resource.Drawable.drawer_icon_library, false, false));
            mItemList.Add(MakeItem(-1, 0, 0, true, false));
            mItemList.Add(MakeItem(-1, Resource.String.user_tools, 0, false, true));
            mItemList.Add(MakeItem(1, Resource.String.quiz_settings, Resource.Drawable.drawer_icon_settings, false, false));
            mItemList.Add(MakeItem(2, Resource.String.info_title, Resource.Drawable.drawer_icon_info, false, false));
        }

        private DrawerItem MakeItem(int id, int title, int icon, bool isDivider, bool isSubheader)
        {
            // An entry is clickable only when it is neither a divider nor a subheader.
            return new DrawerItem
            {
                Id = id,
                Clickable = !(isDivider || isSubheader),
                Title = title,
                Drawable = icon,
                IsDivider = isDivider,
                IsSubheader = isSubheader
            };
        }
    }
}

/*
 * Feeds a sticky-header list with qualifications. The constructor and Refresh copy the source list
 * into mSortedList and sort it by title. Count, GetItem, GetView and the header calls all index
 * that sorted copy. Each header id is the uppercased first letter of a title, so neighbouring rows
 * with the same letter share one header, and a null or empty title falls under '#'. Changes to the
 * source list show only after Refresh rebuilds the copy.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Qualifications sorted by title without regard to case, under a sticky header per first
    /// letter of the title.
    /// </summary>
    public class QualificationAdapter : BaseAdapter, IStickyListHeadersAdapter
    {
        private Context mContext;
        private LayoutInflater mInflater;
        /// <summary>
        /// The caller's list, read only when BuildDisplayList copies it, so later changes to it
        /// appear only after Refresh.
        /// </summary>
        private IReadOnlyList<Qualification> mQualifications;
        private List<Qualification> mSortedList = new List<Qualification>();

        public QualificationAdapter(Context context, IReadOnlyList<Qualification> qualifications)
        {
            mContext = context;
            mInflater = LayoutInflater.From(context);
            mQualifications = qualifications;

            BuildDisplayList();
        }

        public void Refresh()
        {
            BuildDisplayList();
            NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new QualificationObject { Qualification = mSortedList[position] };
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return mSortedList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.list_item_title, parent, false);
            view.FindViewById<TextView>(Resource.Id.titleView).Text = mSortedList[position].Title;
            return view;
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.list_item_header, parent, false);
            view.FindViewById<TextView>(Resource.Id.titleView).Text = GetHeaderLetter(position).ToString();
            return view;
        }

        public long GetHeaderId(int position)
        {
            // The char widens to long, so titles starting with 'a' and 'A' both give id 65 ('A')
            // and share one header.
            return GetHeaderLetter(position);
        }

        private char GetHeaderLetter(int position)
        {
            string title = mSortedList[position].Title;
            // A null or empty title has no first character, so it goes under '#'. For example,
            // "biology" gives 'B'.
            return string.IsNullOrEmpty(title) ? '#' : char.ToUpperInvariant(title[0]);
        }

        private void BuildDisplayList()
        {
            mSortedList.Clear();
            // A null source leaves the list empty, so Count is 0 and no rows are drawn.
            if (mQualifications != null)
                mSortedList.AddRange(mQualifications);
            // Sorting the copy leaves the caller's list in its own order. The header ids rely on
            // rows with the same first letter being next to each other after this sort.
            mSortedList.Sort((l, r) => Util.CompareIgnoreCases(l.Title, r.Title));
        }
    }

    /// <summary>
    /// Wraps a qualification for the adapter, whose items must be Java objects.
    /// </summary>
    public class QualificationObject : Java.Lang.Object
    {
        public Qualification Qualification { get; set; }
    }
}

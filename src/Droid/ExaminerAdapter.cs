/*
 * Copies the given examiners into a private list, sorts it by name without regard to case, and
 * serves it to an Android list. Each row is a freshly inflated title view, and each item is a Java
 * wrapper around the examiner. A null or empty list gives an empty adapter, and the caller's list
 * is never reordered.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Examiners sorted by name without regard to case.
    /// </summary>
    public class ExaminerAdapter : BaseAdapter
    {
        private LayoutInflater mInflater;
        private List<Examiner> mExaminers = new List<Examiner>();

        public ExaminerAdapter(Context context, List<Examiner> examiners)
        {
            mInflater = LayoutInflater.From(context);

            if (examiners != null && examiners.Count > 0)
            {
                mExaminers.AddRange(examiners);
                mExaminers.Sort((l, r) => Util.CompareIgnoreCases(l.Name, r.Name));
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Creates a new wrapper on each call; the item id is simply the position.
            return new ExaminerObject { Examiner = mExaminers[position] };
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return mExaminers.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is not reused, so every call inflates a new row.
            View view = mInflater.Inflate(Resource.Layout.list_item_title, parent, false);
            view.FindViewById<TextView>(Resource.Id.titleView).Text = mExaminers[position].Name;
            return view;
        }
    }

    /// <summary>
    /// Wraps an examiner for the adapter, whose items must be Java objects.
    /// </summary>
    public class ExaminerObject : Java.Lang.Object
    {
        public Examiner Examiner { get; set; }
    }
}

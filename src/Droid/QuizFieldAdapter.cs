/*
 * Supplies the rows of a quiz list from a list of QuizField objects. GetView inflates each row
 * from the field's own Layout and fills its text through SetHtml. It then styles the row by the
 * field's type: colours for an answer, a thumbnail and passage button for a question, and a
 * thumbnail for an explanation. Taps on thumbnails, the passage button and links in the text all
 * go through OnClick, which calls the matching delegate only if it is set. The delegates are read
 * at tap time, so they can be assigned after construction.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Square.Picasso;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Rows of one quiz screen: the question, its answers and the explanation, each inflated from
    /// its field's Layout. Thumbnails, passages and links in the text open through the delegates.
    /// </summary>
    public class QuizFieldAdapter : BaseAdapter
    {
        /// <summary>
        /// Receives a thumbnail or passage file path, or a link URL when used as LinkClick.
        /// </summary>
        public delegate void FileClickDelegate(string file);

        public FileClickDelegate PassageClick { get; set; }
        public FileClickDelegate ThumbClick { get; set; }
        public FileClickDelegate LinkClick { get; set; }

        private Context mContext;
        private LayoutInflater mInflater;
        /// <summary>
        /// Held as given, not copied, and positions index it directly.
        /// </summary>
        private List<QuizField> mFields;

        public QuizFieldAdapter(Context context, List<QuizField> fields)
        {
            mContext = context;
            mInflater = LayoutInflater.From(context);
            mFields = fields;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return mFields[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return mFields.Count; }
        }

        public override bool IsEnabled(int position)
        {
            // A false Enabled stops the list from treating the row as clickable; the review screen
            // builds every field with Enabled false.
            return mFields[position].Enabled;
        }

        /// <summary>
        /// Rows use different layouts, so a fresh view is inflated every time.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            QuizField field = mFields[position];
            View rootView = mInflater.Inflate(field.Layout, parent, false);

            TextView tvText = rootView.FindViewById<TextView>(Resource.Id.textView);
            // Every row layout must contain textView, because SetHtml uses it without a null
            // check.
            SetHtml(tvText, field.Text);

            TextView tvIndexer = rootView.FindViewById<TextView>(Resource.Id.indexerView);
            // Only layouts that contain an indexer view get the number or letter and its
            // background.
            if (tvIndexer != null)
            {
                tvIndexer.Text = field.Indexer;
                tvIndexer.Background = Util.GetDrawable(mContext, field.IndexerBackground);
            }

            if (field is AnswerField)
            {
                AnswerField answer = (AnswerField)field;
                // This uses tvIndexer without the null check above, so an answer layout must
                // contain indexerView.
                tvIndexer.SetTextColor(Util.GetColor(mContext, answer.IndexerColor));
                tvText.SetTextColor(Util.GetColor(mContext, answer.TextColor));
            }
            else if (field is QuestionField)
            {
                QuestionField question = (QuestionField)field;
                SetThumbnail(rootView, question.ThumbnailFile);
                // The passage view keeps the visibility its layout gives it unless a passage file
                // exists. The file path is captured for the tap.
                if (question.PassageFile != null)
                {
                    View passageView = rootView.FindViewById(Resource.Id.passageView);
                    passageView.Visibility = ViewStates.Visible;
                    passageView.SetClick((s, e) => OnClick(PassageClick, question.PassageFile));
                }
            }
            else if (field is ExplanationField)
            {
                SetThumbnail(rootView, ((ExplanationField)field).ThumbnailFile);
            }

            return rootView;
        }

        private void SetThumbnail(View rootView, string thumbFile)
        {
            // With no file, the thumbnail view is left as inflated, so the layout's own visibility
            // applies.
            if (thumbFile == null) return;

            ImageView ivThumb = rootView.FindViewById<ImageView>(Resource.Id.thumbView);
            ivThumb.Visibility = ViewStates.Visible;
            // Picasso loads the local file into the view asynchronously.
            Picasso.With(mContext).Load(new Java.IO.File(thumbFile)).Into(ivThumb);
            ivThumb.SetClick((s, e) => OnClick(ThumbClick, thumbFile));
        }

        /// <summary>
        /// Each link in the text is swapped for a span that hands its URL to LinkClick instead of
        /// leaving the app.
        /// </summary>
        private void SetHtml(TextView textView, string html)
        {
            // Null text becomes an empty string so FromHtml always gets input. The builder lets
            // link spans be replaced in place.
            SpannableStringBuilder text = new SpannableStringBuilder(Html.FromHtml(html ?? ""));
            Java.Lang.Object[] links = text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(URLSpan)));
            foreach (URLSpan span in links)
            {
                // The new span takes the old span's exact start, end and flags before the old one
                // is removed, so the same characters stay tappable.
                text.SetSpan(new LinkSpan(this, span.URL), text.GetSpanStart(span), text.GetSpanEnd(span), text.GetSpanFlags(span));
                text.RemoveSpan(span);
            }
            textView.TextFormatted = text;
            // A movement method makes the text view take the taps, so an answer row without links
            // keeps its item click.
            if (links.Length > 0) textView.MovementMethod = LinkMovementMethod.Instance;
        }

        /// <summary>
        /// Every tap path comes through here, so an unset delegate just ignores the tap.
        /// </summary>
        private void OnClick(FileClickDelegate click, string file)
        {
            if (click != null)
            {
                click(file);
            }
        }

        /// <summary>
        /// Keeps the adapter rather than the delegate, so LinkClick is read when the link is
        /// tapped, not when the row was built.
        /// </summary>
        private class LinkSpan : ClickableSpan
        {
            private QuizFieldAdapter mAdapter;
            private string mUrl;

            public LinkSpan(QuizFieldAdapter adapter, string url)
            {
                mAdapter = adapter;
                mUrl = url;
            }

            public override void OnClick(View widget)
            {
                mAdapter.OnClick(mAdapter.LinkClick, mUrl);
            }
        }
    }
}

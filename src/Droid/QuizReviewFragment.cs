/*
 * Builds a read-only review list from a finished quiz. ReviewErrors stores the navigation data,
 * the quiz and the per-question answer order. OnViewCreated then turns mQuiz.IncorrectAnswers into
 * QuizField rows for a QuizFieldAdapter. For each listed question it adds the numbered question,
 * its correct answers, the answers given and, unless the setting is Never, the explanation. Answer
 * letters come from positions in the order the user saw. Thumbnail taps open ZoomImageActivity,
 * while passage and link taps open a web view fragment.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Lists each question not answered correctly with its right answers, the answer given and, as
    /// the quiz settings say, the explanation. ReviewErrors must be called before the view is
    /// created.
    /// </summary>
    public class QuizReviewFragment : FragmentBase
    {
        private NavigationData mData;
        private Quiz mQuiz;
        /// <summary>
        /// The answer order shown during the quiz, keyed by question. A question missing here falls
        /// back to its stored order.
        /// </summary>
        private Dictionary<Question, List<Answer>> mRandomisedAnswers;

        private string mTitle;
        /// <summary>
        /// A #RRGGBB string passed to ToHtml as the text colour.
        /// </summary>
        private string mDefaultTextColor;

        public void ReviewErrors(NavigationData data, Quiz quiz, Dictionary<Question, List<Answer>> randomisedAnswers)
        {
            mData = data;
            mQuiz = quiz;
            mRandomisedAnswers = randomisedAnswers;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.quiz_review, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            mTitle = GetString(Resource.String.lbl_review_errors);

            // The same grey as the quiz screen, without the alpha byte, for the HTML text.
            mDefaultTextColor = "#" + Java.Lang.Integer.ToHexString(Util.GetColor(Activity, Resource.Color.Grey400).ToArgb()).Substring(2);

            // The list is built once here. Every row is disabled, so the review reacts only to
            // thumbnail, passage and link taps.
            QuizFieldAdapter adapter = new QuizFieldAdapter(Activity, BuildDisplayList());
            adapter.PassageClick = OnPassageClick;
            adapter.ThumbClick = OnThumbClick;
            adapter.LinkClick = OnLinkClick;
            view.FindViewById<ListView>(Resource.Id.list_view).Adapter = adapter;
        }

        public override string GetToolbarTitle()
        {
            return mTitle;
        }

        private List<QuizField> BuildDisplayList()
        {
            List<QuizField> list = new List<QuizField>();
            // Read once per build, so a settings change applies the next time the view is created.
            int showExplanation = QuizSettings.Instance(Activity).ShowExplanation;
            // Numbers run 1, 2, 3 over the listed questions only, not over the quiz's own
            // numbering.
            int number = 1;

            foreach (KeyValuePair<Question, List<Answer>> error in mQuiz.IncorrectAnswers)
            {
                Question question = error.Key;
                // A question shown before the app restarted has no saved order; its letters follow
                // the stored order.
                List<Answer> answers;
                if (!mRandomisedAnswers.TryGetValue(question, out answers))
                    answers = new List<Answer>(question.Answers);

                list.Add(new QuestionField
                {
                    Layout = Resource.Layout.quiz_question_item,
                    Indexer = string.Format("{0}", number++),
                    IndexerBackground = Resource.Drawable.bullet_question,
                    Text = question.Text.ToHtml(mDefaultTextColor, mData.Product),
                    ThumbnailFile = question.GetThumbnailPath(mData.Product),
                    PassageFile = question.GetPassagePath(mData.Product),
                    Enabled = false
                });

                // A correct answer's letter comes from its index in answers. For example, a
                // correct answer at index 2 shows as C.
                for (int i = 0; i < answers.Count; i++)
                {
                    if (answers[i].Correct)
                        list.Add(CreateAnswerField(answers[i], i, Resource.Drawable.bubble_above75));
                }

                // A skipped question has no answer given.
                foreach (Answer answer in error.Value)
                {
                    // The given answer's letter comes from its place in the same shown order, so
                    // it matches the letter used for that answer elsewhere.
                    list.Add(CreateAnswerField(answer, answers.IndexOf(answer), Resource.Drawable.bubble_below50));
                }

                // Both Always and the wrong-answer option show the explanation here, since every
                // question in this list comes from IncorrectAnswers.
                if (showExplanation != (int)ExplanationOptions.Never)
                {
                    list.Add(new ExplanationField
                    {
                        Layout = Resource.Layout.quiz_explanation_item,
                        Text = question.Explanation.ToHtml(mDefaultTextColor, mData.Product),
                        ThumbnailFile = question.GetExplanationThumbnailPath(mData.Product),
                        Enabled = false
                    });
                }
            }

            return list;
        }

        private AnswerField CreateAnswerField(Answer answer, int answerIndex, int indexerBgDrawable)
        {
            // 'A' plus the index gives the letter: index 0 is A and 3 is D. Correct answers and
            // given answers differ only in the bubble drawable passed in.
            return new AnswerField
            {
                Layout = Resource.Layout.quiz_answer_item,
                Indexer = ((char)('A' + answerIndex)).ToString(),
                Text = answer.Text.ToHtml(mDefaultTextColor, mData.Product),
                IndexerBackground = indexerBgDrawable,
                IndexerColor = Resource.Color.Green200,
                TextColor = Resource.Color.Grey400,
                Enabled = false
            };
        }

        private void OnThumbClick(string thumbFile)
        {
            Intent intent = new Intent(Activity, typeof(ZoomImageActivity));
            intent.PutExtra(ZoomImageActivity.IMAGE_PATH, thumbFile);
            Activity.StartActivity(intent);
        }

        private void OnPassageClick(string passageFile)
        {
            // The passage path is turned into a file URI string for the web view.
            Util.ShowWebViewFragment(Activity as MainActivity, Resource.String.QuizResults_Link_Passage, Android.Net.Uri.FromFile(new Java.IO.File(passageFile)).ToString());
        }

        private void OnLinkClick(string url)
        {
            Util.ShowWebViewFragment(Activity as MainActivity, 0, url);
        }
    }
}

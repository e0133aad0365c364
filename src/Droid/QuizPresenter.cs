/*
 * Runs one quiz for a fragment. It starts or resumes a Quiz, shows the current question with its
 * answers in a shuffled order, records taps, skips and timeouts, shows a review after each answer,
 * and at the end opens the results fragment. The presenter moves between two states, QUIZZING and
 * QUIZ_RESULT. The Next button and a left swipe both advance it: in the first state they skip, in
 * the second they go to the next question. Call order matters: ShowQuiz stores the request,
 * OnAttach builds the first question's adapter, and OnViewCreated finds the views and binds that
 * adapter, because PopulateView does nothing without a root view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android.Animation;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Java.IO;
using Java.Lang;

namespace Dalvinia.Droid
{
    public class QuizPresenter : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// When the countdown reaches this many seconds or fewer, the timer background animates
        /// once from blue to red.
        /// </summary>
        private static readonly int TIMER_THRESHOLD_SEC = 4;
        private static readonly string APP_LINK = "https://play.google.com/store/apps/details?id=com.belvera.dalvinia";

        /// <summary>
        /// Colour for HTML question and answer text, in "#RRGGBB" form.
        /// </summary>
        private string mDefaultTextColor;
        private Color mBlueColor;
        private Color mRedColor;
        /// <summary>
        /// Boxed start and end colours for the object animator in OnProgress.
        /// </summary>
        private Java.Lang.Integer[] mAnimColors;

        private FragmentBase mFragment;

        private NavigationData mData;
        private Data.Category mCategory;
        private Quiz mQuiz;

        private View mRootView;
        private GestureDetector mGestureDetector;

        private View mNextButton;
        private TextView mNextButtonLabel;
        private ListView mListView;
        private TimerProgressBar mTimerProgressBar;
        private View mTimerContainer;

        private QuizFieldAdapter mAdapter;

        private Action mAction;

        private State mViewState;

        /// <summary>
        /// Bar progress saved by PauseTimer and consumed by ResumeTimer. mTimerPaused marks that a
        /// saved value is waiting.
        /// </summary>
        private int mPauseTimerProgress = 0;
        private bool mTimerPaused = false;

        /// <summary>
        /// Read from settings on every access, so a changed setting applies at the next check.
        /// </summary>
        private bool TimerOn { get { return GetQuizSettings().TimerOn; } }

        private bool mCurrentResultCorrect;

        /// <summary>
        /// The answer order shown for each question. It is kept so that taps, the review list and
        /// the results screen all use the same order.
        /// </summary>
        private Dictionary<Data.Question, List<Data.Answer>> mRandomisedAnswers;

        private enum Action
        {
            START_QUIZ, RESUME_QUIZ
		}

        private enum State
        {
            QUIZZING, QUIZ_RESULT
		}

        /// <summary>
        /// Cleared in OnDetach. OnAnswerResult and PopulateView return early while it is false.
        /// </summary>
        private volatile bool mAttached = true;

        public QuizPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        /// <summary>
        /// Detects a leftward fling: the finger must travel more than SWIPE_THRESHOLD pixels to the
        /// left, with horizontal speed above FLING_THRESHOLD. For example, a start at x 500 and an
        /// end at x 350 gives a diffX of -150, which passes the distance check.
        /// </summary>
        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            private const int SWIPE_THRESHOLD = 100;
            private const int FLING_THRESHOLD = 300;

            public delegate void FlingDelegate();
            public FlingDelegate Fling
            {
                get;
                set;
            }

            public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                if (e1 == null || e2 == null)
                {
                    return false;
                }

                float diffX = e2.GetX() - e1.GetX();
                if (-diffX > SWIPE_THRESHOLD && System.Math.Abs(velocityX) > FLING_THRESHOLD)
                {
                    // The event is consumed only when a handler is set. Otherwise the base class
                    // decides.
                    if (Fling != null)
                    {
                        Fling();
                        return true;
                    }
                }
                return base.OnFling(e1, e2, velocityX, velocityY);
            }

        }

        #region Lifecycle methods

        /// <summary>
        /// Only stores the request; nothing runs until OnAttach.
        /// </summary>
        public void ShowQuiz(NavigationData data, Data.Category category, bool resume)
        {
            mData = data;
            mCategory = category;
            mAction = resume ? Action.RESUME_QUIZ : Action.START_QUIZ;
        }

        public void OnAttach(Context context)
        {
            mAttached = true;

            Color mDefaultTextColor1 = Util.GetColor(context, Resource.Color.Grey400);
            // Drops the alpha digits from the hex form of the colour. An opaque 0xFF112233 becomes
            // "ff112233" and then "#112233".
            mDefaultTextColor = "#" + Java.Lang.Integer.ToHexString(mDefaultTextColor1.ToArgb()).Substring(2);

            mBlueColor = Util.GetColor(context, Resource.Color.Blue200);
            mRedColor = Util.GetColor(context, Resource.Color.Red100);
            mAnimColors = new Java.Lang.Integer[] { Java.Lang.Integer.ValueOf(mBlueColor.ToArgb()), Java.Lang.Integer.ValueOf(mRedColor.ToArgb()) };

            // Swipes are routed to OnSwipeToNext, the same path the Next button takes.
            mGestureDetector = new GestureDetector(context, new GestureListener()
            {
                Fling = OnSwipeToNext
            });

            // This runs on every attach. A re-attach with START_QUIZ discards the quiz and starts
            // a new one, while RESUME_QUIZ reloads the unfinished one. The first question's
            // adapter is built here, but PopulateView returns because the view does not yet exist.
            switch (mAction)
            {
                case Action.RESUME_QUIZ:
                    {
                        ResumeQuiz();
                        break;
                    }
                case Action.START_QUIZ:
                    {
                        StartQuiz();
                        break;
                    }
            }
        }

        public void OnViewCreated(View rootView)
        {
            mRootView = rootView;
            mListView = mRootView.FindViewById<ListView>(Resource.Id.quizFieldList);
            // Row 0 of the list is the question, so the list position is shifted by one to index
            // the shown answer order. Tapping the second row (position 2) selects answer index 1.
            // Tapping the question row gives -1, which OnAnswerClicked rejects.
            mListView.ItemClick += (s, e) => OnAnswerClicked(e.Position - 1);
            // The presenter also receives raw list touches, so swipes over the answers are
            // detected.
            mListView.SetOnTouchListener(this);

            mNextButton = mRootView.FindViewById(Resource.Id.nextButton);
            mNextButton.SetClick((s, e) => OnNextButtonClicked());
            mNextButtonLabel = mRootView.FindViewById<TextView>(Resource.Id.nextButtonLabel);

            mTimerContainer = mRootView.FindViewById(Resource.Id.timerContainer);
            mTimerProgressBar = mRootView.FindViewById<TimerProgressBar>(Resource.Id.progressBar);
            QuizSettings settings = GetQuizSettings();
            // With the timer on, the bar is sized from the configured timeout. With it off, the
            // timer area is hidden for the whole quiz.
            if (TimerOn) mTimerProgressBar.TotalTimeInSec = settings.TimeoutInSeconds;
            else mTimerContainer.Visibility = Android.Views.ViewStates.Gone;

            // Binds the adapter built during OnAttach and starts the timer for the current state.
            PopulateView();
        }

        public void OnResume()
        {
            ResumeTimer();
        }

        public void OnPause()
        {
            PauseTimer();
        }

        public void OnViewDestroyed()
        {
            mRootView = null;
        }

        public void OnDetach()
        {
            if (mQuiz != null)
            {
                mQuiz.Pause();
            }

            mAttached = false;
        }

        #endregion

        #region Interface Implementation

        public bool OnTouch(View v, MotionEvent e)
        {
            // Returns false so the list still handles the touch for item clicks and scrolling.
            mGestureDetector.OnTouchEvent(e);
            return false;
        }

        #endregion

        #region Quiz processing

        private void StartQuiz()
        {
            mRandomisedAnswers = new Dictionary<Data.Question, List<Data.Answer>>();

            // Any saved quiz for this product is discarded before a new one is created with the
            // configured number of questions.
            Quiz.DiscardQuizForProduct(mData.Product);

            mQuiz = new Quiz(mData.Qualification, mData.Subject, mData.Product, mCategory, GetQuizSettings().NumberOfQuestions);
            mQuiz.Start();

            TrackStartQuizEvent(false);

            ShowCurrentQuestion();
        }

        private void ResumeQuiz()
        {
            // An existing map is kept, so answer orders from earlier in this presenter's life stay
            // available to the results screen.
            if (mRandomisedAnswers == null)
            {
                mRandomisedAnswers = new Dictionary<Data.Question, List<Data.Answer>>();
            }

            mQuiz = Quiz.UnfinishedQuizForProduct(mData.Product);
            mQuiz.Resume();

            TrackStartQuizEvent(true);

            // If the saved quiz already has an answer for its current question, that review is not
            // shown again. The quiz moves straight to the next question or finishes.
            if (mQuiz.HasAnsweredCurrentQuestion)
            {
                NextQuestion();
            }
            else
            {
                ShowCurrentQuestion();
            }
        }

        private void TrackStartQuizEvent(bool resume)
        {
            QuizSettings settings = GetQuizSettings();
            Analytics.QuizSettingsProperties quizProps = new Analytics.QuizSettingsProperties(settings.NumberOfQuestions,
                                                                                              settings.FeedBackSoundOn,
                                                                                              settings.FeedBackVibrationOn,
                                                                                              settings.TimerOn, settings.TimeoutInSeconds,
                                                                                              settings.ExplanationOption);

            if (resume)
            {
                Analytics.DalviniaAnalytics.Track(new Analytics.QuizResumedEvent(mData.Qualification,
                                                mData.Product, mCategory, quizProps));
            }
            else
            {
                Analytics.DalviniaAnalytics.Track(new Analytics.QuizStartedEvent(mData.Qualification,
                                                mData.Product, mCategory, quizProps));
            }
        }

        private void ShowCurrentQuestion()
        {
            // With no current question nothing changes, and the previous adapter and state stay in
            // place.
            if (mQuiz.CurrentQuestion == null) return;

            List<QuizField> list = BuildDisplayList();
            mAdapter = CreateAdapter(list);

            mViewState = State.QUIZZING;
            PopulateView();
        }

        private void PauseTimer()
        {
            // Only a running question countdown is paused. During review the timer is already
            // stopped and hidden.
            if (mViewState == State.QUIZZING && TimerOn)
            {
                mPauseTimerProgress = mTimerProgressBar.Progress;
                mTimerPaused = true;
                mTimerProgressBar.Stop();
            }
        }

        private void ResumeTimer()
        {
            // Restarts from the saved progress only when a pause was recorded. The saved state is
            // cleared in every case, so a second call does nothing.
            if (TimerOn && mTimerPaused)
            {
                mTimerProgressBar.StartFrom(mPauseTimerProgress, OnTimeOut, OnProgress);
            }
            mPauseTimerProgress = 0;
            mTimerPaused = false;
        }

        private List<QuizField> BuildDisplayList()
        {
            List<QuizField> list = new List<QuizField>();

            //question
            list.Add(CreateQuestionField(mQuiz.CurrentQuestion, mQuiz.CurrentQuestionIndex + 1));

            //answers
            List<Data.Answer> randomisedAnswers = new List<Data.Answer>(mQuiz.CurrentQuestion.Answers);
            // Works on a copy, so the question's own Answers list is not reordered.
            randomisedAnswers.Random();
            // A question shown again (a resume after re-attach) takes the new order it is shown in.
            mRandomisedAnswers[mQuiz.CurrentQuestion] = randomisedAnswers;//save random answers
            int index = 0;
            foreach (Data.Answer answer in randomisedAnswers)
            {
                // Each answer row gets its letter from its position in the shown order and is
                // clickable while quizzing.
                list.Add(CreateAnswerField(answer, index++, Resource.Drawable.bullet, Resource.Color.Grey400, Resource.Color.Grey400, true));
            }

            return list;
        }

        private QuestionField CreateQuestionField(Data.Question question, int questionIndex)
        {
            QuestionField fieldObject = new QuestionField()
            {
                Layout = Resource.Layout.quiz_question_item,
                Indexer = string.Format("{0}", questionIndex),
                IndexerBackground = Resource.Drawable.bullet_question,
                Text = question.Text.ToHtml(mDefaultTextColor, mData.Product),
                ThumbnailFile = question.GetThumbnailPath(mData.Product),
                PassageFile = question.GetPassagePath(mData.Product),
                Enabled = false
            };
            return fieldObject;
        }

        private AnswerField CreateAnswerField(Data.Answer answer, int answerIndex, int indexerBgDrawable, int indexerColor, int textColor, bool clickable)
        {
            AnswerField fieldObject = new AnswerField() { Layout = Resource.Layout.quiz_answer_item };
            // Letters follow the position: index 0 gives "A" and index 2 gives "C".
            char index = (char)('A' + answerIndex);
            fieldObject.Indexer = index.ToString() ?? "";
            fieldObject.Text = answer.Text.ToHtml(mDefaultTextColor, mData.Product);
            fieldObject.IndexerBackground = indexerBgDrawable;
            fieldObject.IndexerColor = indexerColor;
            fieldObject.TextColor = textColor;
            fieldObject.Enabled = clickable;
            return fieldObject;
        }

        private ExplanationField CreateExplanationField(Data.Question question)
        {
            ExplanationField fieldObject = new ExplanationField()
            {
                Layout = Resource.Layout.quiz_explanation_item,
                Text = question.Explanation.ToHtml(mDefaultTextColor, mData.Product),
                ThumbnailFile = question.GetExplanationThumbnailPath(mData.Product),
                Enabled = false
            };
            return fieldObject;
        }

        private void OnAnswerClicked(int position)
        {
            // The countdown stops on any tap, before the checks run. The tap is then ignored
            // unless it maps to an answer of the current question in its shown order.
            mTimerProgressBar.Stop();

            if (mQuiz == null || mQuiz.CurrentQuestion == null ||
                !mRandomisedAnswers.ContainsKey(mQuiz.CurrentQuestion)) return;

            var options = mRandomisedAnswers[mQuiz.CurrentQuestion];
            if (options == null || position < 0 || position >= options.Count()) return;

            Data.Answer answer = options[position];

            mQuiz.AnswerCurrentQuestion(answer);
            OnAnswerResult(answer);
        }

        private void OnAnswerResult(Data.Answer selectedAnswer)
        {
            if (!mAttached) return;
            // A null answer means a skip or a timeout. It counts as wrong for feedback and for the
            // explanation setting.
            mCurrentResultCorrect = selectedAnswer != null ? selectedAnswer.Correct : false;

            PlayFeedback(mCurrentResultCorrect);

            // A correct answer passes no wrong pick, so only the correct rows are highlighted.
            List<QuizField> list = BuildReviewDisplayList(mQuiz.CurrentQuestion,
                                                          mQuiz.CurrentQuestionIndex + 1,
                                                          mRandomisedAnswers[mQuiz.CurrentQuestion],
                                                          mCurrentResultCorrect ? null : selectedAnswer,
                                                          ShouldShowExplanation(mCurrentResultCorrect));

            mAdapter = CreateAdapter(list);

            mViewState = State.QUIZ_RESULT;
            PopulateView();
        }

        private void PlayFeedback(bool correct)
        {
            // A correct answer may only play a sound. A wrong answer or a skip may also vibrate,
            // and each effect follows its own setting.
            QuizSettings settings = QuizSettings.Instance(mFragment.Activity);
            if (correct)
            {
                if (settings.FeedBackSoundOn)
                {
                    DeviceHelper.PlaySound(mFragment.Activity, Resource.Raw.correct);
                }
            }
            else
            {
                if (settings.FeedBackVibrationOn)
                {
                    DeviceHelper.Vibrate(mFragment.Activity);
                }
                if (settings.FeedBackSoundOn)
                {
                    DeviceHelper.PlaySound(mFragment.Activity, Resource.Raw.incorrect);
                }
            }
        }

        private void OnNextButtonClicked()
        {
            Next();
        }

        private void OnSwipeToNext()
        {
            Next();
        }

        /// <summary>
        /// Shared by the Next button and left swipes: during a question it skips, and during review
        /// it moves on.
        /// </summary>
        private void Next()
        {
            switch (mViewState)
            {
                case State.QUIZZING:
                    {
                        SkipQuestion();
                        return;
                    }
                case State.QUIZ_RESULT:
                    {
                        NextQuestion();
                        return;
                    }
                default: return;
            }
        }

        private void SkipQuestion()
        {
            // Stopped first so the countdown does not keep running into the review.
            if (TimerOn)
            {
                mTimerProgressBar.Stop();
            }
            mQuiz.SkipCurrentQuestion();
            OnAnswerResult(null);
        }

        private void NextQuestion()
        {
            // The quiz's NextQuestion returns false after the last question, which ends the quiz.
            if (mQuiz.NextQuestion())
            {
                ShowCurrentQuestion();
            }
            else
            {
                FinishQuiz();
            }
        }

        private void OnTimeOut()
        {
            // The delegate is cleared before skipping. The next Start or StartFrom call, in
            // PopulateView or ResumeTimer, passes OnTimeOut again.
            mTimerProgressBar.TimeOutDelegate = null;
            SkipQuestion();
        }

        private void OnProgress(int secLeft)
        {
            if (secLeft <= TIMER_THRESHOLD_SEC)
            {
                // Clearing the delegate makes the colour animation run once per question, until
                // the next timer start registers OnProgress again.
                mTimerProgressBar.ProgressDelegate = null;

                // Animates the timer container's background colour from blue to red over one
                // second, using ARGB interpolation.
                ObjectAnimator animator = ObjectAnimator.OfObject(mTimerContainer, "backgroundColor", new ArgbEvaluator(), mAnimColors);
                animator.SetDuration(1000).Start();
            }
        }

        private void FinishQuiz()
        {
            mQuiz.Finish();
            ShowQuizResults();
        }

        #endregion

        #region Results

        private void ShowQuizResults()
        {
            // The results fragment replaces this screen before the finished event is tracked with
            // the current settings.
            ShowResultsFragment(mQuiz);


            QuizSettings settings = GetQuizSettings();

            Analytics.DalviniaAnalytics.Track(new Analytics.QuizFinishedEvent(mData.Qualification,
                mQuiz.QuestionPack, mCategory,
                new Analytics.QuizSettingsProperties(settings.NumberOfQuestions,
                                                     settings.FeedBackSoundOn,
                                                     settings.FeedBackVibrationOn,
                                                     settings.TimerOn,
                                                     settings.TimeoutInSeconds, settings.ExplanationOption)));
        }

        private void ShowResultsFragment(Quiz quiz)
        {
            QuizResultsFragment resultsFragment = new QuizResultsFragment();
            // The answer-order map is passed along so the results can show each question's answers
            // in the order they were shown.
            resultsFragment.ShowQuizResults(mData, quiz, mRandomisedAnswers);

            (mFragment.Activity as MainActivity).ShowFragment(resultsFragment, false);
        }

        #endregion

        #region List processing

        private void OnThumbClick(string thumbFile)
        {
            LaunchZoomImageActivity(thumbFile);
        }

        private void OnPassageClick(string passageFile)
        {
            // The passage file path is turned into a file URI for the web view.
            Util.ShowWebViewFragment(mFragment.Activity as MainActivity, Resource.String.QuizResults_Link_Passage, Android.Net.Uri.FromFile(new File(passageFile)).ToString());
        }

        private void OnLinkClick(string url)
        {
            Util.ShowWebViewFragment(mFragment.Activity as MainActivity, 0, url);
        }

        private void PopulateView()
        {
            // Does nothing until the presenter is attached and the view exists. OnViewCreated
            // calls it again once the views are found.
            if (!mAttached || mRootView == null) return;

            switch (mViewState)
            {
                case State.QUIZZING:
                    {
                        mListView.Adapter = mAdapter;

                        mNextButtonLabel.Text = mFragment.GetString(Resource.String.QuizResults_Button_Skip);

                        if (TimerOn)
                        {
                            mTimerContainer.Visibility = Android.Views.ViewStates.Visible;
                            mTimerContainer.SetBackgroundColor(mBlueColor);

                            // A saved pause resumes from where it stopped. Otherwise the bar is
                            // stopped and restarted from the beginning for the new question.
                            if (mTimerPaused)
                            {
                                ResumeTimer();
                            }
                            else
                            {
                                mTimerProgressBar.Stop();
                                mTimerProgressBar.Start(OnTimeOut, OnProgress);
                            }
                        }
                        break;
                    }
                case State.QUIZ_RESULT:
                    {
                        // During review the countdown is stopped and hidden. The button reads
                        // Finish on the last question and Next otherwise.
                        if (TimerOn)
                        {
                            mTimerProgressBar.Stop();
                            mTimerContainer.Visibility = Android.Views.ViewStates.Gone;
                        }
                        mListView.Adapter = mAdapter;

                        int next = mQuiz.IsLastQuestion ? Resource.String.QuizResults_Button_Finish :
                            Resource.String.QuizResults_Button_Next;
                        mNextButtonLabel.Text = mFragment.GetString(next);

                        break;
                    }
                default: return;
            }
        }

        /// <summary>
        /// Each new adapter gets the passage, thumbnail and link handlers, so every question and
        /// review list opens them the same way.
        /// </summary>
        private QuizFieldAdapter CreateAdapter(List<QuizField> list)
        {
            QuizFieldAdapter adapter = new QuizFieldAdapter(mFragment.Activity, list);
            adapter.PassageClick = OnPassageClick;
            adapter.ThumbClick = OnThumbClick;
            adapter.LinkClick = OnLinkClick;
            return adapter;
        }



        #endregion

        #region Review dump

        /// <summary>
        /// Builds the review in this order: the question, the correct answers, the wrong pick if
        /// any, the explanation if wanted, then the remaining answers greyed out. Letters keep the
        /// shown order. For example, with shown order X, Y, Z, where Y is correct and Z was picked,
        /// the rows are the question, B Y, C Z, the explanation, and A X.
        /// </summary>
        private List<QuizField> BuildReviewDisplayList(Data.Question question, int questionIndex,
                                                      List<Data.Answer> randomisedAnswers, Data.Answer incorrectAnswer, bool showExplanation)
        {
            int index;
            List<QuizField> list = new List<QuizField>();

            //question
            list.Add(CreateQuestionField(question, questionIndex));

            //correct answers
            index = 0;
            foreach (Data.Answer answer in randomisedAnswers)
            {
                if (answer.Correct)
                {
                    list.Add(CreateAnswerField(answer, index, Resource.Drawable.bubble_above75, Resource.Color.Green200, Resource.Color.Grey400, false));
                }
                index++;
            }

            //incorrect answer
            if (incorrectAnswer != null)
            {
                // The wrong pick's letter is its position in the shown order.
                index = randomisedAnswers.IndexOf(incorrectAnswer);
                list.Add(CreateAnswerField(incorrectAnswer, index, Resource.Drawable.bubble_below50, Resource.Color.Green200, Resource.Color.Grey400, false));
            }

            //explanation
            if (showExplanation)
            {
                list.Add(CreateExplanationField(question));
            }

            //rest of answers
            index = 0;
            foreach (Data.Answer answer in randomisedAnswers)
            {
                if (!answer.Correct && answer != incorrectAnswer)
                {
                    list.Add(CreateAnswerField(answer, index, Resource.Drawable.bullet, Resource.Color.Grey300, Resource.Color.Grey300, false));
                }
                index++;
            }

            return list;
        }

        /// <summary>
        /// A setting value of 0 always shows the explanation, 1 never shows it, and 2 shows it only
        /// after a wrong answer or a skip. Any other value hides it.
        /// </summary>
        private bool ShouldShowExplanation(bool answeredCorrectly)
        {
            QuizSettings settings = QuizSettings.Instance(mFragment.Activity);
            switch (settings.ShowExplanation)
            {
                case 0:
                    return true;
                case 1:
                    return false;
                case 2:
                    return !answeredCorrectly;
            }
            return false;
        }

        private void LaunchZoomImageActivity(string imagePath)
        {
            // Opens the image viewer activity, passing the file path as an extra.
            Intent intent = new Intent(mFragment.Activity, typeof(ZoomImageActivity));
            intent.PutExtra(ZoomImageActivity.IMAGE_PATH, imagePath);
            mFragment.Activity.StartActivity(intent);
        }

        private QuizSettings GetQuizSettings()
        {
            return QuizSettings.Instance(mFragment.Activity);
        }

        private void Back()
        {
            (mFragment.Activity as MainActivity).PopBackStack();
        }
        #endregion

    }
}

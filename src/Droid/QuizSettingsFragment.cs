using Android.OS;
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
    /// <summary>
    /// The quiz settings screen; each change is written to QuizSettings at once and applies from
    /// the next quiz.
    /// </summary>
    public class QuizSettingsFragment : FragmentBase
    {
        /// <summary>
        /// In ExplanationOptions order, so a button's index is the ShowExplanation value.
        /// </summary>
        private static readonly int[] EXPLANATION_BUTTONS = {
            Resource.Id.radio_explanation_always, Resource.Id.radio_explanation_never, Resource.Id.radio_explanation_wrong
        };

        private string mTitle;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.quiz_settings, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            DalviniaAnalytics.Track(new QuizSettingsScreenEvent());
            mTitle = GetString(Resource.String.quiz_settings);

            QuizSettings settings = QuizSettings.Instance(Activity);

            // Values are shown before the handlers are added, so showing them writes nothing back.
            Switch timer = view.FindViewById<Switch>(Resource.Id.switch_timer);
            timer.Checked = settings.TimerOn;
            timer.CheckedChange += (s, e) => settings.TimerOn = e.IsChecked;

            Switch sound = view.FindViewById<Switch>(Resource.Id.switch_sound);
            sound.Checked = settings.FeedBackSoundOn;
            sound.CheckedChange += (s, e) => settings.FeedBackSoundOn = e.IsChecked;

            Switch vibration = view.FindViewById<Switch>(Resource.Id.switch_vibration);
            vibration.Checked = settings.FeedBackVibrationOn;
            vibration.CheckedChange += (s, e) => settings.FeedBackVibrationOn = e.IsChecked;

            // A value that is not a number above 0, such as an emptied field, is not stored.
            int value;
            EditText timeout = view.FindViewById<EditText>(Resource.Id.edit_timeout);
            timeout.Text = settings.TimeoutInSeconds.ToString();
            timeout.TextChanged += (s, e) => { if (int.TryParse(timeout.Text, out value) && value > 0) settings.TimeoutInSeconds = value; };

            EditText questions = view.FindViewById<EditText>(Resource.Id.edit_num_questions);
            questions.Text = settings.NumberOfQuestions.ToString();
            questions.TextChanged += (s, e) => { if (int.TryParse(questions.Text, out value) && value > 0) settings.NumberOfQuestions = value; };

            RadioGroup explanation = view.FindViewById<RadioGroup>(Resource.Id.radio_explanation);
            explanation.Check(EXPLANATION_BUTTONS[settings.ShowExplanation]);
            explanation.CheckedChange += (s, e) => settings.ShowExplanation = System.Array.IndexOf(EXPLANATION_BUTTONS, e.CheckedId);
        }

        public override string GetToolbarTitle()
        {
            return mTitle;
        }
    }
}

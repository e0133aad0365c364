/*
 * Wraps the default shared preferences in typed properties for the quiz options. Each getter reads
 * its key with a built-in default, and each setter writes through an editor with Apply. One
 * instance is kept in a static field, created from the first context passed to Instance; contexts
 * passed later are ignored. ExplanationOption turns the stored number back into its
 * ExplanationOptions name.
 */
using Android.Content;

namespace Dalvinia.Droid
{
	/// <summary>
	/// The quiz options, kept in the app's default shared preferences; each setter writes its value
	/// straight back.
	/// </summary>
	public class QuizSettings
	{
		private const string TIMER_ON = "quiz_timer_on";
		private const string FEEDBACK_SOUND_ON = "quiz_feedback_sound_on";
		private const string FEEDBACK_VIBRATION_ON = "quiz_feedback_vibration_on";
		private const string TIMEOUT_IN_SECONDS = "quiz_timeout_in_seconds";
		private const string NUMBER_OF_QUESTIONS = "quiz_number_of_questions";
		private const string SHOW_EXPLANATION = "quiz_show_explanation";

		/// <summary>
		/// Once set, this instance is reused for every later Instance call.
		/// </summary>
		private static QuizSettings mInstance;

		private ISharedPreferences mPrefs;

		private QuizSettings(Context context)
		{
			mPrefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
		}

		public static QuizSettings Instance(Context context)
		{
			if (mInstance == null)
			{
				mInstance = new QuizSettings(context);
			}
			return mInstance;
		}

		public bool TimerOn
		{
			// Defaults apply only while a key has never been written: timer, sound and vibration
			// on, 90 seconds, 10 questions, explanations always.
			get { return mPrefs.GetBoolean(TIMER_ON, true); }
			// Apply writes to disk asynchronously, but the in-memory preferences change at once,
			// so a read right after sees the new value.
			set { mPrefs.Edit().PutBoolean(TIMER_ON, value).Apply(); }
		}

		public bool FeedBackSoundOn
		{
			get { return mPrefs.GetBoolean(FEEDBACK_SOUND_ON, true); }
			set { mPrefs.Edit().PutBoolean(FEEDBACK_SOUND_ON, value).Apply(); }
		}

		public bool FeedBackVibrationOn
		{
			get { return mPrefs.GetBoolean(FEEDBACK_VIBRATION_ON, true); }
			set { mPrefs.Edit().PutBoolean(FEEDBACK_VIBRATION_ON, value).Apply(); }
		}

		public int TimeoutInSeconds
		{
			get { return mPrefs.GetInt(TIMEOUT_IN_SECONDS, 90); }
			set { mPrefs.Edit().PutInt(TIMEOUT_IN_SECONDS, value).Apply(); }
		}

		public int NumberOfQuestions
		{
			get { return mPrefs.GetInt(NUMBER_OF_QUESTIONS, 10); }
			set { mPrefs.Edit().PutInt(NUMBER_OF_QUESTIONS, value).Apply(); }
		}

		/// <summary>
		/// An ExplanationOptions value: 0 always, 1 never, 2 only after a wrong answer.
		/// </summary>
		public int ShowExplanation
		{
			get { return mPrefs.GetInt(SHOW_EXPLANATION, (int)ExplanationOptions.Always); }
			set { mPrefs.Edit().PutInt(SHOW_EXPLANATION, value).Apply(); }
		}

		public string ExplanationOption
		{
			// A stored number outside the enum gives just its digits as the name; for example, 5
			// gives "5".
			get { return ((ExplanationOptions)ShowExplanation).ToString(); }
		}
	}
}

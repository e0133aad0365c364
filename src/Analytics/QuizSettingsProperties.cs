/*
 * Property collection, stored under the key "quizSettings", recording the quiz options: question
 * count, sound, vibration and timer switches, timer length in seconds, and an explanations setting
 * passed as text.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class QuizSettingsProperties : PropertyCollection
    {
        public static string Key { get { return "quizSettings"; } }

        /// <summary>
        /// All six values are stored as given with no checks; TimerSeconds is kept even when
        /// TimerOn is false.
        /// </summary>
        public QuizSettingsProperties(int questions, bool soundOn, bool vibrationOn, bool timerOn, double timerSeconds, string explanations) {
            Questions = questions;
            SoundOn = soundOn;
            VibrationOn = vibrationOn;
            TimerOn = timerOn;
            TimerSeconds = timerSeconds;
            Explanations = explanations;
        }

        public int Questions {
            get { return Get<int>("questions"); }
            protected set { Set("questions", value); }
        }

        public bool SoundOn {
            get { return Get<bool>("soundOn"); }
            protected set { Set("soundOn", value); }
        }

        public bool VibrationOn {
            get { return Get<bool>("vibrationOn"); }
            protected set { Set("vibrationOn", value); }
        }

        public bool TimerOn {
            get { return Get<bool>("timerOn"); }
            protected set { Set("timerOn", value); }
        }

        /// <summary>
        /// Flattening turns this double into text with ToString, so 30.0 becomes "30".
        /// </summary>
        public double TimerSeconds {
            get { return Get<double>("timerSeconds"); }
            protected set { Set("timerSeconds", value); }
        }

        public string Explanations {
            get { return Get<string>("explanations"); }
            protected set { Set("explanations", value); }
        }
    }
}

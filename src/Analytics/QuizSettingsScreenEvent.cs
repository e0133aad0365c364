/*
 * Screen-view event recorded under the fixed title "Quiz Settings", with no extra properties.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class QuizSettingsScreenEvent : ScreenEvent
    {
        public QuizSettingsScreenEvent () : base ("Quiz Settings") { }
    }
}

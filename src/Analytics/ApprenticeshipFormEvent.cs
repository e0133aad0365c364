/*
 * Event titled "Apprenticeship Form" that records whether the user accepted the form, kept under
 * the key "accepted".
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ApprenticeshipFormEvent : AnalyticsEvent
    {
        public ApprenticeshipFormEvent (bool accepted) : base("Apprenticeship Form") {
            Accepted = accepted;
        }

        public bool Accepted {
            get { return Get<bool> ("accepted"); }
            protected set { Set ("accepted", value); }
        }

        /// <summary>
        /// The label turns the flag into text: true gives "Accepted" and false gives "Declined".
        /// </summary>
        public override string Label { get { return Accepted ? "Accepted" : "Declined"; } }
    }
}

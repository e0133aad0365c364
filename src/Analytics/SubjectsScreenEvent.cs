/*
 * Screen event titled "Subjects" that carries the chosen qualification as a nested
 * QualificationProperties.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class SubjectsScreenEvent : ScreenEvent, IQualificationEvent
    {
        public SubjectsScreenEvent(Qualification qualification) : base("Subjects")
        {
            Qualification = new QualificationProperties (qualification);
        }

        public QualificationProperties Qualification {
            get { return Get<QualificationProperties> (QualificationProperties.Key); }
            // This setter is public, unlike the other event properties shown, so callers can
            // replace the qualification after construction.
            set { Set (QualificationProperties.Key, value); }
        }
    }
}

/*
 * Product screen event titled "More Products" that also carries the qualification and the subject,
 * each as a nested property collection under its own key.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class MoreProductsScreenEvent : ProductScreenEvent, IQualificationEvent, ISubjectEvent
    {
        public MoreProductsScreenEvent(Qualification qualification, Subject subject, Product product) : base("More Products", product) {
            // A null qualification or subject is allowed: its collection then holds "Unspecified"
            // for both of its values.
            Qualification = new QualificationProperties (qualification);
            Subject = new SubjectProperties (subject);
        }

        public QualificationProperties Qualification {
            get { return Get<QualificationProperties> (QualificationProperties.Key); }
            protected set { Set (QualificationProperties.Key, value); }
        }

        public SubjectProperties Subject {
            get { return Get<SubjectProperties> (SubjectProperties.Key); }
            protected set { Set (SubjectProperties.Key, value); }
        }
    }
}

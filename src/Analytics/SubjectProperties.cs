/*
 * Property collection for a subject, stored under the key "subject". It uses the keys subjectId
 * and subjectName, not the plain id and name used by the other collections.
 */
using System;
using Dalvinia.Data;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class SubjectProperties : PropertyCollection
    {
        public static string Key { get { return "subject"; } }

        public SubjectProperties(Subject subject) {
            SetSubject(subject);
        }

        /// <summary>
        /// With a null subject both values become "Unspecified", so both keys are present after
        /// construction.
        /// </summary>
        public void SetSubject(Subject subject) {
            if (subject != null) {
                SubjectId = subject.Id;
                SubjectName = subject.Name;
            }
            else {
                SubjectId = Unspecified;
                SubjectName = Unspecified;
            }
        }

        public string SubjectId {
            get { return Get<string>("subjectId"); }
            protected set { Set("subjectId", value); }
        }

        public string SubjectName {
            get { return Get<string>("subjectName"); }
            protected set { Set("subjectName", value); }
        }
    }
}

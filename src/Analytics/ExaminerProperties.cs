/*
 * Property collection for an examiner, stored under the key "examiner", holding the examiner's id
 * and name.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ExaminerProperties : PropertyCollection
    {
        public static string Key { get { return "examiner"; } }

        public ExaminerProperties(IExaminer examiner) {
            SetExaminer(examiner);
        }

        /// <summary>
        /// With a null examiner both values become "Unspecified", so the id and name keys are
        /// present in either case.
        /// </summary>
        public void SetExaminer(IExaminer examiner) {
            if (examiner != null) {
                Id = examiner.Id;
                Name = examiner.Name;
            }
            else {
                Id = Unspecified;
                Name = Unspecified;
            }
        }

        public string Id {
            get { return Get<string>("id"); }
            protected set { Set("id", value); }
        }

        public string Name {
            get { return Get<string>("name"); }
            protected set { Set("name", value); }
        }
    }
}

/*
 * Property collection for a qualification, stored under the key "qualification", holding its id
 * and name.
 */
using System;
using Dalvinia.Data;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class QualificationProperties : PropertyCollection
    {
        public static string Key { get { return "qualification"; } }

        public QualificationProperties(Qualification qualification) {
            SetQualification(qualification);
        }

        /// <summary>
        /// With a null qualification both values become "Unspecified", so the keys stay present;
        /// the method can be called again to overwrite them.
        /// </summary>
        public void SetQualification(Qualification qualification) {
            if (qualification != null) {
                Id = qualification.Id;
                Name = qualification.Name;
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

/*
 * Screen-view event recorded under the fixed title "Qualifications", with no extra properties.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class QualificationsScreenEvent : ScreenEvent
    {
        public QualificationsScreenEvent() : base ("Qualifications") { }
    }
}

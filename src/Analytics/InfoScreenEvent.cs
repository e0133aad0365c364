/*
 * Screen-view event recorded under the fixed title "Info", with no extra properties.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class InfoScreenEvent : ScreenEvent
    {
        public InfoScreenEvent () : base("Info") { }
    }
}

/*
 * Screen-view event recorded under the fixed title "Account", with no extra properties.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class AccountScreenEvent : ScreenEvent
    {
        public AccountScreenEvent() : base("Account") { }
    }
}

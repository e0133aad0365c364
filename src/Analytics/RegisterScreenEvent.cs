/*
 * Screen-view event recorded under the fixed title "Register", with no extra properties.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class RegisterScreenEvent : ScreenEvent
    {
        public RegisterScreenEvent() : base("Register") { }
    }
}

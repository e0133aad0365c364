/*
 * Navigation screen event titled "Examiners" that passes the qualification and subject to its base
 * class.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ExaminersScreenEvent : NavigationScreenEvent
    {
        public ExaminersScreenEvent(Qualification qualification, Subject subject) : base("Examiners", qualification, subject) { }
    }
}

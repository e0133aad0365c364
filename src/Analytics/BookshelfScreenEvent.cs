/*
 * Navigation screen event titled "Bookshelf" that passes the qualification and subject to its base
 * class.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class BookshelfScreenEvent : NavigationScreenEvent
    {
        public BookshelfScreenEvent(Qualification qualification, Subject subject) : base("Bookshelf", qualification, subject) { }
    }
}

/*
 * Navigation screen event titled "Product Choice" that passes the qualification and subject to its
 * base class.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ProductChoiceScreenEvent : NavigationScreenEvent
    {
        public ProductChoiceScreenEvent(Qualification qualification, Subject subject) : base("Product Choice", qualification, subject) { }
    }
}

/*
 * Product screen event titled "Quiz Results" with no properties beyond the product.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class QuizResultsScreenEvent : ProductScreenEvent
    {
        public QuizResultsScreenEvent (Product product) : base ("Quiz Results", product) { }
    }
}

/*
 * Product screen event titled "Topics" with no properties beyond the product.
 */
using System;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class TopicsScreenEvent : ProductScreenEvent
    {
        public TopicsScreenEvent(Product product) : base("Topics", product) { }
    }
}

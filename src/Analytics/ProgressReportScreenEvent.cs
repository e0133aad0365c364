/*
 * Product screen event titled "Progress Report" with no properties beyond the product.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ProgressReportScreenEvent : ProductScreenEvent
    {
        public ProgressReportScreenEvent(Product product) : base("Progress Report", product) { }
    }
}

/*
 * Product screen event titled "Product Info" with no properties beyond the product.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ProductInfoScreenEvent : ProductScreenEvent
    {
        public ProductInfoScreenEvent (Product product) : base("Product Info", product) { }
    }
}

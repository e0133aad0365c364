using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Wraps a product for adapters whose items must be Java objects.
    /// </summary>
    public class ProductObject : Java.Lang.Object
    {
        public Product Product { get; set; }
    }
}

/*
 * Lets an analytics event carry the properties of a product.
 */
namespace Dalvinia.Analytics
{
    public interface IProductEvent
    {
        ProductProperties Product { get; }
    }
}

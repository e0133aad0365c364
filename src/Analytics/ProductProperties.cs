/*
 * Property collection for a product, stored under the key "product", holding the product's id,
 * name and type.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ProductProperties : PropertyCollection
    {
        public static string Key { get { return "product"; } }

        public ProductProperties(Product product) {
            SetProduct(product);
        }

        public void SetProduct(Product product) {
            if (product != null) {
                Id = product.Id;
                // The name comes from the product's Title.
                Name = product.Title;
                Type = product.Type;
            }
            else {
                // A null product stores "Unspecified" in all three values, so the keys are present
                // either way.
                Id = Unspecified;
                Name = Unspecified;
                Type = Unspecified;
            }
        }

        public string Id {
            get { return Get<string>("id"); }
            protected set { Set("id", value); }
        }

        public string Name {
            get { return Get<string>("name"); }
            protected set { Set("name", value); }
        }

        public string Type {
            get { return Get<string>("type"); }
            protected set { Set("type", value); }
        }
    }
}

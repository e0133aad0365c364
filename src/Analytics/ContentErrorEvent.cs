/*
 * Product event titled "Content Error" that carries a free-text description, stored under the
 * capitalised key "Description".
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ContentErrorEvent : ProductEvent
    {
        public ContentErrorEvent(Product product, string description) : base("Content Error", product)
        {
            Description = description;
        }

        public string Description {
            get { return Get<string>("Description"); }
            protected set { Set("Description", value); }
        }
    }
}

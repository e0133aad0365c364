/*
 * Product screen event titled "Category" that also carries the category, stored under
 * CategoryProperties.Key.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class CategoryScreenEvent : ProductScreenEvent, ICategoryEvent
    {
        public CategoryScreenEvent (Product product, Category category) : base("Category", product) {
            // The category is wrapped in a CategoryProperties object built from it before it is
            // stored.
            Category = new CategoryProperties(category);
        }

        public CategoryProperties Category {
            get { return Get<CategoryProperties> (CategoryProperties.Key); }
            protected set { Set (CategoryProperties.Key, value); }
        }
    }
}

/*
 * Lets an analytics event carry the properties of a category.
 */
namespace Dalvinia.Analytics
{
    public interface ICategoryEvent
    {
        CategoryProperties Category { get; }
    }
}

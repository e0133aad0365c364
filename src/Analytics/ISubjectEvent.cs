/*
 * Lets an analytics event carry subject properties; INavigationEvent builds on it.
 */
namespace Dalvinia.Analytics
{
    public interface ISubjectEvent
    {
        SubjectProperties Subject { get; }
    }
}

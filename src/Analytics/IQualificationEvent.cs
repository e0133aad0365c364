/*
 * Lets an analytics event carry qualification properties; INavigationEvent builds on it.
 */
namespace Dalvinia.Analytics
{
    public interface IQualificationEvent
    {
        QualificationProperties Qualification { get; }
    }
}

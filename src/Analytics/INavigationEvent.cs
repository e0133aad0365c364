namespace Dalvinia.Analytics
{
    /// <summary>
    /// An event placed at a qualification and, optionally, a subject.
    /// </summary>
    public interface INavigationEvent : IQualificationEvent, ISubjectEvent
    {
    }
}

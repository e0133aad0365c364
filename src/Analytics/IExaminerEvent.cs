/*
 * Lets an analytics event carry the properties of an examiner.
 */
namespace Dalvinia.Analytics
{
    public interface IExaminerEvent
    {
        ExaminerProperties Examiner { get; }
    }
}

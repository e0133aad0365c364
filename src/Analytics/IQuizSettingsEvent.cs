/*
 * Lets an analytics event carry the properties of quiz settings.
 */
namespace Dalvinia.Analytics
{
    public interface IQuizSettingsEvent
    {
        QuizSettingsProperties QuizSettings { get; }
    }
}

/*
 * Lets an analytics event carry the properties of an error.
 */
namespace Dalvinia.Analytics
{
    public interface IErrorEvent
    {
        ErrorProperties Error { get; }
    }
}

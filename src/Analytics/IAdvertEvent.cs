/*
 * Lets an analytics event carry an advert's numeric ID and target URL.
 */
namespace Dalvinia.Analytics
{
    public interface IAdvertEvent
    {
        int AdvertID { get; }

        string TargetURL { get; }
    }
}

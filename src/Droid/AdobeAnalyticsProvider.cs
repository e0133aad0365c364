using System.Linq;
using Android.App;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Hands events to Adobe Mobile: screens as states, other events as actions, each with its
    /// flattened properties. Events wait in the pool until Initialise has given Adobe its context.
    /// </summary>
    public class AdobeAnalyticsProvider : AnalyticsProvider
    {
        public static AdobeAnalyticsProvider Shared { get; } = new AdobeAnalyticsProvider();

        bool mInitialised;

        public void Initialise(Activity activity)
        {
            Com.Adobe.Mobile.Config.SetContext(activity);
            mInitialised = true;

            if (FlushEventPool != null)
                FlushEventPool();
        }

        public override void SetCurrentUser(IUser user)
        {
            Com.Adobe.Mobile.Config.UserIdentifier = user != null ? user.Id : null;
        }

        public override bool CanSendEvent(Event anEvent)
        {
            return mInitialised;
        }

        public override void Send(Event anEvent)
        {
            var contextData = anEvent.GetFlattenedProperties().ToDictionary(p => p.Key, p => (object)p.Value);

            if (anEvent is ScreenEvent)
                Com.Adobe.Mobile.Analytics.TrackState(anEvent.Title, contextData);
            else
                Com.Adobe.Mobile.Analytics.TrackAction(anEvent.Title, contextData);
        }
    }
}

using Android.App;
using Com.Localytics.Android;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Hands events to Localytics: screens by name, other events with their flattened properties.
    /// Events wait in the pool until Initialise has integrated Localytics with the application.
    /// </summary>
    public class LocalyticsProvider : AnalyticsProvider
    {
        public static LocalyticsProvider Shared { get; } = new LocalyticsProvider();

        bool mInitialised;

        public void Initialise(Application application)
        {
            Localytics.AutoIntegrate(application);
            mInitialised = true;

            if (FlushEventPool != null)
                FlushEventPool();
        }

        public override void SetCurrentUser(IUser user)
        {
            Localytics.SetCustomerId(user != null ? user.Id : null);
        }

        public override bool CanSendEvent(Event anEvent)
        {
            return mInitialised;
        }

        public override void Send(Event anEvent)
        {
            if (anEvent is ScreenEvent)
                Localytics.TagScreen(anEvent.Title);
            else
                Localytics.TagEvent(anEvent.Title, anEvent.GetFlattenedProperties());
        }
    }
}

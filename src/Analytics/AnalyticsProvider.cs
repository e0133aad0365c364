using System;

namespace Dalvinia.Analytics
{
    /// <summary>
    /// Hands events to one analytics service. EventPool sends only what CanSendEvent allows; a
    /// refused event waits in the pool until FlushEventPool is called.
    /// </summary>
    public abstract class AnalyticsProvider
    {
        public ApplicationInfo ApplicationInfo { get; set; }

        public SystemInfo SystemInfo { get; set; }

        public DeviceInfo DeviceInfo { get; set; }

        public EnvironmentInfo EnvironmentInfo { get; set; }

        public Action FlushEventPool { get; set; }

        public abstract void SetCurrentUser(IUser user);

        public abstract bool CanSendEvent(Event anEvent);

        public abstract void Send(Event anEvent);
    }
}

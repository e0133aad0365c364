/*
 * Static entry point for analytics. Initialise must run first: it gives every provider the same
 * application, system, device and environment info and wraps each provider in its own EventPool.
 * Track then offers each event to every pool, so each provider sends it on its own schedule, and
 * SetCurrentUser passes the user to every provider. Members called before Initialise throw
 * AnalyticsNotInitialisedException. Initialise, Track and SetCurrentUser share one lock, so they
 * never interleave.
 */
using System;
using Dalvinia.Service;
using Dalvinia.Utils;
using System.Collections.Generic;

namespace Dalvinia.Analytics
{
    public static class DalviniaAnalytics
    {
        /// <summary>
        /// Holds one pool per provider, in the order of the providers array, and is replaced as a
        /// whole on each Initialise.
        /// </summary>
        private static EventPool[] _eventPools = null;
        private static object _analytics = new object ();
        private static bool _initialised = false;

        public static void Initialise (ApplicationInfo applicationInfo, SystemInfo systemInfo, DeviceInfo deviceInfo, AnalyticsProvider[] providers) {

            lock (_analytics)
            {
                if (providers == null)
                    throw new ArgumentNullException ("providers");

                // The environment is read once here; because EnvironmentInfo is a struct copied
                // into each provider, later service changes reach providers only through another
                // Initialise.
                EnvironmentInfo environmentInfo = new EnvironmentInfo(DalviniaService.CurrentEnvironmentName, DalviniaService.BaseURL);
                List<EventPool> eventPools = new List<EventPool> ();

                foreach (AnalyticsProvider provider in providers) {
                    provider.ApplicationInfo = applicationInfo;
                    provider.SystemInfo = systemInfo;
                    provider.DeviceInfo = deviceInfo;
                    provider.EnvironmentInfo = environmentInfo;

                    eventPools.Add (new EventPool (provider));
                }

                _eventPools = eventPools.ToArray ();
                // The flag is set only after the pools exist, so a caller that passes the check
                // always finds pools.
                _initialised = true;
            }
        }

        /// <summary>
        /// Builds a new array from the pools on every read, so changing the returned array does not
        /// affect the registered providers.
        /// </summary>
        public static AnalyticsProvider[] Providers {
            get {
                if (!_initialised)
                    throw new AnalyticsNotInitialisedException ();

                List<AnalyticsProvider> providerList = new List<AnalyticsProvider> ();

                foreach (EventPool eventPool in _eventPools)
                    providerList.Add (eventPool.Provider);

                return providerList.ToArray ();
            }
        }

        public static void SetCurrentUser (IUser currentUser) {
            lock (_analytics) {
                if (!_initialised)
                    throw new AnalyticsNotInitialisedException ();

                foreach (AnalyticsProvider provider in Providers)
                    provider.SetCurrentUser(currentUser);
            }
        }

        public static void Track (Event anEvent) {
            lock (_analytics) {
                if (!_initialised)
                    throw new AnalyticsNotInitialisedException ();

                // Each pool queues the event and starts its own background send attempt.
                foreach (EventPool eventPool in _eventPools)
                    eventPool.Queue (anEvent);
            }
        }
    }
}

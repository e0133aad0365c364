/*
 * Base for advert events: it keeps the advert's ID and target URL in the event's keyed value
 * store, and subclasses only supply a title.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public abstract class AdvertEvent : AnalyticsEvent, IAdvertEvent
    {
        public AdvertEvent(string title, int advertID, string targetURL) : base(title) {
            AdvertID = advertID;
            TargetURL = targetURL;
        }

        public int AdvertID {
            get { return Get<int> ("advertID"); }
            protected set { Set ("advertID", value); }
        }

        public string TargetURL {
            get { return Get<string> ("targetURL"); }
            protected set { Set ("targetURL", value); }
        }

        /// <summary>
        /// Providers see the stored target URL as the event label, so a null URL gives a null
        /// label.
        /// </summary>
        public override string Label { get { return TargetURL; } }
    }
}

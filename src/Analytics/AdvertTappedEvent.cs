/*
 * Advert event titled "Advert Tapped" that carries the advert ID and target URL.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class AdvertTappedEvent : AdvertEvent
    {
        public AdvertTappedEvent(int advertID, string targetURL) : base("Advert Tapped", advertID, targetURL) { }
    }
}

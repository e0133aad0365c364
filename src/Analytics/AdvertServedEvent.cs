/*
 * Advert event titled "Advert Served" that carries the advert ID and target URL.
 */
using System;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class AdvertServedEvent : AdvertEvent
    {
        public AdvertServedEvent(int advertID, string targetURL) : base("Advert Served", advertID, targetURL) { }
    }
}

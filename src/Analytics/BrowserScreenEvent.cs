/*
 * Screen event titled "Browser" that stores the visited URL under the key "url", exactly as given,
 * including null.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class BrowserScreenEvent : ScreenEvent
    {
        public BrowserScreenEvent(string url) : base("Browser") {
            URL = url;
        }

        public string URL {
            get { return Get<string> ("url"); }
            protected set { Set ("url", value); }
        }
    }
}

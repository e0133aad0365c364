/*
 * Defines an exception that keeps a reason string and builds its message text from that reason
 * each time the message is read.
 */
using System;

namespace Dalvinia.Analytics
{
    public class AnalyticsException : Exception
    {
        public AnalyticsException(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }

        public override string Message
        {
            get
            {
                // A null Reason is formatted as an empty string, so the message still reads
                // cleanly.
                return string.Format("An analytics error occurred due to {0}", Reason);
            }
        }
    }
}

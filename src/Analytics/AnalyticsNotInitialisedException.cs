namespace Dalvinia.Analytics
{
    /// <summary>
    /// Thrown by DalviniaAnalytics members that are used before Initialise.
    /// </summary>
    public class AnalyticsNotInitialisedException : AnalyticsException
    {
        public AnalyticsNotInitialisedException() : base("DalviniaAnalytics not initialise. Please initialise using DalviniaAnalytics.Initialise(...)") {}
    }
}

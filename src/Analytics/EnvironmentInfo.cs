/*
 * Immutable environment name and service base URL handed to every provider; DalviniaAnalytics
 * builds it from the service's current settings, and a null value for either throws.
 */
using System;

namespace Dalvinia.Analytics
{
    public struct EnvironmentInfo
    {
        public EnvironmentInfo (string name, string baseURL)
        {
            if (name == null)
                throw new ArgumentNullException ("name");
            if (baseURL == null)
                throw new ArgumentNullException ("baseURL");

            Name = name;
            BaseURL = baseURL;
        }

        public string Name { get; private set; }
        public string BaseURL { get; private set; }
    }
}

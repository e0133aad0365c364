/*
 * Immutable operating system name and version handed to providers; both are required and a null
 * value throws, while Platform always returns "Android".
 */
using System;

namespace Dalvinia.Analytics
{
    public struct SystemInfo
    {
        public SystemInfo(string name, string version)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (version == null)
                throw new ArgumentNullException("version");

            Name = name;
            Version = version;
        }

        public string Name { get; private set; }

        public string Version { get; private set; }

        public string Platform { get { return "Android"; } }
    }
}

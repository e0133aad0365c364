using System;

namespace Dalvinia.Analytics
{
    /// <summary>
    /// App identity for providers; both values are required, and Name is always "Dalvinia".
    /// </summary>
    public struct ApplicationInfo
    {
        public ApplicationInfo (string version, string build)
        {
            if (version == null)
                throw new ArgumentNullException("version");
            if (build == null)
                throw new ArgumentNullException("build");

            Version = version;
            Build = build;
        }

        public string Name { get { return "Dalvinia"; } }

        public string Version { get; private set; }

        public string Build { get; private set; }
    }
}

/*
 * Immutable device name and model handed to providers at initialisation; the constructor throws
 * ArgumentNullException if either one is null.
 */
using System;

namespace Dalvinia.Analytics
{
    public struct DeviceInfo
    {
        public DeviceInfo (string name, string model)
        {
            if (name == null)
                throw new ArgumentNullException ("name");
            if (model == null)
                throw new ArgumentNullException ("model");

            Name = name;
            Model = model;
        }

        public string Name { get; private set; }
        public string Model { get; private set; }
    }
}

/*
 * Marks a property as a persisted column whose column name is Name, which must not be null or
 * empty.
 */
using System;

namespace Dalvinia.Data.Store
{
    public class ManagedProperty : ManagedAttribute
    {
        public ManagedProperty(string name) {
            if(String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            Name = name;
        }

        public override string Name { get; protected set; }
    }
}

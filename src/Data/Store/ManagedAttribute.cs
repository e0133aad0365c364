/*
 * Base class for the ManagedProperty and ManagedRelationship attributes, both of which carry a
 * Name.
 */
using System;

namespace Dalvinia.Data.Store
{
    public abstract class ManagedAttribute : Attribute
    {
        public abstract string Name { get; protected set; }
    }
}

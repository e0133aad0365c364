/*
 * Attribute that GetTableName reads from an entity type; its CollectiveStore becomes the table
 * name, and a null or empty value is rejected.
 */
using System;

namespace Dalvinia.Data.Store
{
    public class ManagedEntity : Attribute
    {
        public ManagedEntity (string collectiveStore) {
            if(String.IsNullOrEmpty(collectiveStore)) throw new ArgumentNullException("collectiveStore");
            CollectiveStore = collectiveStore;
        }

        public string CollectiveStore { get; protected set; }
    }
}

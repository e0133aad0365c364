using System;
using Dalvinia.Data;

namespace Dalvinia.Service
{
    /// <summary>
    /// Supplies the entities the service parser fills in: an existing one with the same Id when
    /// the provider finds it, and tells listeners about every entity parsed.
    /// </summary>
    public class EntityProvider
    {
        public Func<Type, string, IEntity> ExistingEntityWithIdProvider { get; set; }

        public event Action<object, bool> DidParseEntity;

        internal void EntityParsed(object entity, bool withContext)
        {
            var handler = DidParseEntity;
            if (handler != null)
                handler(entity, withContext);
        }
    }
}

/*
 * Json.NET converter for concrete IEntity types that reuses known objects. ReadJson asks the
 * EntityProvider for an existing instance with the JSON's id, creates one only if none comes back,
 * fills it from the JSON and then reports it to the provider. Writing falls back to the default
 * serializer because CanWrite is false.
 */
using System;
using Dalvinia.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalvinia.Service
{
    /// <summary>
    /// Reads entities so that a response updates the objects already known for the same Id
    /// instead of creating duplicates. Writing is left to the default serializer.
    /// </summary>
    public class EntityMaker : JsonConverter
    {
        readonly EntityProvider _provider;
        readonly Func<object> _contextProvider;

        public EntityMaker(EntityProvider provider, Func<object> contextProvider)
        {
            _provider = provider;
            _contextProvider = contextProvider;
        }

        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            // Abstract types are excluded because Activator.CreateInstance cannot build them.
            return typeof(IEntity).IsAssignableFrom(objectType) && !objectType.IsAbstract;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject json = JObject.Load(reader);
            string id = (string)json["id"];

            IEntity entity = null;
            // A missing or empty id skips the lookup, so such JSON always yields a new instance.
            if (!string.IsNullOrEmpty(id) && _provider.ExistingEntityWithIdProvider != null)
                entity = _provider.ExistingEntityWithIdProvider(objectType, id);
            if (entity == null)
                entity = (IEntity)Activator.CreateInstance(objectType);

            using (JsonReader entityReader = json.CreateReader())
            {
                // Populate overwrites only the members present in the JSON, so a reused entity
                // keeps its other values.
                serializer.Populate(entityReader, entity);
            }

            _provider.EntityParsed(entity, _contextProvider != null && _contextProvider() != null);
            return entity;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}

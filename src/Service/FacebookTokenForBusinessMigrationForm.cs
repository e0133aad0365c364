/*
 * An empty opt-in JSON form, which serializes to an empty object.
 */
using System;
using Newtonsoft.Json;

namespace Dalvinia.Service
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class FacebookTokenForBusinessMigrationForm
    {
    }
}

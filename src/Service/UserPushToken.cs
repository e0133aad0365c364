/*
 * The device's push token, serialized as a single "push_token" field.
 */
using System;
using Newtonsoft.Json;

namespace Dalvinia.Service
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class UserPushToken
    {
        [JsonProperty("push_token")]
        public string PushToken { get; set; }
    }
}

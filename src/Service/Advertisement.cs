using Newtonsoft.Json;

namespace Dalvinia.Service
{
    /// <summary>
    /// An advert served for the user's context; its id and target URL are what the advert events
    /// report.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Advertisement
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("target_url")]
        public string TargetURL { get; set; }
    }
}

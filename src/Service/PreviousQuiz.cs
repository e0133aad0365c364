using Dalvinia.Data;
using Newtonsoft.Json;

namespace Dalvinia.Service
{
    /// <summary>
    /// One entry of the user's quiz history for a question pack.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PreviousQuiz
    {
        [JsonProperty("quiz")]
        public UserQuiz Quiz { get; set; }
    }
}

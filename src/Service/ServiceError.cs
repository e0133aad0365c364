using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalvinia.Service
{
    /// <summary>
    /// An error from the service: read from the "error" object of an error body, or made from an
    /// exception. The flags are set by DalviniaService from the status code.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ServiceError : IError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        public bool NetworkFailure { get; set; }

        public bool InvalidData { get; set; }

        public bool AuthorisationFailure { get; set; }

        public bool NotFound { get; set; }

        public bool NotChanged { get; set; }

        public Dictionary<string, List<string>> Fields { get; set; }

        public static ServiceError WithNetworkException(Exception e)
        {
            return new ServiceError { Message = e.Message, Type = e.GetType().Name, NetworkFailure = true };
        }

        public static ServiceError WithParsingException(Exception e)
        {
            return new ServiceError { Message = e.Message, Type = e.GetType().Name };
        }

        public override string ToString()
        {
            return Type + ": " + Message;
        }
    }
}

/*
 * Property collection describing an error for analytics, stored under the key "error" when it is
 * attached to an event. It copies the error's four failure flags, its per-field validation
 * messages, its message and its type into keyed values. When there is no error, it falls back to
 * false flags and "Unspecified" text instead.
 */
using System;
using System.Collections.Generic;

namespace Dalvinia.Analytics
{
    [Serializable]
    public class ErrorProperties : PropertyCollection
    {
        public static string Key { get { return "error"; } }

        public ErrorProperties(IError error) {
            SetError(error);
        }

        /// <summary>
        /// Can be called again to overwrite all seven values. With null, the four flags become
        /// false, InvalidFields becomes null, and Reason and Type become "Unspecified", so the same
        /// keys are written in both cases.
        /// </summary>
        public void SetError(IError error) {
            if (error != null) {
                InvalidData = error.InvalidData;
                NetworkFailure = error.NetworkFailure;
                AuthorisationFailure = error.AuthorisationFailure;
                NotFound = error.NotFound;
                InvalidFields = error.Fields;
                Reason = error.Message;
                Type = error.Type;
            }
            else {
                InvalidData = false;
                NetworkFailure = false;
                AuthorisationFailure = false;
                NotFound = false;
                InvalidFields = null;
                Reason = Unspecified;
                Type = Unspecified;
            }
        }

        public bool InvalidData {
            get { return Get<bool>("invalidData"); }
            protected set { Set("invalidData", value); }
        }

        public bool NetworkFailure {
            get { return Get<bool>("networkFailure"); }
            protected set { Set("networkFailure", value); }
        }

        public bool AuthorisationFailure {
            get { return Get<bool>("authorisationFailure"); }
            protected set { Set("authorisationFailure", value); }
        }

        public bool NotFound {
            get { return Get<bool>("notFound"); }
            protected set { Set("notFound", value); }
        }

        /// <summary>
        /// Maps each field name to its list of messages; it comes from error.Fields unchanged, and
        /// is null when no error was given.
        /// </summary>
        public Dictionary<string,List<string>> InvalidFields {
            get { return Get<Dictionary<string,List<string>>>("invalidFields"); }
            protected set { Set("invalidFields", value); }
        }

        /// <summary>
        /// Reason comes from the error's Message.
        /// </summary>
        public string Reason {
            get { return Get<string>("reason"); }
            protected set { Set("reason", value); }
        }

        public string Type {
            get { return Get<string>("type"); }
            protected set { Set("type", value); }
        }
    }
}

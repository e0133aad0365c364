/*
 * Base for keyed analytics values that can flatten themselves, including nested collections, into
 * one string-to-string dictionary for providers.
 */
using System;
using System.Dynamic;
using Dalvinia.Data.Access;
using Dalvinia.Utils;
using System.Collections.Generic;

namespace Dalvinia.Analytics
{
    [Serializable]
    public abstract class PropertyCollection : ValueStore
    {
        public const string Unspecified = "Unspecified";

        /// <summary>
        /// A nested collection is flattened with its own class name as the prefix, which replaces
        /// the parent's prefix rather than extending it. Example: a top-level "url" value keeps the
        /// key "url", while a nested ProductProperties with id "7" gives "ProductProperties.id" =
        /// "7". When two entries produce the same key, the later one overwrites the earlier.
        /// </summary>
        public Dictionary<string,string> GetFlattenedProperties(string name = "") {
            Dictionary<string,string> flattenedValues = new Dictionary<string, string> ();

            foreach (string property in Properties) {
                dynamic value = Get<dynamic> (property);

                if (value is PropertyCollection) {
                    string childName = ((PropertyCollection)value).GetType().Name;
                    Dictionary<string,string> childValues = ((PropertyCollection)value).GetFlattenedProperties(childName);

                    foreach (string key in childValues.Keys) {
                        flattenedValues[key] = childValues[key];
                    }
                }
                else {
                    string key = String.Format("{0}", property);

                    if (!String.IsNullOrEmpty(name)) {
                        key = String.Format("{0}.{1}", name, property);
                    }

                    // A null value is passed to Convert.ToString, and an empty string is stored if
                    // that throws.
                    string strValue = value == null ? null : value.ToString();

                    if (strValue == null) {
                        try {
                            strValue = Convert.ToString (value);
                        }
                        catch (Exception) {
                            strValue = "";
                        }
                    }

                    flattenedValues [key] = strValue;
                }
            }

            return flattenedValues;
        }
    }
}

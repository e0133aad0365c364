/*
 * Stores named values of any type in a lazily created dictionary and records each key written
 * through Set. This lets callers ask whether anything changed, or whether one key did. Get
 * converts stored values back to the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvinia
{
    [Serializable()]
	public class ValueStore
	{
        public List<string> UpdatedProperties
        {
            get
            {
                if ( this._updatedProperties == null )
                {
                    this._updatedProperties = new List<string>();
                }
                return this._updatedProperties;
            }
        }

        public bool HasChanges
        {
            get 
            {
                return this.UpdatedProperties.Count > 0;
            }
        }

        public List<string> Properties 
        {
            get 
            {
                // Returns a new list of keys, so later writes do not alter a list already handed
                // out.
                return this.Values.Keys.ToList();
            }
        }

		public void Set<T>(string key, T value)
		{
			this.Values[key] = value;

            // A key is appended on every Set, including repeats, so the list can hold duplicates,
            // and nothing here clears it.
            this.UpdatedProperties.Add(key);
		}

		public T Get<T>(string key)
		{
			if (this.Values.ContainsKey(key))
			{
				// Casting through dynamic applies runtime conversions, so a stored int can be read
				// as long, but an incompatible type throws. A missing key returns default, e.g. 0
				// or null.
				return (T)(dynamic)this.Values[key];
			}
			return default(T);
		}

        public bool PropertyChanged(string key) 
        {
            return this.UpdatedProperties.Contains(key);
        }

		/// <summary>
		/// Writes made directly through this dictionary skip UpdatedProperties, so HasChanges won't
		/// see them.
		/// </summary>
		public Dictionary<string, object> Values
		{
			get
			{
                if ( this._values == null )
                {
                    this._values = new Dictionary<string, object>();
                }
                return this._values;
			}
		}

        private List<string> _updatedProperties;
        private Dictionary<string, object> _values;
	}
}

/*
 * Copies a string-keyed dictionary into a property collection, turning every nested dictionary of
 * that type into a nested collection of its own, at any depth; other values are stored as they
 * are.
 */
using System.Collections.Generic;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
  public class PushPropertyCollection : PropertyCollection
  {
    public PushPropertyCollection(IDictionary<string, object> dictionary)
    {
      foreach (string key in dictionary.Keys)
      {
        object value = dictionary[key];
        if (value is IDictionary<string, object>)
        {
          Set(key, new PushPropertyCollection(value as IDictionary<string, object>));
        }
        else
        {
          Set(key, value);
        }
      }
    }
  }
}

namespace Dalvinia.Data.Access
{
	using System;
	using System.Reflection;
	using System.Collections.Generic;
	using global::Dalvinia.Data.Store;

	static class TypeExtensions
	{		
		/// <summary>
		/// Finds the first public property whose attribute of type T has the given name and caches
		/// it per type and name. Misses are not cached, so each miss scans the properties again.
		/// </summary>
		public static T GetEntityAttribute<T>(this Type type, string attributeName) where T : global::Dalvinia.Data.Store.ManagedAttribute
		{
			if (_cachedAttributes.ContainsKey(type)) {
				if (_cachedAttributes[type].ContainsKey(attributeName) && _cachedAttributes[type][attributeName] is T) {
					// The cache is shared across attribute types, so an entry of another type is
					// passed over and the properties are scanned for a T.
					return (T)_cachedAttributes[type][attributeName];
				}
			}
			var properties = type.GetProperties();
			foreach (var property in properties) {
				var attribute = property.GetCustomAttribute<T>();
				if (attribute != null) {
					if (attribute.Name == attributeName) {
						if (!_cachedAttributes.ContainsKey(type)) {
							_cachedAttributes[type] = new Dictionary<string, ManagedAttribute>();
						}
						_cachedAttributes[type][attributeName] = attribute;
						return attribute;
					}
				}
			}
			return default(T);
		}
		
		/// <summary>
		/// A plain static Dictionary with no lock, shared by every caller.
		/// </summary>
		private static Dictionary<Type, Dictionary<string, ManagedAttribute>> _cachedAttributes = new Dictionary<Type, Dictionary<string, ManagedAttribute>>();
	}
}

/*
 * Maps managed entity types to SQL. It converts between CLR types and column types, builds CREATE
 * TABLE statements from the ManagedEntity and ManagedProperty attributes, and finds relationship
 * and property metadata by reflection. Three static dictionaries cache the reflection results per
 * type, so each type's public properties are scanned once and later lookups search the cached
 * maps. GetPropertyForColumn takes PersistentStore.PersistanceLock, and the other methods take no
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Dalvinia.Data.Store
{
    internal static class PersistentStoreExtensions
    {
        /// <summary>
        /// Keyed by type and then relationship name, this cache holds only successful lookups; a
        /// name that is not found is searched again on every call.
        /// </summary>
        static Dictionary<Type, Dictionary<string, ManagedRelationship>> _namedRelationshipsCache = new Dictionary<Type, Dictionary<string, ManagedRelationship>>();
        /// <summary>
        /// Per-type maps from property to attribute, filled on the first request; this class adds
        /// entries and never removes them.
        /// </summary>
        static Dictionary<Type, Dictionary<PropertyInfo, ManagedRelationship>> _relationshipsCache = new Dictionary<Type, Dictionary<PropertyInfo, ManagedRelationship>>();
        static Dictionary<Type, Dictionary<PropertyInfo, ManagedProperty>> _propertyCache = new Dictionary<Type, Dictionary<PropertyInfo, ManagedProperty>>();

        /// <summary>
        /// Matches exact types only, so float or double give "REAL" while long, decimal or nullable
        /// types return null, which GetTableCreationSQL turns into InvalidFieldTypeException.
        /// </summary>
        public static string GetSQLFieldType(this Type type) {
            if(type == null) {
                throw new ArgumentNullException("type");
            }

            if(type == typeof(int)) {
                return "INTEGER";
            } else if(type == typeof(bool)) {
                return "BOOLEAN";
            } else if(type == typeof(string)) {
                return "TEXT";
            } else if(type == typeof(Single) || type == typeof(double)) {
                return "REAL";
            } else if(type == typeof(DateTime)) {
                return "DATETIME";
            }
            return null;
        }

        /// <summary>
        /// Reverses GetSQLFieldType with a case-sensitive comparison. "REAL" yields two candidate
        /// types, so the mapping is not one-to-one, and an unknown name yields an empty array.
        /// </summary>
        public static Type[] GetManagedTypes(this string sqlType) {
            if(String.IsNullOrEmpty(sqlType)) {
                throw new ArgumentNullException("sqlType");
            }

            if(sqlType == "INTEGER") {
                return new Type[] { typeof(int) };
            } else if(sqlType == "BOOLEAN") {
                return new Type[] { typeof(bool) };
            } else if(sqlType == "TEXT") {
                return new Type[] { typeof(string) };
            } else if(sqlType == "REAL") {
                return new Type[] { typeof(System.Single), typeof(double) };
            } else if(sqlType == "DATETIME") {
                return new Type[] { typeof(DateTime) };
            }
            return new Type[0];
        }

        /// <summary>
        /// Example: an entity marked ManagedEntity("Users") with a string property marked
        /// ManagedProperty("Name") and an int property marked ManagedProperty("Age") gives "CREATE
        /// TABLE Users (ObjectID TEXT PRIMARY KEY, Name TEXT, Age INTEGER)", with columns in
        /// dictionary enumeration order.
        /// </summary>
        public static string GetTableCreationSQL(this Type type) {
            if(type == null) {
                throw new ArgumentNullException("type");
            }

            string sql = "CREATE TABLE " + type.GetTableName ();

            Dictionary<string, string> fields = new Dictionary<string, string>();
            // ObjectID is added before any managed property, as the text primary key.
            fields.Add ("ObjectID", "TEXT PRIMARY KEY");

            var properties = type.GetEntityProperties ();
            foreach(var property in properties.Keys) {
                string name = properties[property].Name;
                if(!String.IsNullOrEmpty(name)) {
                    var expectedFieldType = property.PropertyType.GetSQLFieldType ();
                    if(!String.IsNullOrEmpty(expectedFieldType)) {
                        // The indexer is used rather than Add, so a repeated column name keeps the
                        // last property's type instead of throwing.
                        fields[name] = expectedFieldType;
                    } else {
                        throw new InvalidFieldTypeException(property.PropertyType, property.Name);
                    }
                } else {
                    // An empty attribute Name aborts the whole statement rather than skipping the
                    // column.
                    throw new AttributeMissingException<ManagedProperty>("Name", type);
                }
            }

            string fieldsStr = "";
            foreach(var fieldName in fields.Keys) {
                if(!String.IsNullOrEmpty(fieldsStr)) {
                    fieldsStr += ", ";
                }
                fieldsStr += fieldName + " " + fields[fieldName];
            }
            
            // The fields are joined with ", " and wrapped in one pair of parentheses after the
            // table name.
            sql += String.Format (" ({0})", fieldsStr);


            return sql;
        }

        /// <summary>
        /// The table name is the CollectiveStore of the type's ManagedEntity attribute; a type
        /// without that attribute throws AttributeMissingException&lt;ManagedEntity&gt;.
        /// </summary>
        public static string GetTableName(this Type type) {
            if(type == null) {
                throw new ArgumentNullException("type");
            }

            var entity = type.GetCustomAttribute<ManagedEntity>();
            if(entity != null) {
                return entity.CollectiveStore;
            } else {
                throw new AttributeMissingException<ManagedEntity>(type);
            }
        }

        /// <summary>
        /// Checks the name cache first, then searches the type's cached relationship map for a
        /// matching Name. Only a hit is stored for later calls, and a miss returns null.
        /// </summary>
        public static ManagedRelationship GetEntityRelationship(this Type type, string name)
        {
            if (_namedRelationshipsCache.ContainsKey (type)) {
                if (_namedRelationshipsCache [type].ContainsKey (name)) {
                    return _namedRelationshipsCache [type] [name];
                }
            }

            var relationships = GetEntityRelationships (type);
            foreach (var prop in relationships.Keys) {
                var rel = relationships [prop];
                if (rel.Name == name) {
                    if(!_namedRelationshipsCache.ContainsKey(type)) {
                        _namedRelationshipsCache[type] = new Dictionary<string, ManagedRelationship>();
                    }
                    _namedRelationshipsCache [type] [name] = rel;
                    return rel;
                }
            }

            return null;
        }

        /// <summary>
        /// The dictionary returned is the cached instance itself, so every caller shares it and any
        /// change to it would show in later calls.
        /// </summary>
        public static Dictionary<PropertyInfo, ManagedRelationship> GetEntityRelationships(this Type type)
        {
            if(type == null) {
                throw new ArgumentNullException("type");
            }

            if (_relationshipsCache.ContainsKey (type)) {
                return _relationshipsCache [type];
            } else {
                var properties = type.GetProperties ();
                var relationshipProperties = new Dictionary<PropertyInfo, ManagedRelationship> ();

                foreach(var prop in properties) {
                    var relationship = prop.GetCustomAttribute<ManagedRelationship> ();
                    if(relationship != null) {
                        relationshipProperties[prop] = relationship;
                    }
                }
                _relationshipsCache [type] = relationshipProperties;

                return relationshipProperties;
            }
        }

        /// <summary>
        /// Works like GetEntityRelationships but collects the ManagedProperty attributes, caching
        /// one map per type on first use.
        /// </summary>
        public static Dictionary<PropertyInfo, ManagedProperty> GetEntityProperties(this Type type) {
            if(type == null) {
                throw new ArgumentNullException("type");
            }

            if (_propertyCache.ContainsKey (type)) {
                return _propertyCache [type];
            } else {
                var properties = type.GetProperties ();
                var returnProperties = new Dictionary<PropertyInfo, ManagedProperty> ();

                foreach(var prop in properties) 
                {
                    var property = prop.GetCustomAttribute<ManagedProperty> ();
                    if(property != null) {
                        returnProperties[prop] = property;
                    }
                }
                _propertyCache [type] = returnProperties;

                return returnProperties;
            }
        }

        /// <summary>
        /// Searches the cached properties for the attribute whose Name equals column while holding
        /// the shared lock, and returns the matching PropertyInfo and attribute, or null if no
        /// column matches.
        /// </summary>
        public static Tuple<PropertyInfo, ManagedProperty> GetPropertyForColumn(this Type type, string column) {
            lock (PersistentStore.PersistanceLock) {
                var properties = type.GetEntityProperties();

                foreach(var prop in properties.Keys) {
                    var property = properties[prop];
                    if(property.Name == column) {
                        return new Tuple<PropertyInfo, ManagedProperty>(prop, property);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Does the same search as GetPropertyForColumn without taking the lock, and returns only
        /// the attribute, or null.
        /// </summary>
        public static ManagedProperty GetManagedProperty(this Type type, string name)
        {
            var properties = type.GetEntityProperties();

            foreach(var prop in properties.Keys) {
                var property = properties[prop];
                if(property.Name == name) {
                    return property;
                }
            }

            return null;
        }
    }
}

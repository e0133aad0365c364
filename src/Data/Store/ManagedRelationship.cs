/*
 * Attribute that describes a relationship property: its name, target entity type, kind, the
 * inverse relationship's name on the target and a delete rule. InverseRelationship finds the
 * attribute for the inverse by reflection and caches it on this instance.
 */
using System;
using System.Reflection;

namespace Dalvinia.Data.Store
{
    public class ManagedRelationship : ManagedAttribute
    {
        /// <summary>
        /// inverse may be an empty string but not null; deleteRule defaults to Nullify when
        /// omitted.
        /// </summary>
        public ManagedRelationship(string name, Type target, RelationshipType type, string inverse, DeleteRule deleteRule = DeleteRule.Nullify) {
            if(string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if(target == null) throw new ArgumentNullException("target");
            if(inverse == null) throw new ArgumentNullException("inverse");

            Name = name;
            Target = target;
            Type = type;
            Inverse = inverse;
            DeleteRule = deleteRule;
        }

        ManagedRelationship _inverseRelationship;

        public override string Name { get; protected set; }
        public Type Target { get; protected set; }
        public RelationshipType Type { get; protected set; }
        public string Inverse { get; protected set; }
        public DeleteRule DeleteRule { get; protected set; }

        public ManagedRelationship InverseRelationship 
        {
            get {
                // The scan takes the first public property of Target whose ManagedRelationship
                // attribute has Name equal to Inverse. If none matches, the field stays null and
                // every later get scans again.
                if (_inverseRelationship == null) 
                {
                    var properties = Target.GetProperties();
                    foreach (var prop in properties) {
                        var relationship = prop.GetCustomAttribute<ManagedRelationship>();
                        if (relationship != null) {
                            if (relationship.Name == Inverse) {
                                _inverseRelationship = relationship;
                                break;
                            }
                        }
                    }
                }
                return _inverseRelationship;
            }
            // The setter replaces the cached value directly, and setting null makes the next get
            // repeat the reflection scan.
            set {
                _inverseRelationship = value;
            }
        }
    }
}

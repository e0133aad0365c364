/*
 * Exception types for the persistent store. PersistentStoreException is the base and has the three
 * standard constructors. The specific errors build their messages from the type, property,
 * relationship or object involved and keep those values as properties. ModelInconsistencyException
 * derives from InternalInconsistencyException instead.
 */
using System;


namespace Dalvinia.Data.Store
{
    public class PersistentStoreException : Exception
    {
        public PersistentStoreException()
        {
        }

        public PersistentStoreException(string message) : base(message)
        {
        }

        public PersistentStoreException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// T names the missing attribute in the message; for example,
    /// AttributeMissingException&lt;ManagedEntity&gt;(typeof(User)) reads "ManagedEntity attribute
    /// must be specified for type User", and AttributeName stays null with this constructor.
    /// </summary>
    public class AttributeMissingException<T> : PersistentStoreException where T : Attribute
    {
        public Type Type { get; protected set; }
        public string AttributeName { get; protected set; }

        public AttributeMissingException(Type type) : base(typeof(T).Name + " attribute must be specified for type " + type.Name) {
            Type = type;
        }

        public AttributeMissingException(string attributeName, Type type) : base(typeof(T).Name + " must specify " + attributeName + " for type" + type.Name) {
            AttributeName = attributeName;
            Type = type;
        }
    }

    public class FaultFailureException : PersistentStoreException
    {
        public FaultFailureException(Exception innerException) : base("An error occured while firing the fault, check the inner exception for more information.", innerException) {

        }
    }

    public class InvalidFieldTypeException : PersistentStoreException
    {
        /// <summary>
        /// fieldType is concatenated through its ToString, so the message shows the full type name,
        /// such as "System.Decimal used for property Price is not supported".
        /// </summary>
        public InvalidFieldTypeException(Type fieldType, string propertyName) : base(fieldType + " used for property " + propertyName + " is not supported") {

        }
    }

    public class InverseRelationshipMissingException : PersistentStoreException
    {
        public ManagedRelationship Relationship { get; protected set; }

        /// <summary>
        /// relationship.Name is read while building the base message, so a null relationship throws
        /// NullReferenceException before the constructor body runs.
        /// </summary>
        public InverseRelationshipMissingException (ManagedRelationship relationship) : base("Inverse relationship is missing for relationship " + relationship.Name) {
            Relationship = relationship;
        }
    }

    public class ModelInconsistencyException : InternalInconsistencyException
    {
        /// <summary>
        /// Cause stays null when the single-argument constructor is used.
        /// </summary>
        public string Cause { get; protected set; }

        public ModelInconsistencyException(Type type) : base(type, "Model for " + type.Name + " does not match database structure") {

        }

        public ModelInconsistencyException(Type type, string cause) : base(type, "Model for " + type.Name + " does not match database structure. Cause: " + cause) {
            Cause = cause;
        }
    }

    public class ObjectNotFoundException : PersistentStoreException
    {
        public IManagedObject Object { get; protected set;}
        public Type ObjectType { get; protected set; }
        public string ObjectID { get; protected set; }

        /// <summary>
        /// The type and ID are read from obj in the chained call, so a null obj throws
        /// NullReferenceException; Object is set only by this constructor.
        /// </summary>
        public ObjectNotFoundException (IManagedObject obj) : this(obj.GetType(), obj.ObjectID) {
            Object = obj;
        }

        public ObjectNotFoundException (Type objectType, string objectID) : base(String.Format("Object {0} -> {1} could not be found", objectType.Name, objectID)) {
            ObjectType = objectType;
            ObjectID = objectID;
        }
    }

    /// <summary>
    /// This type has only the implicit parameterless constructor, so it carries the default
    /// Exception message.
    /// </summary>
    public class UnknownRequestException : PersistentStoreException
    {
        
    }
}

/*
 * Stores managed objects in a SQLite file named Name-Version.db under Location, with one table per
 * entity type keyed by ObjectID and one join table per relationship pair. The constructor checks
 * its arguments and, when the file found in Location has an older version, migrates it step by
 * step through PersistentStoreMigration objects and SQLMigrationProvider. It then creates the file
 * if it is missing and creates or checks each entity and join table. Fetch, fault, insert, update
 * and delete requests take PersistanceLock, build SqliteCommands against one lazily opened shared
 * connection, and run writes inside a transaction. InsertObject and UpdateObject hand objects to
 * each other by IsNew, and DeleteObject recurses through cascading relationships, using
 * _deletingObjects to stop at objects already being deleted.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

using Dalvinia.Utils;

using Mono.Data.Sqlite;

namespace Dalvinia.Data.Store {
    /// <summary>
    /// Most members take PersistanceLock before touching the connection or the location, name and
    /// version fields. C# locks are re-entrant, so the many nested calls between these methods on
    /// one thread do not deadlock.
    /// </summary>
    public class SQLitePersistentStore : PersistentStore {
        /// <summary>
        /// Collects schema changes for one database file, then runs them all in one transaction in
        /// Perform. Only AddEntity and AddProperty queue a command.
        /// </summary>
        protected class SQLMigrationProvider : IStoreMigrationProvider {
            public SQLMigrationProvider(string databasePath) {
                // A null or empty path is rejected here, because the path is only used later to
                // build the connection string that Perform opens.
                if (string.IsNullOrEmpty(databasePath)) throw new System.ArgumentNullException("databasePath");

                DatabasePath = databasePath;
            }

            /// <summary>
            /// Returns true when the queue is empty or when every queued command ran and the
            /// transaction committed. A failing command throws out of the using blocks before
            /// Commit, so the transaction is disposed uncommitted and none of the queued changes
            /// are kept.
            /// </summary>
            public bool Perform() {
                return DebugTimer.Time(Log.Layer.DL, "Performing migration", delegate {
                    lock (PersistanceLock) {
                        if (SQLCommands.Count > 0) {
                            // Opens its own connection to the path given at construction rather
                            // than the store's shared one, so the migration works on the
                            // old-version file before it is renamed.
                            using (SqliteConnection sqliteConnection = new SqliteConnection(ConnectionString)) {
                                sqliteConnection.Open();

                                using (SqliteTransaction transaction = sqliteConnection.BeginTransaction()) {
                                    // Commands run in the order AddEntity and AddProperty queued
                                    // them, so a column added to a table created in the same
                                    // migration must be queued after that table.
                                    foreach (string command in SQLCommands) {
                                        using (SqliteCommand sqliteCommand = new SqliteCommand(command, sqliteConnection)) {
                                            sqliteCommand.ExecuteNonQuery();
                                        }
                                    }

                                    transaction.Commit();
                                }
                            }
                        }

                        return true;
                    }
                });
            }

            public void AddEntity(System.Type entity) {
                lock (PersistanceLock) {
                    // Only the creation SQL from GetTableCreationSQL is queued; nothing touches
                    // the database until Perform runs.
                    SQLCommands.Add(entity.GetTableCreationSQL());
                }
            }
            
            public void RemoveEntity(System.Type entity) {
                throw new System.NotImplementedException();
            }

            public void AddProperty(System.Type entity, ManagedProperty property) {
                lock (PersistanceLock) {
                    // The property must already be declared on the entity type, since the SQL is
                    // built from the type's property that matches this column name.
                    SQLCommands.Add(GetAddPropertyForTypeSQL(entity, property));
                }
            }

            public void RemoveProperty(System.Type entity, ManagedProperty property) {
                throw new System.NotImplementedException();
            }

            public void AddRelationship(System.Type entity, ManagedRelationship relationship) {
                throw new System.NotImplementedException();
            }

            public void RemoveRelationship(System.Type entity, ManagedRelationship relationship) {
                throw new System.NotImplementedException();
            }

            protected string DatabasePath { get; set; }

            /// <summary>
            /// Created on first use; commands stay in the list after Perform, in the order they
            /// were added.
            /// </summary>
            protected List<string> SQLCommands {
                get {
                    if (_commands == null) {
                        _commands = new List<string>();
                    }

                    return _commands;
                }
            }

            /// <summary>
            /// Same format as the store's own connection string, but built from the path passed to
            /// this provider.
            /// </summary>
            protected string ConnectionString {
                get {
                    return string.Format("Data Source={0};Version=3;", DatabasePath);
                }
            }

            protected string GetAddPropertyForTypeSQL(System.Type type, ManagedProperty property) {
                // Looks up the declared property whose column name is property.Name. The column
                // name comes from the matched ManagedProperty and the SQL type from the CLR type
                // of the matched PropertyInfo. For an int property named Age on a type whose table
                // name is People, this yields "ALTER TABLE People ADD COLUMN Age" followed by
                // whatever GetSQLFieldType returns for int.
                System.Tuple<PropertyInfo, ManagedProperty> propTuple = type.GetPropertyForColumn(property.Name);

                return string.Format("ALTER TABLE {0} ADD COLUMN {1} {2}", type.GetTableName(), propTuple.Item2.Name, propTuple.Item1.PropertyType.GetSQLFieldType());
            }

            private List<string> _commands;
        }

        /// <summary>
        /// The five fields are set first because ExistingVersion, DatabasePath and
        /// EnsureDatabaseConsistency read Location, Name, Version and Entities. Migration comes
        /// next, then file creation, then the table checks, and the whole sequence runs under
        /// PersistanceLock. Entities and migrations are stored without a null check.
        /// </summary>
        public SQLitePersistentStore(IEnumerable<System.Type> entities, string location, string name, string version, PersistentStoreMigration[] migrations)
            : base() {
            lock (PersistanceLock) {
                if (string.IsNullOrEmpty(location)) throw new System.ArgumentNullException("location");
                if (string.IsNullOrEmpty(name)) throw new System.ArgumentNullException("name");
                if (string.IsNullOrEmpty(version)) throw new System.ArgumentNullException("version");

                Migrations = migrations;
                Entities = entities;
                Location = location;
                Name = name;
                Version = version;

                // ExistingVersion is the version of the first *.db file found in Location. With
                // Store-1.db on disk and version "2", the migrations run. With no .db file,
                // ExistingVersion is null and this step is skipped, and it is also skipped when
                // Store-2.db is already there.
                if (ExistingVersion != null && ExistingVersion != Version) {
                    try {
                        PerformMigrations();
                    }
                    catch (System.Exception ex) {
                        // A failed migration is only logged, so construction carries on. The file
                        // for Version is then missing, and the next step creates an empty one
                        // beside the old-version file.
                        Log.WriteLine(Log.Layer.DL, "Failed to perform migrations {0}", ex);
                    }
                }

                // Creates an empty file on a first run or after a failed migration;
                // EnsureDatabaseConsistency then creates every entity and join table in it.
                if (!File.Exists(DatabasePath)) {
                    SqliteConnection.CreateFile(DatabasePath);
                }
                
                // Throws ModelInconsistencyException out of the constructor when an existing table
                // no longer matches its entity type, because unlike migration this step is not
                // wrapped in a try.
                EnsureDatabaseConsistency();
            }
        }

        /// <summary>
        /// Searched by MigrationForVersion in array order; the first entry with a matching
        /// FromVersion wins.
        /// </summary>
        public PersistentStoreMigration[] Migrations { get; protected set; }

        public IEnumerable<System.Type> Entities { get; protected set; }

        public string Location {
            get {
                lock (PersistanceLock) {
                    return _location;
                }
            }
            protected set {
                lock (PersistanceLock) {
                    _location = value;
                }
            }
        }

        public string Name {
            get {
                lock (PersistanceLock) {
                    return _name;
                }
            }
            protected set {
                lock (PersistanceLock) {
                    _name = value;
                }
            }
        }

        public string Version {
            get {
                lock (PersistanceLock) {
                    return _version;
                }
            }
            protected set {
                lock (PersistanceLock) {
                    _version = value;
                }
            }
        }

        /// <summary>
        /// Follows Version. With Location "/data", Name "Store" and Version "2", it is
        /// Path.Combine("/data", "Store-2.db").
        /// </summary>
        public string DatabasePath {
            get {
                return DatabasePathForVersion(Version);
            }
        }

        /// <summary>
        /// Queries ObjectIDs only and turns each into an object through FetchObject with the
        /// request's context, so the results are context objects rather than loaded values. A null
        /// request gives an empty list. Any failure, including a row whose object cannot be found,
        /// is rethrown as PersistentStoreException with the cause inside.
        /// </summary>
        public override IEnumerable<T> ExecuteFetchRequest<T>(StoreRequest<T> request) {
            lock (PersistanceLock) {
                List<T> results = new List<T>();

                if (request != null) {
                    try {
                        string tableName = typeof(T).GetTableName();

                        if (string.IsNullOrEmpty(tableName)) {
                            throw new InternalInconsistencyException(typeof(T), "Table name could not be determined");
                        }

                        string queryString = string.Format("SELECT ObjectID FROM {0}", tableName);

                        if (request.Predicate != null) {
                            // The predicate contributes raw SQL text. Any parameters it refers to
                            // are bound to the command by BindParameters just below, which must
                            // use the same names.
                            queryString += string.Format(" WHERE {0}", request.Predicate.SQLEquivalent);
                        }

                        using (SqliteCommand command = new SqliteCommand(queryString, Connection)) {
                            if (request.Predicate != null) {
                                request.Predicate.BindParameters(command);
                            }

                            using (SqliteDataReader reader = command.ExecuteReader()) {
                                while (reader.Read()) {
                                    // The cast requires the ObjectID column to hold text; any
                                    // other stored type throws InvalidCastException, which ends up
                                    // wrapped like every other error here.
                                    string objectID = (string)reader["ObjectID"];

                                    T managedObject = FetchObject<T>(objectID, request.Context);

                                    if (managedObject != null) {
                                        results.Add(managedObject);
                                    }
                                    else {
                                        // A row whose ID yields no object aborts the whole fetch
                                        // rather than being skipped, so callers get every match or
                                        // an exception.
                                        throw new ObjectNotFoundException(typeof(T), objectID);
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        throw new PersistentStoreException("Failed to execute fetch request", ex);
                    }
                }

                return results;
            }
        }
        
        /// <summary>
        /// Loads stored values for each object in the request through FireFaultForObject, and a
        /// null request does nothing. The first failure stops the loop and is wrapped in
        /// PersistentStoreException, while earlier objects stay loaded.
        /// </summary>
        public override void ExecuteFaultRequest<T>(StoreRequest<T> request) {
            lock (PersistanceLock) {
                if (request != null) {
                    try {
                        foreach (T managedObject in request.ManagedObjects) {
                            FireFaultForObject<T>(managedObject);
                        }
                    }
                    catch (System.Exception ex) {
                        throw new PersistentStoreException("Failed to execute fault request", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds every command before running any, then runs them all in one transaction, so a
        /// failing command leaves the database unchanged. InsertObject calls ChangesPersisted on
        /// each object while its commands are built, which is before any command runs.
        /// </summary>
        public override void ExecuteInsertRequest<T>(StoreRequest<T> request) {
            lock (PersistanceLock) {
                if (request != null) {
                    try {
                        List<SqliteCommand> commands = new List<SqliteCommand>();

                        foreach (T managedObject in request.ManagedObjects) {
                            commands.AddRange(InsertObject<T>(managedObject));
                        }

                        using (SqliteTransaction transaction = Connection.BeginTransaction()) {
                            foreach (SqliteCommand command in commands) {
                                // Each command is disposed right after it runs.
                                using (command) {
                                    command.ExecuteNonQuery();
                                }
                            }

                            // Commit only happens after every command has succeeded; an exception
                            // before it leaves the transaction to be disposed uncommitted.
                            transaction.Commit();
                        }
                    }
                    catch (System.Exception ex) {
                        throw new PersistentStoreException("Failed to execute insert request", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Same build-then-run pattern as ExecuteInsertRequest, with UpdateObject building the
        /// commands. UpdateObject hands any new objects in the request to InsertObject.
        /// </summary>
        public override void ExecuteUpdateRequest<T>(StoreRequest<T> request) {
            lock (PersistanceLock) {
                if (request != null) {
                    try {
                        List<SqliteCommand> commands = new List<SqliteCommand>();

                        foreach (T managedObject in request.ManagedObjects) {
                            commands.AddRange(UpdateObject<T>(managedObject));
                        }

                        using (SqliteTransaction transaction = Connection.BeginTransaction()) {
                            foreach (SqliteCommand command in commands) {
                                using (command) {
                                    command.ExecuteNonQuery();
                                }
                            }

                            transaction.Commit();
                        }
                    }
                    catch (System.Exception ex) {
                        throw new PersistentStoreException("Failed to execute update request", ex);
                    }
                }
            }
        }

        /// <summary>
        /// DeleteObject can add commands for objects beyond the request through cascading
        /// relationships, and all of them run in this same transaction. Because every command is
        /// built before any runs, the join rows of a cascaded object are removed together with the
        /// object itself.
        /// </summary>
        public override void ExecuteDeleteRequest<T>(StoreRequest<T> request) {
            lock (PersistanceLock) {
                if (request != null) {
                    try {
                        List<SqliteCommand> commands = new List<SqliteCommand>();

                        foreach (T managedObject in request.ManagedObjects) {
                            commands.AddRange(DeleteObject<T>(managedObject));
                        }

                        using (SqliteTransaction transaction = Connection.BeginTransaction()) {
                            foreach (SqliteCommand command in commands) {
                                using (command) {
                                    command.ExecuteNonQuery();
                                }
                            }

                            transaction.Commit();
                        }

                        // Cleared once all commands have run, and also when the request throws,
                        // so entries from a partial build do not block later deletes.
                        _deletingObjects.Clear();
                    }
                    catch (System.Exception ex) {
                        _deletingObjects.Clear();
                        throw new PersistentStoreException("Failed to execute delete request", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Looks in the context first, then counts rows with that ObjectID in the type's table.
        /// Only when a row exists does it build a new instance through the type's (context,
        /// objectID) constructor, without loading any column values. Returns null when the ID is in
        /// neither place, and a null context throws ArgumentNullException before any lookup.
        /// </summary>
        public override IManagedObject FetchObject(System.Type type, string objectID, IManagedObjectContext context) {
            lock (PersistanceLock) {
                if (context == null) {
                    throw new System.ArgumentNullException("context");
                }

                IManagedObject managedObject = context.FetchedObjectWithID(type, objectID);

                if (managedObject == null) {
                    string tableName = type.GetTableName();

                    if (string.IsNullOrEmpty(tableName)) {
                        throw new InternalInconsistencyException(type, "Table name could not be determined");
                    }

                    string countString = string.Format("SELECT COUNT(ObjectID) FROM {0} WHERE ObjectID = @ObjectID", tableName);

                    using (SqliteCommand countCommand = new SqliteCommand(countString, Connection)) {
                        countCommand.Parameters.Add(new SqliteParameter("@ObjectID", objectID));

                        using (SqliteDataReader countReader = countCommand.ExecuteReader()) {
                            int count = 0;

                            // COUNT returns a single row, so only the first is read; with no row,
                            // count stays 0 and null is returned.
                            while (countReader.Read()) {
                                count = countReader.GetInt32(0);
                                break;
                            }

                            if (count > 0) {
                                // Every entity type fetched this way needs a public constructor
                                // taking the context and the ID, or Activator throws
                                // MissingMethodException.
                                managedObject = (IManagedObject)System.Activator.CreateInstance(type, context, objectID);
                            }
                        }
                    }
                }

                return managedObject;
            }
        }

        /// <summary>
        /// Goes through FetchObject, so a positive check can also create a new instance for an
        /// object not yet in the context.
        /// </summary>
        public override bool ObjectExists(System.Type type, string objectID, IManagedObjectContext context) {
            lock (PersistanceLock) {
                return FetchObject(type, objectID, context) != null;
            }
        }

        /// <summary>
        /// Closes and forgets the shared connection first so the file can be deleted. The next
        /// Connection access opens a new one on the recreated empty file, where
        /// EnsureDatabaseConsistency has rebuilt all tables. All stored data for the current
        /// version is lost.
        /// </summary>
        public override void Reset() {
            lock (PersistanceLock) {
                Connection.Close();
                _connection = null;

                File.Delete(DatabasePath);
                SqliteConnection.CreateFile(DatabasePath);

                EnsureDatabaseConsistency();
            }
        }

        /// <summary>
        /// Opened once on first access and reused by all request methods. Its path is fixed by
        /// Version at that moment, and the connection is only replaced after Reset sets it to null.
        /// </summary>
        protected SqliteConnection Connection {
            get {
                if (_connection == null) {
                    // Ensure we have a valid connection

                    _connection = new SqliteConnection(ConnectionString);
                    _connection.Open();
                }

                return _connection;
            }
        }

        protected string ConnectionString {
            get {
                return string.Format("Data Source={0};Version=3;", DatabasePath);
            }
        }

        /// <summary>
        /// Reads the object's row and maps every column except ObjectID to its property by
        /// ManagedProperty.Name. It then loads each relationship from its join table into a
        /// ManagedCollection of the target type and hands both dictionaries to FaultFired.
        /// </summary>
        protected void FireFaultForObject<T>(T managedObject) where T : IManagedObject {
            lock (PersistanceLock) {
                string tableName = managedObject.GetType().GetTableName();

                if (string.IsNullOrEmpty(tableName)) {
                    throw new InternalInconsistencyException(managedObject.GetType(), "Table name could not be determined");
                }

                Dictionary<string, object> propertyValues = new Dictionary<string, object>();
                Dictionary<string, ManagedObjectCollection> collections = new Dictionary<string, ManagedObjectCollection>();

                // First get all properties and values

                string queryString = string.Format("SELECT * FROM {0} WHERE ObjectID = @ObjectID LIMIT 1", tableName);

                using (SqliteCommand command = new SqliteCommand(queryString, Connection)) {
                    command.Parameters.Add(new SqliteParameter("@ObjectID", managedObject.ObjectID));

                    using (SqliteDataReader reader = command.ExecuteReader()) {
                        Dictionary<PropertyInfo, ManagedProperty> properties = managedObject.GetType().GetEntityProperties();

                        // LIMIT 1 makes this loop run at most once. When no row exists,
                        // propertyValues stays empty but relationships below are still read.
                        while (reader.Read()) {
                            for (int fieldIndex = 0; fieldIndex < reader.FieldCount; fieldIndex++) {
                                string fieldName = reader.GetName(fieldIndex);

                                if (fieldName != "ObjectID") {
                                    // Find property

                                    PropertyInfo propInfo = null;
                                    ManagedProperty managedProperty = null;

                                    // Linear search by ManagedProperty.Name. A column with no
                                    // matching property leaves both variables null, which only
                                    // matters when the column holds a value.
                                    foreach (PropertyInfo info in properties.Keys) {
                                        ManagedProperty prop = properties[info];

                                        if (prop.Name == fieldName) {
                                            propInfo = info;
                                            managedProperty = prop;

                                            break;
                                        }
                                    }

                                    // NULL columns are left out of propertyValues entirely, so
                                    // FaultFired sees no entry for them rather than a null value.
                                    // An unknown column that holds NULL is passed over without
                                    // error.
                                    if (!reader.IsDBNull(fieldIndex)) {
                                        if (managedProperty != null && propInfo != null) {
                                            // int, bool, float and double use the reader's typed
                                            // getters; string and DateTime take the provider's
                                            // value as is. Any other property type throws
                                            // InvalidFieldTypeException for that property.
                                            if (propInfo.PropertyType == typeof(int)) {
                                                propertyValues[managedProperty.Name] = reader.GetInt32(fieldIndex);
                                            }
                                            else if (propInfo.PropertyType == typeof(bool)) {
                                                propertyValues[managedProperty.Name] = reader.GetBoolean(fieldIndex);
                                            }
                                            else if (propInfo.PropertyType == typeof(string)) {
                                                propertyValues[managedProperty.Name] = reader.GetValue(fieldIndex);
                                            }
                                            else if (propInfo.PropertyType == typeof(float)) {
                                                propertyValues[managedProperty.Name] = reader.GetFloat(fieldIndex);
                                            }
                                            else if (propInfo.PropertyType == typeof(double)) {
                                                propertyValues[managedProperty.Name] = reader.GetDouble(fieldIndex);
                                            }
                                            else if (propInfo.PropertyType == typeof(System.DateTime)) {
                                                propertyValues[managedProperty.Name] = reader.GetValue(fieldIndex);
                                            }
                                            else {
                                                throw new InvalidFieldTypeException(propInfo.PropertyType, managedProperty.Name);
                                            }
                                        }
                                        else {
                                            throw new InternalInconsistencyException(managedObject.GetType(), "Property could not be found for column " + fieldName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Now fetch all relationships

                Dictionary<PropertyInfo, ManagedRelationship> relationships = managedObject.GetType().GetEntityRelationships();

                foreach (PropertyInfo info in relationships.Keys) {
                    ManagedRelationship relationship = relationships[info];

                    IEnumerable<IManagedObject> collectionObjects = FetchObjectsForRelationship(managedObject, relationship, managedObject.Context);
                    // Builds ManagedCollection<Target> by reflection because the target type is
                    // only known at run time. The generic type needs a constructor taking the
                    // relationship name, the owner and the fetched objects.
                    ManagedObjectCollection managedCollection = (ManagedObjectCollection)System.Activator.CreateInstance(typeof(ManagedCollection<>).MakeGenericType(relationship.Target), relationship.Name, managedObject, collectionObjects);

                    collections[relationship.Name] = managedCollection;
                }

                // All done, notify
                managedObject.FaultFired(this, propertyValues, collections);
            }
        }
        
        /// <summary>
        /// For a new object, builds one INSERT with ObjectID plus every entry in UpdatedProperties,
        /// then the join-table commands for each changed relationship, then calls ChangesPersisted.
        /// An object that is not new goes to UpdateObject instead, and because UpdateObject sends
        /// new objects back here, only one branch builds commands.
        /// </summary>
        protected IEnumerable<SqliteCommand> InsertObject<T>(T managedObject) where T : IManagedObject {
            lock (PersistanceLock) {
                List<SqliteCommand> commands = new List<SqliteCommand>();

                if (managedObject.IsNew) {
                    // Build an insert command
                    string tableName = managedObject.GetType().GetTableName();

                    if (string.IsNullOrEmpty(tableName)) {
                        throw new InternalInconsistencyException(managedObject.GetType(), "Table name could not be determined");
                    }

                    Dictionary<string, object> keyValues = new Dictionary<string, object>();
                    keyValues["ObjectID"] = managedObject.ObjectID;

                    // Update inserted attributes

                    List<string> allFields = new List<string>();
                    IReadOnlyDictionary<string, object> updatedProperties = managedObject.UpdatedProperties;

                    allFields.Add("@ObjectID");

                    foreach (string key in updatedProperties.Keys) {
                        allFields.Add(string.Format("@{0}", key));
                        keyValues[key] = updatedProperties[key];
                    }

                    // Column names come from keyValues and placeholders from allFields. Both start
                    // with ObjectID and then take the updated keys in the same loop, so the two
                    // lists line up while keyValues yields keys in the order they were added. For
                    // example, ID "a1" with Name and Age updated gives "INSERT INTO T (ObjectID,
                    // Name, Age) VALUES (@ObjectID, @Name, @Age)".
                    string columnNames = string.Join(", ", keyValues.Keys);
                    string values = string.Join(", ", allFields);

                    string queryString = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, columnNames, values);
                    SqliteCommand databaseCommand = new SqliteCommand(queryString, Connection);

                    foreach (string key in keyValues.Keys) {
                        databaseCommand.Parameters.Add(new SqliteParameter(string.Format("@{0}", key), keyValues[key]));
                    }

                    commands.Add(databaseCommand);

                    // Update relationships

                    IReadOnlyDictionary<string, ManagedObjectCollection> updatedRelationships = managedObject.UpdatedRelationships;

                    foreach (string name in updatedRelationships.Keys) {
                        // Each changed relationship name must be declared on the type; otherwise
                        // AttributeMissingException stops the build and no commands from this
                        // object reach the caller.
                        ManagedRelationship relationship = managedObject.GetType().GetEntityRelationship(name);

                        if (relationship == null) {
                            throw new AttributeMissingException<ManagedRelationship>(name, managedObject.GetType());
                        }

                        commands.AddRange(PersistRelationship(managedObject, relationship, updatedRelationships[name]));
                    }

                    // Marks the object persisted while its commands are only built; they run later
                    // in the caller's transaction.
                    managedObject.ChangesPersisted(this);
                }
                else {
                    commands.AddRange(UpdateObject<T>(managedObject));
                }

                return commands;
            }
        }


        /// <summary>
        /// Builds commands only for stored objects with HasChanges: an UPDATE covering just the
        /// changed properties, plus join-row commands for changed relationship members. Stored
        /// objects without changes yield an empty list and are not marked persisted.
        /// </summary>
        protected IEnumerable<SqliteCommand> UpdateObject<T>(T managedObject) where T : IManagedObject {
            lock (PersistanceLock) {
                List<SqliteCommand> commands = new List<SqliteCommand>();

                if (!managedObject.IsNew) {
                    if (managedObject.HasChanges) {
                        if (managedObject.UpdatedProperties != null && managedObject.UpdatedProperties.Count > 0) {
                            // Build an update command
                            string tableName = managedObject.GetType().GetTableName();

                            if (string.IsNullOrEmpty(tableName)) {
                                throw new InternalInconsistencyException(managedObject.GetType(), "Table name could not be determined");
                            }

                            IReadOnlyDictionary<string, object> updatedProperties = managedObject.UpdatedProperties;
                            List<string> updatedValues = new List<string>();

                            foreach (string key in updatedProperties.Keys) {
                                // Example: UpdatedProperties with Name and Age gives "UPDATE T SET
                                // Name = @Name, Age = @Age WHERE ObjectID = @ObjectID", with
                                // ObjectID bound last.
                                updatedValues.Add(string.Format("{0} = @{1}", key, key));
                            }

                            string values = string.Join(", ", updatedValues);

                            string queryString = string.Format("UPDATE {0} SET {1} WHERE ObjectID = @ObjectID", tableName, values);
                            SqliteCommand databaseCommand = new SqliteCommand(queryString, Connection);

                            foreach (string key in updatedProperties.Keys) {
                                databaseCommand.Parameters.Add(new SqliteParameter(string.Format("@{0}", key), updatedProperties[key]));
                            }

                            databaseCommand.Parameters.Add(new SqliteParameter("@ObjectID", managedObject.ObjectID));

                            commands.Add(databaseCommand);
                        }

                        if (managedObject.UpdatedRelationships != null && managedObject.UpdatedRelationships.Count > 0) {
                            // Update relationships

                            IReadOnlyDictionary<string, ManagedObjectCollection> updatedRelationships = managedObject.UpdatedRelationships;

                            foreach (string name in updatedRelationships.Keys) {
                                ManagedRelationship relationship = managedObject.GetType().GetEntityRelationship(name);

                                if (relationship == null) {
                                    throw new AttributeMissingException<ManagedRelationship>(name, managedObject.GetType());
                                }

                                commands.AddRange(PersistRelationship(managedObject, relationship, updatedRelationships[name]));
                            }
                        }

                        // Called whenever HasChanges was true, even if both change dictionaries
                        // turned out null or empty and no command was built.
                        managedObject.ChangesPersisted(this);
                    }
                }
                else {
                    commands.AddRange(InsertObject<T>(managedObject));
                }

                return commands;
            }
        }

        /// <summary>
        /// Builds a DELETE for a stored object's row. For each relationship, it then either deletes
        /// the related objects when the rule is Cascade or removes the join row, and tells each
        /// loaded related object's inverse collection that this object is gone. New objects get no
        /// row DELETE, but their relationships are still handled. _deletingObjects holds the
        /// objects on the current recursion path, so a cascade that leads back to one of them
        /// returns no commands and the recursion ends.
        /// </summary>
        protected IEnumerable<SqliteCommand> DeleteObject<T>(T managedObject) where T : IManagedObject {
            lock (PersistanceLock) {
                List<SqliteCommand> commands = new List<SqliteCommand>();

                if (!_deletingObjects.Contains(managedObject)) {
                    _deletingObjects.Add(managedObject);

                    if (!managedObject.IsNew) {
                        // Build a delete command
                        string tableName = managedObject.GetType().GetTableName();

                        if (string.IsNullOrEmpty(tableName)) {
                            throw new InternalInconsistencyException(managedObject.GetType(), "Table name could not be determined");
                        }

                        string queryString = string.Format("DELETE FROM {0} WHERE ObjectID = @ObjectID", tableName);
                        SqliteCommand databaseCommand = new SqliteCommand(queryString, Connection);

                        databaseCommand.Parameters.Add(new SqliteParameter("@ObjectID", managedObject.ObjectID));
                        commands.Add(databaseCommand);
                    }

                    // Remove relationships

                    Dictionary<PropertyInfo, ManagedRelationship> relationships = managedObject.GetType().GetEntityRelationships();

                    foreach (PropertyInfo info in relationships.Keys) {
                        ManagedRelationship relationship = relationships[info];

                        IEnumerable<IManagedObject> collectionObjects = null;

                        // A fault has not loaded its collections, so its related objects come from
                        // the join table; a loaded object uses its in-memory collection, copied
                        // into a list.
                        if (managedObject.IsFault) {
                            collectionObjects = FetchObjectsForRelationship(managedObject, relationship, managedObject.Context);
                        }
                        else {
                            ManagedObjectCollection collection = managedObject.GetCollectionForRelationship(relationship);

                            collectionObjects = new List<IManagedObject>(collection);
                        }

                        if (collectionObjects != null) {
                            foreach (IManagedObject collectionObject in collectionObjects) {
                                if (relationship.DeleteRule == DeleteRule.Cascade) {
                                    // The cascaded object's own DeleteObject call visits its
                                    // inverse relationship back to this object. Since this object
                                    // is already in _deletingObjects, a non-Cascade inverse rule
                                    // builds the join-row DELETE there.
                                    commands.AddRange(DeleteObject(collectionObject));
                                }
                                else {
                                    commands.Add(RemoveRelationship(managedObject, collectionObject, relationship));
                                }

                                if (!collectionObject.IsFault) {
                                    ManagedRelationship inverseRelationship = relationship.InverseRelationship;

                                    if (inverseRelationship == null) {
                                        // A loaded related object needs the inverse relationship
                                        // to find the collection to update, so a missing inverse
                                        // stops the delete.
                                        throw new AttributeMissingException<ManagedRelationship>(relationship.Inverse, collectionObject.GetType());
                                    }

                                    ManagedObjectCollection collection = collectionObject.GetCollectionForRelationship(inverseRelationship);

                                    collection.DidRemoveObject(this, managedObject);
                                }
                            }
                        }
                    }

                    // Removed once this object's commands are built, so a later, separate delete
                    // of the same object is not blocked.
                    _deletingObjects.Remove(managedObject);
                }

                return commands;
            }
        }

        /// <summary>
        /// Each inserted child gets an INSERT OR IGNORE join row and each removed child a DELETE,
        /// with all inserts first. A child in both lists therefore ends up removed once the
        /// commands run in order.
        /// </summary>
        protected IEnumerable<SqliteCommand> PersistRelationship(IManagedObject managedObject, ManagedRelationship relationship, ManagedObjectCollection collection) {
            lock (PersistanceLock) {
                if (managedObject == null) throw new System.ArgumentNullException("managedObject");
                if (relationship == null) throw new System.ArgumentNullException("relationship");
                if (collection == null) throw new System.ArgumentNullException("collection");

                List<SqliteCommand> commands = new List<SqliteCommand>();

                // Add new children

                foreach (IManagedObject child in collection.InsertedObjects) {
                    commands.Add(InsertRelationship(managedObject, child, relationship));
                }

                // Remove deleted children

                foreach (IManagedObject child in collection.RemovedObjects) {
                    commands.Add(RemoveRelationship(managedObject, child, relationship));
                }

                return commands;
            }
        }

        /// <summary>
        /// The parent ID goes into the column named from the parent type and relationship, and the
        /// child ID into the column named from the target type and inverse. OR IGNORE lets an
        /// already stored pair, which has the same RelationshipID primary key, pass without error.
        /// </summary>
        protected SqliteCommand InsertRelationship(IManagedObject parent, IManagedObject child, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                string tableName = GetTableNameForRelationship(parent.GetType(), relationship);
                string parentColumnName = GetColumnNameForRelationship(parent.GetType(), relationship);
                string childColumnName = GetInverseColumnNameForRelationship(relationship);

                string relationshipID = GetRelationshipID(parent, child, relationship);

                string queryString = string.Format("INSERT OR IGNORE INTO {0} (RelationshipID, {1}, {2}) VALUES (@RelationshipID, @ParentObjectID, @ChildObjectID)", tableName, parentColumnName, childColumnName);

                SqliteCommand command = new SqliteCommand(queryString, Connection);

                command.Parameters.Add(new SqliteParameter("@RelationshipID", relationshipID));
                command.Parameters.Add(new SqliteParameter("@ParentObjectID", parent.ObjectID));
                command.Parameters.Add(new SqliteParameter("@ChildObjectID", child.ObjectID));

                return command;
            }
        }

        /// <summary>
        /// Deletes by RelationshipID alone. Both the ID and the table name come out the same from
        /// either side, so calling this with parent and child swapped along the inverse hits the
        /// same row.
        /// </summary>
        protected SqliteCommand RemoveRelationship(IManagedObject parent, IManagedObject child, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                string tableName = GetTableNameForRelationship(parent.GetType(), relationship);
                string relationshipID = GetRelationshipID(parent, child, relationship);

                string queryString = string.Format("DELETE FROM {0} WHERE RelationshipID = @RelationshipID", tableName);

                SqliteCommand command = new SqliteCommand(queryString, Connection);

                command.Parameters.Add(new SqliteParameter("@RelationshipID", relationshipID));

                return command;
            }
        }

        protected IEnumerable<IManagedObject> FetchObjectsForRelationship<To>(To managedObject, ManagedRelationship relationship, IManagedObjectContext context) where To : IManagedObject {
            lock (PersistanceLock) {
                string tableName = GetTableNameForRelationship(managedObject.GetType(), relationship);
                string parentColumnName = GetColumnNameForRelationship(managedObject.GetType(), relationship);
                string childColumnName = GetInverseColumnNameForRelationship(relationship);

                List<IManagedObject> results = new List<IManagedObject>();

                string queryString = string.Format("SELECT {0} FROM {1} WHERE {2} = @ObjectID", childColumnName, tableName, parentColumnName);

                using (SqliteCommand command = new SqliteCommand(queryString, Connection)) {
                    command.Parameters.Add(new SqliteParameter("@ObjectID", managedObject.ObjectID));

                    using (SqliteDataReader reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            string objectID = reader.GetString(0);

                            IManagedObject child = FetchObject(relationship.Target, objectID, context);

                            if (child != null) {
                                results.Add(child);
                            }
                            else {
                                throw new ObjectNotFoundException(relationship.Target, objectID);
                            }
                        }
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Reads the directory on every access and returns the version of the first *.db file
        /// Directory.GetFiles returns, or null when there is none. The file's name part is not
        /// compared with this store's Name. Directory.GetFiles throws when Location does not exist,
        /// and the constructor calls this outside its try.
        /// </summary>
        protected string ExistingVersion {
            get {
                string[] files = Directory.GetFiles(Location, "*.db");

                foreach (string path in files) {
                    // There should only ever be one for the location
                    return VersionForDatabase(path);
                }

                return null;
            }
        }

        /// <summary>
        /// Used both for the current file and, during migration, for each old and new file name.
        /// </summary>
        protected string DatabasePathForVersion(string version) {
            return Path.Combine(Location, string.Format("{0}-{1}.db", Name, version));
        }

        /// <summary>
        /// The version is the text between the first '-' and the ".db" extension. For example,
        /// "Store-3.db" gives "3" and "Store-3.1.db" gives "3.1". Any parse failure gives null.
        /// </summary>
        protected string VersionForDatabase(string path) {
            // Split('-')[1] takes the text after the first '-' and before any second one, so
            // "My-Store-3.db" yields "Store". A name with no '-' makes index 1 throw, and null is
            // returned.
            try {
                return Path.GetFileNameWithoutExtension(path).Split('-')[1];
            }
            catch (System.Exception) {
                // Failed
                return null;
            }
        }

        /// <summary>
        /// Returns the first migration in array order whose FromVersion equals version, or null
        /// when none does.
        /// </summary>
        protected PersistentStoreMigration MigrationForVersion(string version) {
            foreach (PersistentStoreMigration migration in Migrations) {
                if (migration.FromVersion == version) {
                    return migration;
                }
            }

            return null;
        }

        /// <summary>
        /// Each pass finds the migration that starts at the on-disk version, runs it against that
        /// file, and renames the file to the migration's ToVersion; ExistingVersion is re-read from
        /// disk on every pass. With Store-1.db on disk, Version "3" and migrations from 1 to 2 and
        /// from 2 to 3, the first pass leaves Store-2.db, the second leaves Store-3.db, and the
        /// loop ends. In the constructor this runs before the shared connection is first opened.
        /// </summary>
        protected void PerformMigrations() {
            DebugTimer.Time(Log.Layer.DL, "Performing Database Migrations", delegate {
                lock (PersistanceLock) {
                    while (ExistingVersion != Version) {
                        if (ExistingVersion != null) {
                            PersistentStoreMigration migration = MigrationForVersion(ExistingVersion);

                            if (migration != null) {
                                try {
                                    // The provider works on the file for the old version. The
                                    // rename only happens when PerformMigration returns true;
                                    // false stops the migrations with a MigrationException.
                                    if (migration.PerformMigration(new SQLMigrationProvider(DatabasePathForVersion(ExistingVersion)))) {
                                        File.Move(DatabasePathForVersion(ExistingVersion), DatabasePathForVersion(migration.ToVersion));
                                    }
                                    else {
                                        throw new MigrationException("Migration reported failure");
                                    }
                                }
                                catch (System.Exception ex) {
                                    // Also catches the MigrationException thrown just above, so a
                                    // false result reaches the caller wrapped in a second
                                    // MigrationException naming both versions. Renames from
                                    // earlier passes stay on disk.
                                    throw new MigrationException("Failed to execute migration from version '" + migration.FromVersion + "' to version '" + migration.ToVersion + "'", ex);
                                }
                            }
                            else {
                                throw new MigrationException("Cannot migrate to version '" + Version + "'. No migration found for version '" + ExistingVersion + "'");
                            }
                        }
                        else {
                            throw new MigrationException("No existing version found");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Checks or creates the table for each entity type in Entities order, then that type's
        /// join tables. The first mismatch throws, and later types are not checked.
        /// </summary>
        protected void EnsureDatabaseConsistency() {
            lock (PersistanceLock) {
                foreach (System.Type entity in Entities) {
                    EnsureConsistencyForType(entity);
                }
            }
        }
        
        /// <summary>
        /// Both sides of a relationship map to the same join table name, so whichever type comes
        /// second finds the table already there and only confirms it exists.
        /// </summary>
        protected void EnsureConsistencyForType(System.Type type) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                if (TableExistsForType(type)) {
                    EnsureTableIsConsistentForType(type);
                }
                else {
                    CreateTableForType(type);
                }

                Dictionary<PropertyInfo, ManagedRelationship> relationships = type.GetEntityRelationships();

                foreach (PropertyInfo info in relationships.Keys) {
                    ManagedRelationship relationship = relationships[info];

                    if (TableExistsForRelationship(type, relationship)) {
                        EnsureTableIsConsistentForRelationship(type, relationship);
                    }
                    else {
                        CreateTableForRelationship(type, relationship);
                    }
                }
            }
        }

        protected void EnsureTableIsConsistentForType(System.Type type) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                DataTable table = GetTable(type.GetTableName());

                if (table == null) {
                    throw new ModelInconsistencyException(type, string.Format("table for type {0} not found", type.Name));
                }

                Dictionary<PropertyInfo, ManagedProperty> properties = type.GetEntityProperties();
				int columns = table.Rows.Count - 1; // Exclude ObjectID
				
                if (columns != properties.Count) {
                    throw new ModelInconsistencyException(type, string.Format("column number ({0}) does not match number of properties ({1})", columns, properties.Count));
                }

                foreach (DataRow row in table.Rows) {
                    string columnName = (string)row[1];
                    string columnType = (string)row[2];

                    if (columnName != "ObjectID") {
                        // Check there is a property for this column
                        System.Tuple<PropertyInfo, ManagedProperty> prop = type.GetPropertyForColumn(columnName);

                        if (prop == null) {
                            throw new ModelInconsistencyException(type, string.Format("could not find property definition for column {0}", columnName));
                        }

                        // Check the types match

                        bool typeFound = false;

                        foreach (System.Type sqlFieldType in columnType.GetManagedTypes()) {
                            if (sqlFieldType == prop.Item1.PropertyType) {
                                typeFound = true;
                                break;
                            }
                        }

                        if (!typeFound) {
                            throw new ModelInconsistencyException(type, string.Format("column {0}'s type ({1}) does not match property {2}'s type ({3})", columnName, columnType, prop.Item1.Name, prop.Item1.PropertyType.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only checks that the join table exists; its columns are not compared.
        /// </summary>
        protected void EnsureTableIsConsistentForRelationship(System.Type type, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                if (relationship == null) {
                    throw new System.ArgumentNullException("relationship");
                }

                if (!TableExists(GetTableNameForRelationship(type, relationship))) {
                    throw new ModelInconsistencyException(type, string.Format("table for relationship {0} in type {1} not found", relationship.Name, type.Name));
                }
            }
        }

        /// <summary>
        /// Any failure, including one from GetTableCreationSQL, is rethrown as
        /// InternalInconsistencyException naming the type.
        /// </summary>
        protected void CreateTableForType(System.Type t) {
            lock (PersistanceLock) {
                try {
                    string queryString = t.GetTableCreationSQL();

                    ExecuteSQL(queryString);
                }
                catch (System.Exception exc) {
                    throw new InternalInconsistencyException("Failed to create table for type " + t.Name, exc);
                }
            }
        }

        protected void CreateTableForRelationship(System.Type t, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                try {
                    string queryString = GetCreateTableSQLForRelationship(t, relationship);

                    ExecuteSQL(queryString);
                }
                catch (System.Exception exc) {
                    throw new InternalInconsistencyException("Failed to create table for relationship " + relationship.Name + " for type " + t.Name, exc);
                }
            }
        }

        protected bool TableExistsForRelationship(System.Type type, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                if (relationship == null) {
                    throw new System.ArgumentNullException("relationship");
                }

                return TableExists(GetTableNameForRelationship(type, relationship));
            }
        }

        protected bool TableExistsForType(System.Type type) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                return TableExists(type.GetTableName());
            }
        }

        protected bool TableExists(string tableName) {
            lock (PersistanceLock) {
                if (tableName == null) {
                    throw new System.ArgumentNullException("tableName");
                }

                return GetTable(tableName) != null;
            }
        }

        protected DataTable GetTable(string tableName) {
            lock (PersistanceLock) {
                if (tableName == null) {
                    throw new System.ArgumentNullException("tableName");
                }

                try {
                    string columnFetchString = string.Format("PRAGMA table_info({0})", tableName);

                    using (SqliteCommand fetchCommand = new SqliteCommand(columnFetchString, Connection)) {
                        DataTable schemaTable = new DataTable();

                        using (SqliteDataAdapter adapter = new SqliteDataAdapter(fetchCommand)) {
                            adapter.Fill(schemaTable);
                        }

                        int rowCount = schemaTable.Rows.Count;

                        if (rowCount > 0) {
                            return schemaTable;
                        }
                        // Else there's no schema table here
                    }
                }
                catch (System.Exception) {
                    // No table
                }

                return null;
            }
        }

        /// <summary>
        /// The two column names are sorted so that both sides of the relationship produce the same
        /// table shape. Author with Books targeting Book with inverse Authors gives "CREATE TABLE
        /// Author_Books_Book_Authors (RelationshipID TEXT PRIMARY KEY, Author_Books_ID TEXT,
        /// Book_Authors_ID TEXT)".
        /// </summary>
        protected string GetCreateTableSQLForRelationship(System.Type type, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                if (relationship == null) {
                    throw new System.ArgumentNullException("relationship");
                }

                List<string> columnNames = new List<string>();
                columnNames.Add(GetColumnNameForRelationship(type, relationship));
                columnNames.Add(GetInverseColumnNameForRelationship(relationship));
                columnNames.Sort();

                return string.Format("CREATE TABLE {0} (RelationshipID TEXT PRIMARY KEY, {1} TEXT, {2} TEXT)", GetTableNameForRelationship(type, relationship), columnNames[0], columnNames[1]);
            }
        }

        /// <summary>
        /// Example: type Author and relationship Books give "Author_Books_ID".
        /// </summary>
        protected string GetColumnNameForRelationship(System.Type type, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                return string.Format("{0}_{1}_ID", type.Name, relationship.Name);
            }
        }

        protected string GetInverseColumnNameForRelationship(ManagedRelationship relationship) {
            lock (PersistanceLock) {
                // Example: target Book with inverse Authors gives "Book_Authors_ID", the same name
                // GetColumnNameForRelationship gives from the Book side.
                return string.Format("{0}_{1}_ID", relationship.Target.Name, relationship.InverseRelationship.Name);
            }
        }

        /// <summary>
        /// Orders the pair by the names of the relationship and its inverse, so the ID is the same
        /// from either side. For Author a1 with Books pointing to Book b7 with inverse Authors,
        /// "Authors" sorts first and is not this relationship, so the result is "b7_a1". From the
        /// Book side, parent b7 with Authors sorts first, which also gives "b7_a1".
        /// </summary>
        protected string GetRelationshipID(IManagedObject parent, IManagedObject child, ManagedRelationship relationship) {
            List<ManagedRelationship> relationships = new List<ManagedRelationship>();
            relationships.Add(relationship);
            relationships.Add(relationship.InverseRelationship);

            relationships.Sort((x, y) => x.Name.CompareTo(y.Name));

            if (relationships[0] == relationship) {
                return string.Format("{0}_{1}", parent.ObjectID, child.ObjectID);
            }
            else {
                return string.Format("{0}_{1}", child.ObjectID, parent.ObjectID);
            }
        }

        /// <summary>
        /// Throws InverseRelationshipMissingException when the relationship has no inverse.
        /// Author.Books and Book.Authors give "Author_Books" and "Book_Authors", which are sorted
        /// and joined as "Author_Books_Book_Authors" from either side.
        /// </summary>
        protected string GetTableNameForRelationship(System.Type type, ManagedRelationship relationship) {
            lock (PersistanceLock) {
                if (type == null) {
                    throw new System.ArgumentNullException("type");
                }

                if (relationship == null) {
                    throw new System.ArgumentNullException("relationship");
                }

                ManagedRelationship inverseRelationship = relationship.InverseRelationship;

                if (inverseRelationship == null) {
                    throw new InverseRelationshipMissingException(relationship);
                }

                List<string> tableNames = new List<string>();

                tableNames.Add(string.Format("{0}_{1}", type.Name, relationship.Name));
                tableNames.Add(string.Format("{0}_{1}", relationship.Target.Name, inverseRelationship.Name));
                tableNames.Sort();

                return string.Join("_", tableNames);
            }
        }

        /// <summary>
        /// Runs on the shared connection outside any transaction; the table creation steps of the
        /// consistency check use it.
        /// </summary>
        protected void ExecuteSQL(string sql) {
            lock (PersistanceLock) {
                if (string.IsNullOrEmpty(sql)) {
                    throw new System.ArgumentNullException(sql);
                }

                using (SqliteCommand command = new SqliteCommand(sql, Connection)) {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Null until Connection first opens it, and null again after Reset.
        /// </summary>
        private SqliteConnection _connection;
        private string _location;
        private string _name;
        private string _version;

        /// <summary>
        /// Objects whose DeleteObject call is still building commands; ExecuteDeleteRequest clears
        /// it after each request.
        /// </summary>
        private List<IManagedObject> _deletingObjects = new List<IManagedObject>();
    }
}

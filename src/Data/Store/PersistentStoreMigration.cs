/*
 * Pairs a from and to version with a delegate that records the changes on an
 * IStoreMigrationProvider. PerformMigration runs the delegate and then provider.Perform, and
 * returns that result.
 */
using System;

using Dalvinia.Utils;

namespace Dalvinia.Data.Store
{
    public class PersistentStoreMigration
    {
        public string FromVersion { get; protected set; }
        public string ToVersion { get; protected set; }
        public MigrationDelegate Migration { get; protected set; }

        public delegate void MigrationDelegate(IStoreMigrationProvider provider);

        public PersistentStoreMigration(string fromVersion, string toVersion, MigrationDelegate migration) {
            if(String.IsNullOrEmpty(fromVersion)) throw new ArgumentNullException("fromVersion");
            if(String.IsNullOrEmpty(toVersion)) throw new ArgumentNullException("toVersion");
            if(migration == null) throw new ArgumentNullException("migration");

            FromVersion = fromVersion;
            ToVersion = toVersion;
            Migration = migration;
        }

        /// <summary>
        /// The delegate runs first and provider.Perform second, inside DebugTimer.Time; the bool
        /// that Perform returns is what the caller receives.
        /// </summary>
        public bool PerformMigration(IStoreMigrationProvider provider) {
            if(Migration != null) {
                return DebugTimer.Time(Log.Layer.DL, "Performing database migration " + ToString(), () => {
                    Migration(provider);
                    return provider.Perform();
                });
            } else {
                // With no delegate set, it logs and reports success without touching the provider.
                Log.WriteLine (Log.Layer.DL, "Nothing to do");
                return true;
            }
        }

        public override string ToString ()
        {
            // For example, a migration from "1.0" to "1.1" prints as "[PersistentStoreMigration:
            // 1.0 -> 1.1]", and a subclass shows its own type name.
            return string.Format("[{0}: {1} -> {2}]", this.GetType().Name, FromVersion, ToVersion);
        }
    }
}

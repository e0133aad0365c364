/*
 * Exception type for persistent store migration failures, with message and inner exception
 * constructors.
 */
using System;

namespace Dalvinia.Data.Store {
	public class MigrationException : PersistentStoreException {

		public MigrationException() {
		}

		public MigrationException(string message) : base(message) {
		}

		public MigrationException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}

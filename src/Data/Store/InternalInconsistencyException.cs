/*
 * Exception for a persistent store's internal consistency failures; it can carry the affected Type
 * along with a message or an inner exception.
 */
using System;

namespace Dalvinia.Data.Store {
	public class InternalInconsistencyException : PersistentStoreException {
		/// <summary>
		/// Stays null when one of the constructors that takes no Type is used.
		/// </summary>
		public Type Type { get; protected set; }

		public InternalInconsistencyException() {
		}

		public InternalInconsistencyException(Type type) {
			Type = type;
		}

		public InternalInconsistencyException(Type type, string message) : base(message) {
			Type = type;
		}

		public InternalInconsistencyException(string message) : base(message) {
		}

		public InternalInconsistencyException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}

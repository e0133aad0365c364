/*
 * Declares a filter that runs in memory or renders as SQL with bound parameters.
 */
using Mono.Data.Sqlite;

namespace Dalvinia.Data.Store
{
	public interface IPredicate<in T> where T : IManagedObject
	{
		bool Evaluate(T managedObject);

		void BindParameters(SqliteCommand command);
		string SQLEquivalent { get; }
	}
}

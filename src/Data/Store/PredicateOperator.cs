/*
 * Lists the comparisons a single predicate can make: equality, inequality, ordering.
 */
namespace Dalvinia.Data.Store
{
	public enum PredicateOperator
	{
		Equal,
		NotEqual,
		GreaterThan,
		LessThan
	}
}

/*
 * Names how predicates combine: all must hold (And) or any (Or).
 */
namespace Dalvinia.Data.Store
{
	public enum CompoundPredicateOperator
	{
		And,
		Or
	}
}

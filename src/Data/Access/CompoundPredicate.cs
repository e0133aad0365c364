using Dalvinia.Data.Store;
using Mono.Data.Sqlite;

namespace Dalvinia.Data.Access
{
	/// <summary>
	/// Combines child predicates with AND or OR, both when evaluating in memory and when building
	/// SQL.
	/// </summary>
	public class CompoundPredicate<T> 
		: IPredicate<T>
		where T : IManagedObject
	{
		public static CompoundPredicate<T> And( params IPredicate<T>[] predicates )
		{
			return new CompoundPredicate<T>( CompoundPredicateOperator.And, predicates );
		}

		public static CompoundPredicate<T> And( IPredicate<T> firstPredicate, IPredicate<T> secondPredicate )
		{
			return CompoundPredicate<T>.And( new[] { firstPredicate, secondPredicate } );
		}

		public static CompoundPredicate<T> Or( params IPredicate<T>[] predicates )
		{
			return new CompoundPredicate<T>( CompoundPredicateOperator.Or, predicates );
		}

		public static CompoundPredicate<T> Or( IPredicate<T> firstPredicate, IPredicate<T> secondPredicate )
		{
			return CompoundPredicate<T>.Or( new[] { firstPredicate, secondPredicate } );
		}

		public CompoundPredicate( CompoundPredicateOperator predicateOperator, params IPredicate<T>[] predicates )
		{
			Operator = predicateOperator;
			Predicates = predicates;
		}

		public CompoundPredicateOperator Operator
		{
			get;
			protected set;
		}

		public IPredicate<T>[] Predicates
		{
			get;
			protected set;
		}

		public bool Evaluate( T managedObject )
		{
			// With no children, AND gives true and OR gives false.
			if( Operator == CompoundPredicateOperator.And )
			{
				// If all inner statements are true
				foreach( var predicate in Predicates )
				{
					// Stops at the first false child, so later children are not evaluated.
					if( predicate.Evaluate( managedObject ) == false )
					{
						return false;
					}
				}

				return true;
			}
			else if( Operator == CompoundPredicateOperator.Or )
			{
				// If any inner statements are true
				foreach( var predicate in Predicates )
				{
					if( predicate.Evaluate( managedObject ) == true )
					{
						return true;
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Every child binds its own parameters on the same command, so parameter names must not
		/// clash between children.
		/// </summary>
		public void BindParameters( SqliteCommand command )
		{
			foreach( var p in Predicates )
			{
				p.BindParameters( command );
			}
		}

		public string SQLEquivalent
		{
			get
			{
				// Each child is wrapped in parentheses, so an OR nested inside an AND keeps its
				// grouping; for example " (a) AND ( (b) OR (c))".
				var s = "";

				foreach( var p in Predicates )
				{
					var op = "";

					// The joining operator is added only after the first term; the output carries
					// a leading space, as in " (x IS @p1) AND (y > @p2)".
					if( string.IsNullOrEmpty( s ) == false )
					{
						if( Operator == CompoundPredicateOperator.And )
						{
							op = "AND ";
						}
						else if( Operator == CompoundPredicateOperator.Or )
						{
							op = "OR ";
						}
					}

					s += string.Format( " {0}({1})", op, p.SQLEquivalent );
				}

				return s;
			}
		}
	}
}

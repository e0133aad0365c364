/*
 * Builds a single comparison on one managed property that can be tested in memory through
 * Evaluate, or in SQL through SQLEquivalent together with BindParameters. Both must be used on the
 * same command so the placeholder in the text gets its value. The static helpers look up the
 * ManagedProperty attribute by name on the managed type and pass it to the constructor with the
 * chosen operator. A null value turns the SQL into a literal NULL test, and then no parameter is
 * bound.
 */
using System;
using Dalvinia.Data.Store;
using Mono.Data.Sqlite;

namespace Dalvinia.Data.Access
{
	public class Predicate<To,Tv> : IPredicate<To>
		where To : IManagedObject
	{
		/// <summary>
		/// This yields a null test only when Tv is a reference or nullable type, whose default is
		/// null; for a plain value type the default is compared as an ordinary value.
		/// </summary>
		public static Predicate<To,Tv> IsNull( string propertyName )
		{
			var attr = typeof( To ).GetEntityAttribute<ManagedProperty>( propertyName );

			return new Predicate<To, Tv>( attr, PredicateOperator.Equal, default( Tv ) );
		}

		public static Predicate<To,Tv> IsNotNull( string propertyName )
		{
			var attr = typeof( To ).GetEntityAttribute<ManagedProperty>( propertyName );

			return new Predicate<To, Tv>( attr, PredicateOperator.NotEqual, default( Tv ) );
		}

		public static Predicate<To,Tv> Equal( string propertyName, Tv value )
		{
			var attr = typeof( To ).GetEntityAttribute<ManagedProperty>( propertyName );

			return new Predicate<To, Tv>( attr, PredicateOperator.Equal, value );			
		}

		public static Predicate<To,Tv> NotEqual( string propertyName, Tv value )
		{
			var attr = typeof( To ).GetEntityAttribute<ManagedProperty>( propertyName );

			return new Predicate<To, Tv>( attr, PredicateOperator.NotEqual, value );			
		}

		public static Predicate<To,Tv> IsGreaterThan( string propertyName, Tv value )
		{
			var attr = typeof( To ).GetEntityAttribute<ManagedProperty>( propertyName );

			return new Predicate<To, Tv>( attr, PredicateOperator.GreaterThan, value );			
		}

		public static Predicate<To,Tv> IsLessThan( string propertyName, Tv value )
		{
			var attr = typeof( To ).GetEntityAttribute<ManagedProperty>( propertyName );

			return new Predicate<To, Tv>( attr, PredicateOperator.LessThan, value );			
		}		

		public Predicate( ManagedProperty property, PredicateOperator predicateOperator, Tv value )
		{
			Property = property;
			Operator = predicateOperator;
			Value = value;
			// Numbered per predicate, so two predicates on one property in a compound bind apart.
			ParameterName = string.Format( "@p{0}", System.Threading.Interlocked.Increment( ref _parameterCount ) );
		}

		/// <summary>
		/// The constructor increments this atomically. Because it is a static field of a generic
		/// class, each closed Predicate&lt;To,Tv&gt; type keeps its own counter.
		/// </summary>
		static int _parameterCount;

		public ManagedProperty Property
		{
			get;
			protected set;
		}

		public PredicateOperator Operator
		{
			get;
			protected set;
		}

		public string ParameterName
		{
			get;
			protected set;
		}

		public Tv Value
		{
			get;
			protected set;
		}

		/// <summary>
		/// Each branch reads the property through GetValue and applies its operator; an operator
		/// outside the four handled gives false.
		/// </summary>
		public bool Evaluate( To managedObject )
		{			
			if( Operator == PredicateOperator.Equal )
			{
				var v = managedObject.GetValue<Tv>( Property );

				// object.Equals treats two nulls as equal, so a null Value matches a null property
				// value, as IS NULL does in SQL.
				return object.Equals( v, Value );				
			}
			else if( Operator == PredicateOperator.NotEqual )
			{
				var v = managedObject.GetValue<Tv>( Property );

				return !object.Equals( v, Value );
			}
			else if( Operator == PredicateOperator.GreaterThan )
			{
				// For example, a stored 7 against a Value of 5 gives 7.CompareTo(5) > 0, which is
				// true.
				var v = managedObject.GetValue<Tv>( Property );

				// Values that don't implement IComparable, null among them, never satisfy an
				// ordering comparison, nor does a null Value, as with "> NULL" in SQL.
				var comparable = v as IComparable;

				if( comparable != null && Value != null )
				{
					return comparable.CompareTo( Value ) > 0;
				}

				return false;	
			}
			else if( Operator == PredicateOperator.LessThan )
			{
				var v = managedObject.GetValue<Tv>( Property );

				// With a null Value, CompareTo follows the IComparable rule that any instance is
				// greater than null, so the result is false.
				var comparable = v as IComparable;

				if( comparable != null )
				{
					return comparable.CompareTo( Value ) < 0;
				}

				return false;					
			}

			return false;			
		}

		/// <summary>
		/// The parameter name is ParameterName, unique to this predicate, so predicates on one
		/// property inside a compound do not clash.
		/// </summary>
		public void BindParameters( SqliteCommand command )
		{
			// Null values add no parameter because SQLEquivalent writes NULL literally for them;
			// the two must agree, or the command text would name an unbound placeholder.
			if( Value != null )				
			{
				command.Parameters.Add( new SqliteParameter( ParameterName, Value ) );
			}
		}

		public string SQLEquivalent
		{
			get
			{
				// IS and IS NOT compare like = and != in SQLite but also treat two NULLs as equal,
				// matching Evaluate; property name with Value "x" and ParameterName "@p3" gives
				// "name IS @p3".
				if( Operator == PredicateOperator.Equal )
				{					
					if( Value == null )
					{
						return string.Format( "{0} IS NULL", Property.Name );
					}
					else
					{
						return string.Format( "{0} IS {1}", Property.Name, ParameterName );		
					}
				}
				else if( Operator == PredicateOperator.NotEqual )
				{					
					if( Value == null )
					{
						return string.Format( "{0} IS NOT NULL", Property.Name );
					}
					else
					{
						return string.Format( "{0} IS NOT {1}", Property.Name, ParameterName );		
					}
				}
				else if( Operator == PredicateOperator.GreaterThan )
				{
					if( Value == null )
					{
						// A comparison with NULL is never true in SQL, so no row matches, just as
						// Evaluate returns false.
						return string.Format( "{0} > NULL", Property.Name );	
					}
					else
					{
						return string.Format( "{0} > {1}", Property.Name, ParameterName );	
					}					
				}
				else if( Operator == PredicateOperator.LessThan )
				{
					if( Value == null )
					{
						return string.Format( "{0} < NULL", Property.Name );	
					}
					else
					{
						return string.Format( "{0} < {1}", Property.Name, ParameterName );	
					}										
				}

				// Operators other than the four handled produce no SQL text.
				return null;
			}
		}
	}
}

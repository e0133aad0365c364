/*
 * Signals predicate text that cannot be parsed. The message prefixes the description, and the
 * second form also appends "near" and the offending fragment.
 */
using System;

namespace Dalvinia.Data.Access
{
	public class PredicateParseException : Exception
	{
		public PredicateParseException( string description )
			: base( string.Format( "Predicate Parse Exception: {0}", description ) )			
		{
			
		}

		public PredicateParseException( string description, string near )
			: base( string.Format( "Predicate Parse Exception: {0} near {1}", description, near ) )			
		{
			
		}		
	}
}

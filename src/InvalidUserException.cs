/*
 * An exception type that carries just a message to the base Exception.
 */
using System;

namespace Dalvinia
{
	public class InvalidUserException : Exception
	{
		public InvalidUserException(string message)
			: base(message)
		{
		}
	}
}

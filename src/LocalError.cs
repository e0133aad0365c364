using System;
using System.Collections.Generic;

namespace Dalvinia
{
	/// <summary>
	/// An error raised on the device; made from an exception it carries its message and type name.
	/// </summary>
	public class LocalError : IError
	{
		public LocalError()
		{
		}

		public LocalError(Exception exception)
		{
			Message = exception.Message;
			Type = exception.GetType().Name;
		}

		public bool InvalidData { get; private set; }

		public bool NetworkFailure { get; private set; }

		public bool AuthorisationFailure { get; private set; }

		public bool NotFound { get; private set; }

		public Dictionary<string, List<string>> Fields { get; private set; }

		public string Message { get; private set; }

		public string Type { get; private set; }
	}
}

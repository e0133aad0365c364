using System.Collections.Generic;

namespace Dalvinia
{
	public interface IError
	{
		bool InvalidData { get; }

		bool NetworkFailure { get; }

		bool AuthorisationFailure { get; }

		bool NotFound { get; }

		/// <summary>
		/// Messages per field name, for invalid data.
		/// </summary>
		Dictionary<string, List<string>> Fields { get; }

		string Message { get; }

		string Type { get; }
	}
}

/*
 * Reports an outcome as a success flag, a typed value and an error.
 */
namespace Dalvinia
{
	public interface IResult<T>
	{
		bool Success { get; }

		T Result { get; }

		IError Error { get; }
	}
}

namespace Dalvinia
{
	/// <summary>
	/// A result made on the device rather than read from the server.
	/// </summary>
	public class LocalResult<T> : IResult<T>
	{
		public bool Success { get; set; }

		public T Result { get; set; }

		public IError Error { get; set; }
	}
}

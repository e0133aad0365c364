/*
 * Declares an empty class with only a parameterless constructor.
 */
using Dalvinia.Data;

namespace Dalvinia
{
	public class IDalviniaService
	{
		public IDalviniaService()
		{
		}
	}
}

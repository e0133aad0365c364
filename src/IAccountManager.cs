/*
 * Declares asynchronous registration of a User, giving a result that carries it or an error.
 */
using System.Threading.Tasks;
using Dalvinia.Data;

namespace Dalvinia
{
	public interface IAccountManager
	{
		Task<IResult<User>> Register(User user);
	}
}

/*
 * Keeps one shared AccountManager, created lazily on first access, that passes registration
 * requests straight to Dalvinia.Register.
 */
using Dalvinia.Data;
using System.Threading.Tasks;

namespace Dalvinia
{
	public sealed class AccountManager : IAccountManager
	{
        static volatile AccountManager _sharedManager;
        static object _syncRoot = new object();

        /// <summary>
        /// The private constructor leaves SharedManager as the only way to get an instance.
        /// </summary>
        AccountManager()
		{
		}

        public static AccountManager SharedManager 
        {
            get 
            {
                if ( _sharedManager == null )
                {
                    lock( _syncRoot )
                    {
                        // This second check, made under the lock, stops two threads that both saw
                        // null from creating two instances.
                        if ( _sharedManager == null )
                        {
                            _sharedManager = new AccountManager();
                        }
                    }
                }

                return _sharedManager;
            }
        }

        public Task<IResult<User>> Register(User user)
        {
            // Forwards directly to Dalvinia.Register; this class adds no checks of its own.
            return Dalvinia.Register(user);
        }
    }
}

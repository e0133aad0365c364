using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalvinia.Service
{
    /// <summary>
    /// The app's remote settings. The shared instance fetches them from the server's environment
    /// endpoint when first used and calls DidUpdateEnvironment, off the UI thread, once they arrive.
    /// </summary>
    public class DalviniaEnvironmentService
    {
        public enum Identifier
        {
            EndOfLifeIdentifier_Android
        }

        private static readonly Dictionary<Identifier, string> Keys = new Dictionary<Identifier, string>
        {
            { Identifier.EndOfLifeIdentifier_Android, "end_of_life_android" }
        };

        private static readonly Lazy<DalviniaEnvironmentService> _sharedService = new Lazy<DalviniaEnvironmentService>(() =>
        {
            var service = new DalviniaEnvironmentService();
            Task.Run(() => service.Fetch());
            return service;
        });

        public static DalviniaEnvironmentService SharedService
        {
            get { return _sharedService.Value; }
        }

        private readonly object _locker = new object();
        private Dictionary<string, object> _environment = new Dictionary<string, object>();

        public Action<DalviniaEnvironmentService> DidUpdateEnvironment { get; set; }

        /// <summary>
        /// Null until the settings have arrived, or when the server leaves the value unset.
        /// </summary>
        public object Get(Identifier identifier)
        {
            object value;
            lock (_locker)
            {
                return _environment.TryGetValue(Keys[identifier], out value) ? value : null;
            }
        }

        private void Fetch()
        {
            var response = DalviniaService.SendRequest<Dictionary<string, object>>(HttpMethod.Get, "environment");
            if (!response.Success || response.Result == null)
                return;
            lock (_locker)
            {
                _environment = response.Result;
            }
            if (DidUpdateEnvironment != null)
            {
                DidUpdateEnvironment(this);
            }
        }
    }
}

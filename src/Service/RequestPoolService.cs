using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Dalvinia.Data;
using Dalvinia.Utils;
using System.Net.Http;

namespace Dalvinia.Service
{
    /// <summary>
    /// Only the method name string is stored, so a binary-serialized request carries a plain string
    /// and a fresh HttpMethod is rebuilt from it on each read.
    /// </summary>
    [Serializable]
	public class RequestMethod
	{
		public String Method { get; set; }

		public HttpMethod HttpMethod
		{
			get { return new HttpMethod(Method); }
			set { Method = value.Method; }
		}

		public override string ToString()
		{
			return Method;
		}
    }

    /// <summary>
    /// Keeps pending service calls in order, sends them from the front and saves what is left to a
    /// temp file when the app is suspended.
    /// </summary>
    public class RequestPool
    {
        List<ServiceRequest> _requestPool;
		object _poolLocker = new object();
		// Whether a request taken from the pool is still out; the next one waits for it.
		bool _sending;

		public RequestPool()
        {
			lock (_poolLocker)
			{
				// Reloads requests saved at the last suspension; the file is deleted once it has
				// been read.
				_requestPool = Deserialize(FileName);
			}

			Dalvinia.ApplicationSuspended += () =>
			{
				lock (_poolLocker)
				{
					Serialize(_requestPool, FileName);
				}
			};

			// Starts sending anything that was reloaded.
			Next();
        }

        public void Queue(ServiceRequest request)
        {
			lock (_poolLocker)
			{
				_requestPool.Add(request);
			}

			Next();
        }

		/// <summary>
		/// Puts the request back at the front, ahead of those queued behind it. Does not call Next, so
		/// sending stops here until Queue is called or a new pool starts.
		/// </summary>
		void Requeue(ServiceRequest request)
		{
			lock (_poolLocker)
			{
				_requestPool.Insert(0, request);
				_sending = false;
			}
		}

		/// <summary>
		/// Lets the next request out once this one is done.
		/// </summary>
		void Sent()
		{
			lock (_poolLocker)
			{
				_sending = false;
			}

			Next();
		}

        ServiceRequest Dequeue()
        {
            try
            {
				lock (_poolLocker)
				{
					// Taken from the front, one at a time, so requests go out in the order they were
					// queued; null means the pool is empty or a request is still out.
					if (!_sending && _requestPool.Count > 0)
					{
						var request = _requestPool[0];
						_requestPool.RemoveAt(0);
						_sending = true;
						return request;
					}
					else
					{
						return null;
					}
				}
            }
            catch (Exception ex)
            {
				Xamarin.Insights.Report(ex);
				Log.WriteLine(Log.Layer.SAL, "Failed to dequeue request: {0}", ex);
                return null;
            }
        }

		static string FileName
		{
			get
			{
				return Path.Combine(Path.GetTempPath(), "RequestPool");
			}
		}

        internal void Next()
        {
			// Requests wait for the user's token: those reloaded at start come before the stored user does,
			// and the token's setter calls this again.
			if (DalviniaService.AuthenticationToken == null)
				return;

			var request = Dequeue();

			if (request != null)
			{
				Task.Run(() =>
				{

					try
					{
						Log.WriteLine(Log.Layer.SAL, "RequestPool: Attempting Request: {0} {1}", request.Method, request.Endpoint);
						var response = DalviniaService.Send<object>(request.Method.HttpMethod, request.Endpoint, request.QueryStringParameters, request.RequestHeaders, request.Body, request.IgnoreAuthenticationToken);

						// A request that reached the server but failed is dropped and not retried;
						// only network failures go back into the pool.
						if (response.Success == false)
						{
							if (response.Error.NetworkFailure)
							{
                                Log.WriteLine(Log.Layer.SAL, "RequestPool: Request failed due to a network error! Requeing...");
								Requeue(request);
							}
							else
							{
								Log.WriteLine(Log.Layer.SAL, "RequestPool: Request went through, but failed with error: {0}", response.Error);
								Sent();
							}
						}
						else
						{
							Log.WriteLine(Log.Layer.SAL, "RequestPool: Request Succeeded!");
							Sent();
						}
					}
					catch (TaskCanceledException)
					{
						Requeue(request);
						Log.WriteLine(Log.Layer.SAL, "RequestPool: The task was cancelled. Requeing the request...");
					}
					catch (Exception ex)
					{
						Requeue(request);
						Xamarin.Insights.Report(ex);
						Log.WriteLine(Log.Layer.SAL, "RequestPool: Failed to execute request: {0}", ex);
					}
				}).ContinueWith(task =>
				{
					var ex = task.Exception;
					if (ex != null)
					{
                        Requeue(request);
						Xamarin.Insights.Report(ex);
						Log.WriteLine(Log.Layer.SAL, "RequestPool: Failed to execute request: {0}", ex);
					}
				});
			}
		}

		/// <summary>
		/// This runtime marks neither NameValueCollection serializable, nor Type and the store's entities,
		/// which the formatter describes even for the members a request leaves null.
		/// </summary>
		static SurrogateSelector Surrogates
		{
			get
			{
				var selector = new SurrogateSelector();
				var context = new StreamingContext(StreamingContextStates.All);
				selector.AddSurrogate(typeof(NameValueCollection), context, new NameValueCollectionSurrogate());
				foreach (var type in new[] { typeof(Type), typeof(Category), typeof(Dictionary<Question, Answer>) })
					selector.AddSurrogate(type, context, new EmptySurrogate());
				return selector;
			}
		}

		/// <summary>
		/// Saves a NameValueCollection, which this runtime can neither save nor read back, as itself holding the
		/// keys and the value Send reads for each; it reads back as a new collection of them.
		/// </summary>
		[Serializable]
		sealed class NameValueCollectionSurrogate : ISerializationSurrogate, IObjectReference
		{
			string[] _keys, _values;

			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
				var collection = (NameValueCollection)obj;
				info.SetType(typeof(NameValueCollectionSurrogate));
				info.AddValue("_keys", collection.AllKeys);
				info.AddValue("_values", Array.ConvertAll(collection.AllKeys, key => collection[key]));
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				// Not called: the file holds this type, not the collection.
				return null;
			}

			public object GetRealObject(StreamingContext context)
			{
				var collection = new NameValueCollection();
				for (int i = 0; i < _keys.Length; i++)
					collection.Add(_keys[i], _values[i]);
				return collection;
			}
		}

		/// <summary>
		/// Saves nothing and reads back a new empty object, for what a request holds but never sends: its Type
		/// and a learned topic's Category (both null), and a quiz form's questions and answers (it sends their ids).
		/// </summary>
		sealed class EmptySurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				return Activator.CreateInstance(obj.GetType());
			}
		}

        static void Serialize(List<ServiceRequest> requestPool, String filePath)
        {
			// An empty pool removes the old file so stale requests are not reloaded next time.
			if(requestPool.Count > 0)
			{
				try
				{
					IFormatter formatter = new BinaryFormatter { SurrogateSelector = Surrogates };
					using (Stream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						formatter.Serialize(fileStream, requestPool);
					}
					Log.WriteLine(Log.Layer.SAL, "RequestPool: Serialized to file: {0}", filePath);
				}
				catch (Exception ex)
				{
					Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "RequestPool: Error during serialization: {0}", ex);
				}
			}
			else
			{
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}
			}
        }

        static List<ServiceRequest> Deserialize(String filePath)
        {
            List<ServiceRequest> requests = null;

			if(File.Exists(filePath))
			{
				try
				{
					IFormatter formatter = new BinaryFormatter { SurrogateSelector = Surrogates };
					using (Stream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
					{
						requests = (List<ServiceRequest>)formatter.Deserialize(fileStream);
					}
					// This only runs after a successful read, so a file that fails to load is
					// kept.
					File.Delete(filePath);
					Log.WriteLine(Log.Layer.SAL, "RequestPool: Deserialized from file: {0}", filePath);
				}
				catch (Exception ex)
				{
					Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "RequestPool: Error during deserialization: {0}", ex);
				}
			}

            // Callers always get a list, never null.
            if(requests == null)
            {
                //We either had errors during de-serialization, or it the process didn't deserialize any requests.
                requests = new List<ServiceRequest>();
            }

            return requests;
        }
    }
}

/*
 * Wraps a JSON REST API behind static, blocking calls. Public methods build a path from attributes
 * on the model type: ServiceResource gives the path, ServiceParameter gives fixed query items, and
 * ServiceObject gives the key the body is wrapped under. They pass that path to SendRequest, which
 * times Send and turns any exception that escapes it into a failed ServiceResponse. Send builds
 * its own HttpClient, adds the shared token under the lock, waits for the reply and maps status
 * codes and error bodies onto a ServiceError. Calls whose reply is not used go through Queue into
 * the shared RequestPool, which is advanced each time AuthenticationToken is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Dalvinia.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Void = Java.Lang.Void;

namespace Dalvinia.Service
{
    /// <summary>
    /// All state here is static, so every caller and thread shares one token, one pool and one
    /// EntityProvider.
    /// </summary>
    public static class DalviniaService
    {
        /// <summary>
        /// Guards writes to _authenticationToken, Send's read of it while building headers, and the
        /// lazy creation of _entityProvider.
        /// </summary>
        private static object _locker;

        /// <summary>
        /// Sent as the X-ACCESS-TOKEN header; while it is null, requests go out without that
        /// header.
        /// </summary>
        private static string _authenticationToken;

        /// <summary>
        /// Built on first use of EntityProvider and then reused for every parsed reply.
        /// </summary>
        private static EntityProvider _entityProvider;
        /// <summary>
        /// Receives every request made through Queue; the AuthenticationToken setter moves it on.
        /// </summary>
        private static RequestPool _requestPool;

        /// <summary>
        /// Runs once, before any member is first used. The base URL it logs is the one read at that
        /// moment, while BaseURL itself reads the environment again on every call.
        /// </summary>
        static DalviniaService()
        {
            _locker = new object();
            _requestPool = new RequestPool();
            Log.WriteLine(Log.Layer.SAL, "Using: {0}", BaseURL);
        }

        /// <summary>
        /// The null check and the creation both run under the lock, so threads that race here all
        /// get the same instance.
        /// </summary>
        public static EntityProvider EntityProvider
        {
            get
            {
                lock (_locker)
                {
                    if (_entityProvider == null)
                    {
                        _entityProvider = new EntityProvider();
                    }
                    return _entityProvider;
                }
            }
        }

        /// <summary>
        /// Returns Production as coded, so CurrentEnvironmentName and BaseURL take their Production
        /// branches.
        /// </summary>
        public static DalviniaService.Environment CurrentEnvironment
        {
            get
            {
                return DalviniaService.Environment.Production;
            }
        }

        public static string CurrentEnvironmentName
        {
            get
            {
                if (CurrentEnvironment == DalviniaService.Environment.Staging)
                    return "Staging";
                else if (CurrentEnvironment == DalviniaService.Environment.Production)
                    return "Production";
                return "Unknown";
            }
        }

        /// <summary>
        /// An empty variable counts as unset. Every Send without an explicit baseURL reads this
        /// property, so a changed variable takes effect on the next call.
        /// </summary>
        public static string BaseURL
        {
            get
            {
                // DALVINIA_API_URL (ending in "/") points the app at another server, e.g. stubs/Server.
                string url = System.Environment.GetEnvironmentVariable("DALVINIA_API_URL");
                if (!string.IsNullOrEmpty(url))
                    return url;
                if (CurrentEnvironment == DalviniaService.Environment.Staging)
                    return "https://staging.revision-api.example/api/v4/";
                return "https://api.revision-api.example/api/v4/";
            }
        }

        public static string AuthenticationToken
        {
            get
            {
                return _authenticationToken;
            }
            set
            {
                // The write is made under the lock, so Send, which reads the token under the same
                // lock, sees either the old value or the new one. Next runs after the lock is
                // released, so queued sends that need the lock do not wait on this setter.
                lock (_locker)
                {
                    _authenticationToken = value;
                    // Only whether a token is present goes to the log, not its value.
                    Log.WriteLine(Log.Layer.AL, "Authentication Token: {0}", _authenticationToken != null ? "set" : "none");
                }
                // Sends what waited in the pool for a token.
                _requestPool.Next();
            }
        }

        /// <summary>
        /// True when the type carries ServiceResource, the same attribute EndPoint reads for the
        /// path.
        /// </summary>
        public static bool IsRemoteModelType(Type t)
        {
            return Attribute.GetCustomAttribute(t, typeof(ServiceResource)) != null;
        }

        /// <summary>
        /// False when the attribute is missing; otherwise the attribute's AutoRefresh flag decides.
        /// </summary>
        public static bool IsAutoRefreshModelType(Type t)
        {
            ServiceResource resourceAttribute = (ServiceResource)Attribute.GetCustomAttribute(t, typeof(ServiceResource));
            return resourceAttribute != null && resourceAttribute.AutoRefresh;
        }

        /// <summary>
        /// Fetches the type's whole collection. Passing an etag adds If-None-Match, so an unchanged
        /// collection comes back as 304 with Success still true.
        /// </summary>
        public static ServiceResponse<List<T>> GetModels<T>(string etag = null) where T : IEntity, new()
        {
            return Get<List<T>>(EndPoint<T>(), etag, QueryParameters<T>());
        }

        /// <summary>
        /// A blank id fails at once and sends nothing. The path is the resource name, a slash and
        /// the id; for example, resource 'products' and id '7' give 'products/7'. contextProvider
        /// goes through to the EntityMaker used for parsing.
        /// </summary>
        public static ServiceResponse<T> GetModel<T>(string id, string etag = null, Func<object> contextProvider = null) where T : IEntity, new()
        {
            if (string.IsNullOrWhiteSpace(id))
                return new ServiceResponse<T> { Success = false };
            return Get<T>(EndPoint<T>() + "/" + id, etag, QueryParameters<T>(), null, contextProvider);
        }

        /// <summary>
        /// A null model fails without a request. Otherwise FormBody wraps the model under its
        /// ServiceObject name to form the body.
        /// </summary>
        public static ServiceResponse<T> CreateModel<T>(T model) where T : IEntity, new()
        {
            if (model == null)
                return new ServiceResponse<T> { Success = false };
            return Post<T>(EndPoint<T>(), FormBody(model), QueryParameters<T>());
        }

        /// <summary>
        /// The model's Id picks the path, and the wrapped model is sent as the body.
        /// </summary>
        public static ServiceResponse<T> UpdateModel<T>(T model) where T : IEntity, new()
        {
            if (model == null)
                return new ServiceResponse<T> { Success = false };
            return Put<T>(EndPoint<T>() + "/" + model.Id, FormBody(model), QueryParameters<T>());
        }

        public static ServiceResponse<T> DeleteModel<T>(string id) where T : IEntity, new()
        {
            if (string.IsNullOrWhiteSpace(id))
                return new ServiceResponse<T> { Success = false };
            return Delete<T>(EndPoint<T>() + "/" + id, QueryParameters<T>());
        }

        /// <summary>
        /// A blank email or password fails before any request. The reply is parsed as a User, and
        /// this method does not set AuthenticationToken from it.
        /// </summary>
        public static ServiceResponse<User> Login(string email, string password)
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
                return new ServiceResponse<User> { Success = false };

            var body = new Dictionary<string, string>()
            {
                { "email", email },
                { "password", password }
            };
            Log.WriteLine(Log.Layer.SAL, "Logging in with email: {0}", email);
            return Post<User>(EndPoint<User>() + "/login", body, QueryParameters<User>());
        }

        /// <summary>
        /// Uses the same login path as Login but sends only the email.
        /// </summary>
        public static ServiceResponse<User> AnonymousLogin(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return new ServiceResponse<User> { Success = false };

            var body = new Dictionary<string, string>()
            {
                { "email", email }
            };
            return Post<User>(EndPoint<User>() + "/login", body, QueryParameters<User>());
        }

        /// <summary>
        /// Posts to the reset path under the user resource without query items; the result type is
        /// Void.
        /// </summary>
        public static ServiceResponse<Void> ResetPassword(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return new ServiceResponse<Void> { Success = false };

            var body = new Dictionary<string, string>()
            {
                { "email", email }
            };
            return Post<Void>(EndPoint<Data.User>() + "/reset", body);
        }

        /// <summary>
        /// Sent synchronously, but the response is dropped, so the caller learns nothing of a
        /// failure. The form is the body as it stands and is not wrapped by FormBody.
        /// </summary>
        public static void UpdateUserQualifications(UserQualificationForm form)
        {
            if (form != null && form.User != null)
            {
                string endpoint = EndPoint<Data.User>() + "/" + form.User.Id;
                SendRequest<UserQualificationForm>(HttpMethod.Put, endpoint, queryStringParameters: QueryParameters<Data.User>(), body: form);
            }
        }

        /// <summary>
        /// Queued rather than sent at once, so it waits in the pool; the token is passed on as
        /// given.
        /// </summary>
        public static void UpdatePushNotificationToken(string token)
        {
            string endpoint = EndPoint<Data.User>() + "/me";
            Queue(HttpMethod.Put, endpoint, body: new UserPushToken { PushToken = token });
        }

        /// <summary>
        /// Same path and body as UpdateUserQualifications, but the parsed user comes back to the
        /// caller.
        /// </summary>
        public static ServiceResponse<Data.User> UpdateUserAvatar(UserAvatarForm form)
        {
            if (form == null || form.User == null)
                return new ServiceResponse<Data.User> { Success = false };

            string endpoint = EndPoint<Data.User>() + "/" + form.User.Id;
            return SendRequest<Data.User>(HttpMethod.Put, endpoint, queryStringParameters: QueryParameters<Data.User>(), body: form);
        }

        /// <summary>
        /// A null form sends nothing; otherwise the form is queued unwrapped against the current
        /// user's path.
        /// </summary>
        public static void MigrateFacebookPassword(FacebookTokenForBusinessMigrationForm form)
        {
            if (form != null)
            {
                string endpoint = EndPoint<Data.User>() + "/me";
                Queue(HttpMethod.Put, endpoint, body: form);
            }
        }

        /// <summary>
        /// Posts a CategoryLearnt wrapped by FormBody. It is queued, so no result comes back.
        /// </summary>
        public static void LearnCategory(Category category)
        {
            if (category != null)
            {
                string endpoint = EndPoint<CategoryLearnt>();
                Queue(HttpMethod.Post, endpoint, QueryParameters<CategoryLearnt>(), null, FormBody(new CategoryLearnt { CategoryId = category.Id }));
            }
        }

        /// <summary>
        /// Unlearning is a PUT on the category's learnt record with Level set to 'none', not a
        /// DELETE.
        /// </summary>
        public static void UnlearnCategory(Category category)
        {
            if (category != null)
            {
                string endpoint = EndPoint<CategoryLearnt>() + "/" + category.Id;
                Queue(HttpMethod.Put, endpoint, QueryParameters<CategoryLearnt>(), null, FormBody(new CategoryLearnt { CategoryId = category.Id, Level = "none" }));
            }
        }

        /// <summary>
        /// Adds product_id to the type's fixed query items. QueryParameters always returns a
        /// collection, so the Add has a target.
        /// </summary>
        public static ServiceResponse<List<CategoryLearnt>> GetLearntCategories(string productId)
        {
            var endpoint = EndPoint<CategoryLearnt>();
            var parameters = QueryParameters<CategoryLearnt>();
            parameters.Add("product_id", productId);
            return SendRequest<List<CategoryLearnt>>(HttpMethod.Get, endpoint, queryStringParameters: parameters);
        }

        /// <summary>
        /// A null category fails without a request; otherwise the post is synchronous and the
        /// server's record is returned.
        /// </summary>
        public static ServiceResponse<CategoryViewed> ViewedCategory(Category category)
        {
            if (category == null)
            {
                return new ServiceResponse<CategoryViewed> {
                    Success = false,
                };
            }
            var endpoint = EndPoint<CategoryViewed>();
            var body = new CategoryViewed
            {
                CategoryId = category.Id
            };
            return SendRequest<CategoryViewed>(HttpMethod.Post, endpoint, queryStringParameters: QueryParameters<CategoryViewed>(), body: FormBody(body));
        }

        /// <summary>
        /// For example, resource 'products' and id '5' give the path 'products/5/related'.
        /// </summary>
        public static ServiceResponse<List<Product>> GetRelatedProducts(Product product)
        {
            if (product == null)
            {
                return new ServiceResponse<List<Product>> {
                    Success = false,
                };
            }
            var endpoint = EndPoint<Product>() + "/" + product.Id + "/related";
            return SendRequest<List<Product>> (HttpMethod.Get, endpoint, queryStringParameters: QueryParameters<Product>());
        }

        /// <summary>
        /// Sends no query items and no etag; like every endpoint here, the path is relative to the
        /// base URL.
        /// </summary>
        public static ServiceResponse<List<QuestionScore>> GetUserQuestionScores()
        {
            var endpoint = EndPoint<User>() + "/me/scores";
            return SendRequest<List<QuestionScore>>(HttpMethod.Get, endpoint);
        }

        /// <summary>
        /// The QuizForm is sent as the body without a FormBody wrapper, and it is queued, so
        /// nothing is returned.
        /// </summary>
        public static void CreateQuizWithQuestions(string questionPackId, string quizName, Dictionary<Question, Answer> questionsAndAnswers, int attemptScore)
        {
            if (questionPackId != null || quizName != null || questionsAndAnswers != null)
            {
                var endpoint = EndPoint<Product>();
                Queue(HttpMethod.Post, endpoint, QueryParameters<Product>(), null, new QuizForm{ QuestionPackId = questionPackId, Name = quizName, QuestionsAndAnswers = questionsAndAnswers, AttemptScore = attemptScore });
            }
        }

        /// <summary>
        /// The query is written straight into the path and no query collection is passed, so Send
        /// adds no query items of its own.
        /// </summary>
        public static ServiceResponse<List<PreviousQuiz>> GetPreviousQuizzes(string questionPackId)
        {
            return SendRequest<List<PreviousQuiz>>(HttpMethod.Get, "users/me/quizzes?question_pack_id=" + questionPackId);
        }

        public static ServiceResponse<Product> GetPreviousQuiz(string quizId)
        {
            return SendRequest<Product>(HttpMethod.Get, "products/" + quizId);
        }

        /// <summary>
        /// Queued delete under the current user's products, keyed by the product's Id.
        /// </summary>
        public static void DeleteUserProduct(Product product)
        {
            Queue(HttpMethod.Delete, "users/me/products/" + product.Id);
        }

        /// <summary>
        /// Builds its own query items instead of reading type attributes; Score is turned into text
        /// with ToString.
        /// </summary>
        public static ServiceResponse<Advertisement> GetAdvertisement(AdvertisementParameters parameters)
        {
            var queryParameters = new NameValueCollection
            {
                { "qualification_id", parameters.QualificationId },
                { "subject_id", parameters.SubjectId },
                { "product_id", parameters.ProductId },
                { "examiner_id", parameters.ExaminerId },
                { "score", parameters.Score.ToString() }
            };
            return SendRequest<Advertisement>(HttpMethod.Get, "users/me/advertisement", queryParameters);
        }

        /// <summary>
        /// Public entry point for a synchronous call. DebugTimer measures Send. Any exception that
        /// leaves Send becomes a failed response whose error comes from
        /// ServiceError.WithNetworkException. That includes the WebException thrown for some status
        /// codes in Send's switch, and an AggregateException whose inner errors are not all
        /// WebExceptions.
        /// </summary>
        public static ServiceResponse<T> SendRequest<T>(HttpMethod method, string endpoint, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null, object body = null, bool ignoreAuthenticationToken = false, Func<object> contextProvider = null) where T : new()
        {
            ServiceResponse<T> response;
            try
            {
                response = DebugTimer.Time(Log.Layer.SAL, "API: " + method + " - " + endpoint, delegate
                {
                    var r = Send<T>(method, endpoint, queryStringParameters, requestHeaders, body, ignoreAuthenticationToken, contextProvider);
                    return r;
                });
            }
            catch (Exception e)
            {
                response = new ServiceResponse<T> {
                    Success = false,
                    Error = ServiceError.WithNetworkException(e),
                };
            }
            return response;
        }

        /// <summary>
        /// Returns null for a null endpoint; otherwise it returns a ServiceResponse or throws.
        /// baseURL overrides BaseURL for this call only.
        /// </summary>
        internal static ServiceResponse<T> Send<T>(HttpMethod method, string endpoint, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null, object body = null, bool ignoreAuthenticationToken = false, Func<object> contextProvider = null, string baseURL = null) where T : new()
        {
            if (endpoint == null)
                return null;

            string apiCall = endpoint;
            if (queryStringParameters != null)
            {
                // The fixed first item lets every real parameter be joined with '&'. For example,
                // the item product_id = '4 2' gives 'endpoint?dalvinia-x&product_id=4%202'. An
                // empty collection still adds the first item.
                apiCall += "?dalvinia-x";
                foreach (var key in queryStringParameters.AllKeys)
                {
                    // Only values are escaped; keys are appended as they are.
                    apiCall += "&" + key + "=" + Uri.EscapeDataString(queryStringParameters[key]);
                }
            }
            Log.WriteLine(Log.Layer.SAL, "API: {0} - {1}", method, apiCall);

            // A new client and handler are built for every call, so default headers such as the
            // token and ETag never carry over between requests. They and the request are disposed
            // when the call returns, closing the call's connection; the response once it is read.
            using HttpClient httpClient = new HttpClient(new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip
            });
            // Endpoints have no leading slash, so they are resolved against the base path. The
            // base must end in '/', or its last segment is replaced.
            httpClient.BaseAddress = new Uri(baseURL ?? BaseURL);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

            // Extra headers, such as If-None-Match from AddEtag, become defaults of this client
            // only.
            if (requestHeaders != null)
            {
                foreach (var key in requestHeaders.AllKeys)
                {
                    httpClient.DefaultRequestHeaders.Add(key, requestHeaders[key]);
                }
            }

            // ignoreAuthenticationToken lets a call go without the token even when one is set.
            lock (_locker)
            {
                if (!ignoreAuthenticationToken && AuthenticationToken != null)
                {
                    httpClient.DefaultRequestHeaders.Add("X-ACCESS-TOKEN", AuthenticationToken);
                }
            }

            using HttpRequestMessage request = new HttpRequestMessage(method, apiCall);
            // Null members are left out of the JSON. If serialization throws, the error is logged
            // and the request goes without a body.
            if (body != null)
            {
                string json = null;
                try
                {
                    json = JsonConvert.SerializeObject(body, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                }
                catch (Exception e)
                {
                    Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "Error serializing body {0} because {1}", body, e);
                }
                if (json != null)
                {
                    request.Content = new StringContent(json);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                }
            }
            var response = new ServiceResponse<T>();
            string result = null;
            try
            {
                Task<HttpResponseMessage> requestTask = null;
                Task<string> readTask = null;
                // Blocking on Result and Wait makes the call synchronous. A failure inside the
                // send or the read surfaces as an AggregateException, which is caught below.
                DebugTimer.Time(Log.Layer.SAL, "Waiting on Server (" + apiCall + ")", delegate
                    {
                        requestTask = httpClient.SendAsync(request);
                        readTask = requestTask.Result.Content.ReadAsStringAsync();
                        readTask.Wait();
                    });
                // A 304 counts as success, so a conditional GET with a current etag is not treated
                // as an error.
                response.Success = requestTask.Result.IsSuccessStatusCode || (int)requestTask.Result.StatusCode == 304;
                response.StatusCode = requestTask.Result.StatusCode;
                result = readTask.Result;
                // The ETag is kept only from a success that carries fresh content, not from a 304.
                if (response.Success && ((int)response.StatusCode != 304))
                {
                    if (requestTask.Result.Headers != null && requestTask.Result.Headers.ETag != null)
                    {
                        response.Etag = requestTask.Result.Headers.ETag.Tag;
                    }
                }
                requestTask.Result.Dispose();
            }
            catch (AggregateException e)
            {
                var error = new ServiceError();
                // Handle treats only WebException as handled. If any inner exception has another
                // type, Handle throws a new AggregateException holding those, which leaves Send
                // rather than reaching the catch below.
                e.Handle((x) =>
                    {
                        if (x is WebException)
                        {
                            error.Message = x.Message;
                            error.Type = "System.Net.WebException";
                            error.NetworkFailure = true;
                            Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "NETWORK FAILURE: {0}", x.Message);
                            return true;
                        }
                        return false;
                    }
                );
                response.Error = error;
                return response;
            }
            catch (Exception e)
            {
                // Any other exception from sending or reading becomes an error named after its
                // type, and no parsing is tried.
                var error = new ServiceError();
                error.Message = e.Message;
                error.Type = e.GetType().Name;
                Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "EXCEPTION: {0}", e.ToString());
                response.Error = error;
                return response;
            }
            // A successful reply with a body is parsed into T through the EntityMaker converter,
            // which gets the shared EntityProvider and the caller's contextProvider.
            if (response.Success)
            {
                if (result != null)
                {
                    Log.WriteLine(Log.Layer.SAL, "RESPONSE: {0}", response.StatusCode);
                    try
                    {
                        DebugTimer.Time(Log.Layer.SAL, "Parsing Response (" + apiCall + ")", delegate {
                            response.Result = JsonConvert.DeserializeObject<T>(result, new EntityMaker(EntityProvider, contextProvider));
                            // Only a single entity gets the ETag copied onto it; when T is a list,
                            // the ETag stays on the response.
                            if (typeof(IEntity).IsAssignableFrom(typeof(T)))
                            {
                                IEntity entity = response.Result as IEntity;
                                if (entity != null)
                                    entity.Etag = response.Etag;
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "ERROR parsing response because: {0}", e);
                        // A body that fails to parse turns the call into a failure, with a parsing
                        // error and the default of T as the result.
                        response.Success = false;
                        response.Result = default(T);
                        response.Error = ServiceError.WithParsingException(e);
                    }
                    return response;
                }
            }
            // Reached on failure, or on success with a null body. The error body is read as an
            // object with 'error' and 'fields'.
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    // The field messages are copied into the error. If 'error' is missing, that
                    // copy throws and is recorded as a parsing error instead.
                    var serviceErrorResponse = JsonConvert.DeserializeObject<ServiceErrorResponse>(result);
                    response.Error = serviceErrorResponse.Error;
                    serviceErrorResponse.Error.Fields = serviceErrorResponse.Fields;
                }
                catch (Exception e)
                {
                    Log.WriteLine(Log.Layer.SAL, Log.Type.Exceptions, "ERROR PARSING ERROR RESPONSE: {0}", e);
                    response.Error = ServiceError.WithParsingException(e);
                }
            }
            else
            {
                // An empty body still gets an error object, so the flags set below have a target.
                response.Error = new ServiceError();
            }
            // Status codes set flags on the error. The first group of codes throws instead, and
            // SendRequest turns that throw into a network-exception response; for example, a 500
            // never returns from Send normally.
            switch (response.StatusCode)
            {
                case HttpStatusCode.Ambiguous:
                case HttpStatusCode.Moved:
                case HttpStatusCode.Found:
                case HttpStatusCode.RedirectMethod:
                case HttpStatusCode.TemporaryRedirect:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.Conflict:
                case HttpStatusCode.RequestEntityTooLarge:
                case HttpStatusCode.RequestUriTooLong:
                case HttpStatusCode.UnsupportedMediaType:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.NotImplemented:
                    throw new WebException("Invalid API Request " + method + " " + endpoint + " (" + response.StatusCode + ")");
                // These codes get the same NetworkFailure flag that a WebException sets.
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.Gone:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    ((ServiceError)response.Error).NetworkFailure = true;
                    break;
                // Invalid data is marked both here and by a 'Validation Error' type below.
                case HttpStatusCode.BadRequest:
                    ((ServiceError)response.Error).InvalidData = true;
                    break;
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    ((ServiceError)response.Error).AuthorisationFailure = true;
                    break;
                case HttpStatusCode.NotFound:
                    ((ServiceError)response.Error).NotFound = true;
                    break;
                // A 304 reaches this switch only when its body was read as null; otherwise it
                // returned after parsing above.
                case HttpStatusCode.NotModified:
                    ((ServiceError)response.Error).NotChanged = true;
                    break;
                default:
                    break;
            }
            // Checked after the switch, so it applies whatever the status code was.
            if (response.Error.Type == "Validation Error")
            {
                ((ServiceError)response.Error).InvalidData = true;
            }
            Log.WriteLine(Log.Layer.SAL, "ERROR: {0} ({1})", response.Error, response.StatusCode);
            return response;
        }

        /// <summary>
        /// Wraps the call as a ServiceRequest for the pool. Type is left unset, and no response
        /// reaches the caller.
        /// </summary>
        private static void Queue(HttpMethod method, string endpoint, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null, object body = null, bool ignoreAuthenticationToken = false)
        {
            _requestPool.Queue(new ServiceRequest {
                Method = new RequestMethod { HttpMethod = method },
                Endpoint = endpoint,
                QueryStringParameters = queryStringParameters,
                RequestHeaders = requestHeaders,
                Body = body,
                IgnoreAuthenticationToken = ignoreAuthenticationToken,
            });
        }

        #region Helpers

        /// <summary>
        /// A null etag leaves the headers as they are, possibly null. Otherwise the caller's
        /// collection is reused and changed, or a new one is made when none was given.
        /// </summary>
        internal static NameValueCollection AddEtag(NameValueCollection requestHeaders, string etag)
        {
            if (etag == null)
                return requestHeaders;
            var headers = requestHeaders != null ? requestHeaders : new NameValueCollection();
            headers["If-None-Match"] = etag;
            return headers;
        }

        /// <summary>
        /// The etag travels as If-None-Match through AddEtag. Only Get passes contextProvider on.
        /// </summary>
        private static ServiceResponse<T> Get<T>(string endpoint, string etag = null, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null, Func<object> contextProvider = null) where T : new()
        {
            return SendRequest<T>(HttpMethod.Get, endpoint, queryStringParameters, AddEtag(requestHeaders, etag), contextProvider: contextProvider);
        }

        private static ServiceResponse<T> Post<T>(string endpoint, object body, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null) where T : new()
        {
            return SendRequest<T>(HttpMethod.Post, endpoint, queryStringParameters, requestHeaders, body);
        }

        private static ServiceResponse<T> Put<T>(string endpoint, object body, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null) where T : new()
        {
            return SendRequest<T>(HttpMethod.Put, endpoint, queryStringParameters, requestHeaders, body);
        }

        private static ServiceResponse<T> Delete<T>(string endpoint, NameValueCollection queryStringParameters = null, NameValueCollection requestHeaders = null) where T : new()
        {
            return SendRequest<T>(HttpMethod.Delete, endpoint, queryStringParameters, requestHeaders);
        }

        /// <summary>
        /// Returns null when T lacks ServiceResource; Send then returns null for a path built from
        /// this alone.
        /// </summary>
        private static string EndPoint<T>() where T : new()
        {
            var resourceAttribute = (ServiceResource)Attribute.GetCustomAttribute(typeof(T), typeof(ServiceResource));
            if (resourceAttribute != null)
                return resourceAttribute.Name;
            Log.WriteLine(Log.Layer.SAL, typeof(T).Name + " has no API resource attribute");
            return null;
        }

        /// <summary>
        /// Returns the key FormBody wraps the model under, or null with a log line when T lacks
        /// ServiceObject.
        /// </summary>
        private static string ObjectName<T>() where T : new()
        {
            var viewAttribute = (ServiceObject)Attribute.GetCustomAttribute(typeof(T), typeof(ServiceObject));
            if (viewAttribute == null)
            {
                Log.WriteLine(Log.Layer.SAL, typeof(T).Name + " has no API object attribute");
                return null;
            }
            return viewAttribute.Name;
        }

        /// <summary>
        /// GetCustomAttributes returns an empty array, not null, when none are present, so this
        /// returns a collection that is empty if T has no ServiceParameter. Repeated names combine
        /// into one comma-separated value when Send reads them.
        /// </summary>
        private static NameValueCollection QueryParameters<T>() where T : new()
        {
            var parameterAttributes = Attribute.GetCustomAttributes(typeof(T), typeof(ServiceParameter));
            if (parameterAttributes != null)
            {
                var p = new NameValueCollection();
                for (int i = 0; i < parameterAttributes.Length; i++)
                {
                    var parameterAttribute = (ServiceParameter)parameterAttributes[i];
                    p.Add(parameterAttribute.Name, parameterAttribute.Value);
                }
                return p;
            }
            return null;
        }

        /// <summary>
        /// For example, ObjectName 'user' gives {"user": {...model...}} once serialized. T must
        /// carry ServiceObject, since a null key makes Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, T> FormBody<T>(T model) where T : new()
        {
            var body = new Dictionary<string, T>();
            body.Add(ObjectName<T>(), model);
            return body;
        }

        #endregion

        public enum Environment
        {
            Staging,
            Production
        }
    }

    /// <summary>
    /// Result stays at its default on failure. StatusCode keeps its default when no reply arrived,
    /// and Etag is set only from a fresh success.
    /// </summary>
    public class ServiceResponse<T> : IResult<T> where T : new()
    {
        public T Result { get; set; }

        public IError Error { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public bool Success { get; set; }

        public string Etag { get; set; }
    }

    /// <summary>
    /// What Queue stores in the pool: the method, path, query items, headers, body and token flag
    /// of one call.
    /// </summary>
    [Serializable]
    public class ServiceRequest
    {
        public RequestMethod Method { get; set; }

        public string Endpoint { get; set; }

        public NameValueCollection QueryStringParameters { get; set; }

        public NameValueCollection RequestHeaders { get; set; }

        public object Body { get; set; }

        public bool IgnoreAuthenticationToken { get; set; }

        public Type Type { get; set; }
    }

    /// <summary>
    /// The shape of an error body. With opt-in member serialization, only the two members marked
    /// with JsonProperty are read.
    /// </summary>
    [Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
    public class ServiceErrorResponse
    {
        [Newtonsoft.Json.JsonProperty("error")]
        public ServiceError Error;
        [Newtonsoft.Json.JsonProperty("fields")]
        public Dictionary<string, List<string>> Fields { get; set; }
    }
}

/*
 * Keeps the app's process-wide state and runs its background work against a local
 * SQLitePersistentStore and the remote DalviniaService. Initialize must run first: it builds the
 * store with its chain of migrations, installs the default ManagedObjectContext and the
 * entity-parsing hooks, then starts fetching the current user and the qualifications list. Later
 * calls for sign-in, qualifications, product downloads, deletions and scores run on thread-pool
 * tasks, many of them through TaskCoalescer or CoalescedTaskCollection instances, keyed per
 * product, subject or question where a key is given. The current user, its cached country and last
 * selected qualification are guarded by one lock, and a counter keeps the device awake while long
 * work runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalvinia.Analytics;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.IO;
using Dalvinia.Service;
using Dalvinia.Utils;
using Newtonsoft.Json;
using Xamarin;

namespace Dalvinia
{
    /// <summary>
    /// Static entry point for the app core: owns the current user, the local store and the
    /// coalesced background work for sign-in, qualifications, downloads, deletions and scores.
    /// Members that touch the current user, country or last selected qualification take the
    /// _dalvinia lock.
    /// </summary>
    public static class Dalvinia
    {
        /// <summary>
        /// Raised on a thread-pool task from CurrentUserChanged, with the new user or null after
        /// sign-out.
        /// </summary>
        public delegate void UserChangedDelegate(User user);
        /// <summary>
        /// Declared here for a Facebook sign-in that returns the migrated user as an IResult.
        /// </summary>
        public delegate Task<IResult<User>> FacebookLoginAndMigrateIfNeededDelegate(IUser user);

        /// <summary>
        /// Declared with the finished product and an error, which may be null on success.
        /// </summary>
        public delegate void ProductDownloadFinishedDelegate(Product product, IError error);
        /// <summary>
        /// SubjectRatingChanged uses this type. After a download the subject passed can be null.
        /// </summary>
        public delegate void SubjectDelegate(Subject subject);



        /// <summary>
        /// Monitor lock for _currentUser, _currentCountry and _lastSelectedQualification. C# lock
        /// is re-entrant, so a setter that calls CurrentUserChanged can take the lock again on the
        /// same thread without deadlock.
        /// </summary>
        static object _dalvinia = new object();

        /// <summary>
        /// TagStore key under which the last qualifications response tag is kept. ClearCurrentUser
        /// removes it so the next remote fetch starts without a tag.
        /// </summary>
        const string QualificationsTag = "Qualifications";

        /// <summary>
        /// Counts how many Relentlessly sections are running. Only _deviceCounterLock guards it, so
        /// sleep handling never waits on the user lock.
        /// </summary>
        static int _deviceSleepCounter;
        static object _deviceCounterLock = new object();

        /// <summary>
        /// Each of these three flags makes a fetch run once per signed-in session. ClearCurrentUser
        /// resets the qualifications and scores flags, but not the push token flag.
        /// </summary>
        static bool _hasFetchedRemoteQualifications;
        static bool _hasUpdatedPushNotificationToken;
        static bool _hasFetchedUserQuestionScores;

        /// <summary>
        /// Each coalescer below wraps one kind of background work. The collection variants take a
        /// key, so IsDeleting and IsDownloading can ask whether work is running for that product or
        /// subject.
        /// </summary>
        static TaskCoalescer<IResult<User>> _currentUserTaskCoalescer = new TaskCoalescer<IResult<User>>();
        static TaskCoalescer _pushNotificationUpdateTaskCoalescer = new TaskCoalescer();
        static TaskCoalescer<IResult<IReadOnlyList<Qualification>>> _qualificationsTaskCoalescer = new TaskCoalescer<IResult<IReadOnlyList<Qualification>>>();
        static TaskCoalescer<ServiceResponse<List<Qualification>>> _remoteQualificationsTaskCoalescer = new TaskCoalescer<ServiceResponse<List<Qualification>>>();
        static TaskCoalescer _questionScoresTaskCoalescer = new TaskCoalescer();
        static CoalescedTaskCollection<Product, IResult<Product>> _productDownloadTaskCoalescer = new CoalescedTaskCollection<Product, IResult<Product>>();
        static CoalescedTaskCollection<Product, IResult<IReadOnlyList<Product>>> _relatedProductsTaskCoalescer = new CoalescedTaskCollection<Product, IResult<IReadOnlyList<Product>>>();
        static CoalescedTaskCollection<Product, IResult<ProgressReport>> _progressReportTaskCoalescer = new CoalescedTaskCollection<Product, IResult<ProgressReport>>();
        static CoalescedTaskCollection<Question> _resetQuestionScoreTaskCoalescer = new CoalescedTaskCollection<Question>();
        static CoalescedTaskCollection<Subject> _subjectDeletionTaskCoalescer = new CoalescedTaskCollection<Subject>();
        static CoalescedTaskCollection<Product> _productDeletionTaskCoalescer = new CoalescedTaskCollection<Product>();




        /// <summary>
        /// Version, Build and DocumentsDirectory are set only in Initialize and read by later code,
        /// such as CleanupLegacyDatabase.
        /// </summary>
        public static string Version
        {
            get; private set;
        }

        public static string Build
        {
            get; private set;
        }

        public static string DocumentsDirectory
        {
            get; private set;
        }

        /// <summary>
        /// The setter is private and this class never assigns it, so it keeps its default of null.
        /// </summary>
        public static string Username
        {
            get; private set;
        }

        /// <summary>
        /// The hooks below are set by the platform layer. Each one is checked for null before it is
        /// invoked.
        /// </summary>
        public static UserChangedDelegate UserChanged
        {
            get; set;
        }

        public static ProductDownloadFinishedDelegate ProductDownloadFinished
        {
            get; set;
        }

        public static SubjectDelegate SubjectRatingChanged
        {
            get; set;
        }

        public static Action ApplicationStarted
        {
            get; set;
        }

        public static Action ApplicationSuspended
        {
            get; set;
        }

        /// <summary>
        /// DeviceShouldNotSleep invokes this on every increment of the counter, not only the first.
        /// </summary>
        public static Action DeviceShouldNotSleepDelegate
        {
            get; set;
        }

        /// <summary>
        /// AllowDeviceToSleep invokes this only when the counter falls to zero or below.
        /// </summary>
        public static Action AllowDeviceToSleepDelegate
        {
            get; set;
        }

        public static IAlertManager AlertManager
        {
            get; set;
        }

        /// <summary>
        /// Combined task of the first GetCurrentUser and GetQualifications runs. Login waits on it
        /// so that startup work cannot land after it has cleared the user.
        /// </summary>
        static Task _started;

        static User _currentUser;
        /// <summary>
        /// The setter only acts when the reference changes. It then clears the cached country and
        /// qualification through CurrentUserChanged and saves the default context asynchronously,
        /// all while holding the lock.
        /// </summary>
        public static User CurrentUser
        {
            get
            {
                lock (_dalvinia)
                {
                    return _currentUser;
                }
            }
            set
            {
                lock (_dalvinia)
                {
                    if (value != _currentUser)
                    {
                        _currentUser = value;
                        CurrentUserChanged(_currentUser);
                        ManagedObjectContext.DefaultContext.SaveAsync();
                    }
                }
            }
        }

        static Country _currentCountry;
        /// <summary>
        /// Resolved lazily and cached. The current user's country comes first; if there is none, a
        /// new Country is built from RegionInfo.CurrentRegion (English name and region name) and
        /// saved. The cache is cleared whenever the user changes.
        /// </summary>
        public static Country CurrentCountry
        {
            get
            {
                lock (_dalvinia)
                {
                    if (_currentCountry == null)
                    {
                        if (_currentUser != null)
                        {
                            _currentCountry = _currentUser.Country;
                        }

                        if (_currentCountry == null)
                        {
                            _currentCountry = new Country { Name = RegionInfo.CurrentRegion.EnglishName, Code = RegionInfo.CurrentRegion.Name };
                            _currentCountry.Context.SaveAsync();
                        }
                    }

                    return _currentCountry;
                }
            }
        }

        static Qualification _lastSelectedQualification;
        /// <summary>
        /// Lazily copied from the current user and cached. The result is null when there is no user
        /// or the user has none selected. SelectQualification updates both the user and this cache.
        /// </summary>
        public static Qualification LastSelectedQualification
        {
            get
            {
                lock (_dalvinia)
                {
                    if (_lastSelectedQualification == null)
                    {
                        if (_currentUser != null)
                        {
                            _lastSelectedQualification = _currentUser.LastSelectedQualification;
                        }
                    }

                    return _lastSelectedQualification;
                }
            }
        }






        /// <summary>
        /// Order matters here. DocumentsDirectory must be set before CleanupLegacyDatabase and
        /// before the store is opened, and the default context must exist before the entity
        /// provider lookup and the startup fetches run.
        /// </summary>
        public static void Initialize(string documentsDirectory, ApplicationInfo applicationInfo, SystemInfo systemInfo, DeviceInfo deviceInfo, AnalyticsProvider[] analyticsProviders)
        {
            Dalvinia.Version = applicationInfo.Version;
            Dalvinia.Build = applicationInfo.Build;
            Dalvinia.DocumentsDirectory = documentsDirectory;

            Log.WriteLine(Log.Layer.BL, "Documents Location: {0}", DocumentsDirectory);

            // Deletes the v1 database file only when a v2 file sits beside it; any failure is only
            // logged.
            CleanupLegacyDatabase();

            // The store named "dalvinia" is at version "v6". Each PersistentStoreMigration takes
            // the schema one version forward, so an older database runs every step from its
            // version up to v6 in turn. Each entity type saved anywhere must appear in this list.
            PersistentStore store = new SQLitePersistentStore(new[]
            {
                typeof (Answer),
                typeof (Asset),
                typeof (AssetInfo),
                typeof (Category),
                typeof (Country),
                typeof (Examiner),
                typeof (Product),
                typeof (Publisher),
                typeof (Qualification),
                typeof (Question),
                typeof (QuestionAttempt),
                typeof (QuestionScore),
                typeof (QuizAttempt),
                typeof (Rating),
                typeof (Subject),
                typeof (User),
                typeof (UserQuiz),
                typeof (UserSettings)
                
                
            },
                documentsDirectory,
                "dalvinia",
                "v6",
                new[]{new PersistentStoreMigration("v1", "v2", provider =>
{

                }),
                new PersistentStoreMigration("v2", "v3", provider =>
                {
                    // Each migration step adds only what that version introduced. v3 introduced
                    // Question's Score relationship, a join table rather than a column, and
                    // EnsureDatabaseConsistency creates it after the migrations, so this step adds
                    // nothing.
                }),
                new PersistentStoreMigration("v3", "v4", provider =>
                {
                    // v4 introduced the QuestionScore entity, so this step creates its table.
                    provider.AddEntity(typeof(QuestionScore));
                }),
                new PersistentStoreMigration("v4", "v5", provider =>
                {
                    // v5 adds the cached score columns to Product and UserQuiz, and v6 adds them
                    // to Category.
                    provider.AddProperty(typeof(Product), typeof(Product).GetManagedProperty("HasCachedScore"));
                    provider.AddProperty(typeof(Product), typeof(Product).GetManagedProperty("CachedScore"));
                    provider.AddProperty(typeof(UserQuiz), typeof(Product).GetManagedProperty("HasCachedScore"));
                    provider.AddProperty(typeof(UserQuiz), typeof(Product).GetManagedProperty("CachedScore"));
                }),
                new PersistentStoreMigration("v5", "v6", provider =>
                {
                    provider.AddProperty(typeof(Category), typeof(Category).GetManagedProperty("HasCachedScore"));
                    provider.AddProperty(typeof(Category), typeof(Category).GetManagedProperty("CachedScore"));
                })}
            );

            // Every later fetch, save and delete goes through this context, including the entity
            // lookup set just below.
            ManagedObjectContext.DefaultContext = new ManagedObjectContext(store);

            // When the service parses a response, an entity whose type and Id already exist
            // locally is taken from the default context, so new data updates the stored object
            // instead of creating a second copy.
            DalviniaService.EntityProvider.ExistingEntityWithIdProvider = (type, id) =>
            {
                return (IEntity)ManagedObjectContext.DefaultContext.FetchObjectOfTypeWhere(type, "Id", id);
            };

            // Runs after the service parses each entity. An asset parsed with a context starts
            // downloading at once. A product keeps only its root categories in its Categories
            // collection.
            DalviniaService.EntityProvider.DidParseEntity += (object entity, bool withContext) =>
            {
                if (withContext && entity is Asset)
                {
                    AssetDownloader.DownloadAsset(entity as Asset);
                }
                else if (entity is Product)
                {
                    Product product = entity as Product;
                    if (product != null)
                    {
                        bool hasModifiedContext = false;

                        // The categories are copied first so that removing from product.Categories
                        // does not change the collection being enumerated.
                        List<Category> childCategories = new List<Category>(product.Categories);
                        foreach (Category category in childCategories)
                        {
                            if (!category.IsRoot)
                            {
                                // A non-root category is cut from the product on both sides. The
                                // save below only runs if at least one was removed.
                                category.Product = null;
                                product.Categories.Remove(category);
                                hasModifiedContext = true;
                            }
                        }

                        if (hasModifiedContext)
                        {
                            ManagedObjectContext.DefaultContext.SaveAsync();
                        }
                    }
                }
            };

            DalviniaAnalytics.Initialise(applicationInfo, systemInfo, deviceInfo, analyticsProviders);

            // Both fetches start here and run in the background; Initialize does not wait for
            // them.
            _started = Task.WhenAll(GetCurrentUser(), GetQualifications());
            Start();

            // Runs in the background alongside the fetches above and deletes stored users that
            // have no authentication token.
            CleanupInvalidUsers();
        }

        public static void Start()
        {
        }

        public static void Suspend()
        {
            if (ApplicationSuspended != null)
            {
                ApplicationSuspended();
            }
        }

        /// <summary>
        /// Coalesced. Returns the user already in memory; otherwise the first stored user with a
        /// non-empty authentication token, which is made current; otherwise it registers a new
        /// anonymous user in the current country and blocks on that. Errors come back as a failed
        /// LocalResult, not an exception.
        /// </summary>
        public static Task<IResult<User>> GetCurrentUser()
        {
            return _currentUserTaskCoalescer.Run(() =>
            {
                try
                {
                    // The lookup runs inside the lock so two callers cannot both pick a stored
                    // user. Registration is waited for outside the lock; callers arriving
                    // meanwhile share this task, so only one anonymous user is registered.
                    lock (_dalvinia)
                    {
                        if (CurrentUser != null)
                        {
                            return new LocalResult<User> { Success = true, Result = CurrentUser };
                        }

                        ManagedObjectContext context = ManagedObjectContext.DefaultContext;

                        IEnumerable<User> users = context.ExecuteRequest<User>(new FetchRequest<User>(context));

                        foreach (User user in users)
                        {
                            if (!string.IsNullOrEmpty(user.AuthenticationToken))
                            {
                                CurrentUser = user;
                                return new LocalResult<User> { Success = true, Result = _currentUser };
                            }
                        }
                    }

                    // This reads CurrentCountry outside the lock. With no user, the country comes
                    // from the device region. Register sets CurrentUser when it succeeds.
                    return Register(new User { IsAnonymous = true, Country = CurrentCountry }).Result;
                }
                catch (Exception e)
                {
                    return new LocalResult<User> { Success = false, Error = new LocalError(e) };
                }
            });
        }

        /// <summary>
        /// The service creates the account and returns the stored user. On success its token
        /// becomes the service's token and it becomes CurrentUser. Sign-up success or failure is
        /// tracked in analytics, and an exception becomes a failed result.
        /// </summary>
        public static Task<IResult<User>> Register(User user)
        {
            return Task.Run<IResult<User>>(() =>
            {
                try
                {
                    var result = DalviniaService.CreateModel(user);

                    if (result.Success)
                    {
                        DalviniaService.AuthenticationToken = result.Result.AuthenticationToken;

                        // If the registration is not via Facebook, set the password from the field
                        if (!result.Result.RegisteredWithFacebook)
                        {
                            // The returned model does not carry the password, so the values the
                            // caller typed are copied onto it.
                            result.Result.Password = user.Password;
                            result.Result.PasswordConfirmation = user.PasswordConfirmation;
                        }

                        CurrentUser = result.Result;
                       
                        DalviniaAnalytics.Track(new SignedUpEvent());
                    }
                    else
                    {
                        DalviniaAnalytics.Track(new SignUpFailedEvent(result.Error));
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var error = new LocalError(e);
                    DalviniaAnalytics.Track(new SignUpFailedEvent(error));

                    return new LocalResult<User> { Success = false, Error = error };
                }
            });
        }

        /// <summary>
        /// First waits for the sign-in and qualifications fetch Initialize started, so neither lands
        /// after the clear.
        /// Clears the current user and all local data before trying the server. If the login fails,
        /// a fresh current user is fetched or registered so the app is never left without one.
        /// </summary>
        public static Task<IResult<User>> Login(string email)
        {
            return Task.Run<IResult<User>>(() =>
            {
                try
                {
                    _started.Wait();
                    ClearCurrentUser();

                    // The local store was already reset above, so a failed login leaves no
                    // previous user to return to.
                    var result = DalviniaService.AnonymousLogin(email);

                    if (result.Success)
                    {
                        DalviniaService.AuthenticationToken = result.Result.AuthenticationToken;
                        CurrentUser = result.Result;
                        DalviniaAnalytics.Track(new SignedInEvent());
                    }
                    else
                    {
                        // This starts a fresh lookup or anonymous registration without waiting for
                        // it. The failed result can reach the caller before a replacement user is
                        // set.
                        GetCurrentUser();

                        DalviniaAnalytics.Track(new SignInFailedEvent(result.Error));
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var error = new LocalError(e);
                    DalviniaAnalytics.Track(new SignInFailedEvent(error));

                    return new LocalResult<User> { Success = false, Error = error };
                }
            });
        }

        /// <summary>
        /// Clears the user and all local data, then waits for GetCurrentUser. With no user in
        /// memory, that call picks a stored user with a token or registers a new anonymous one.
        /// </summary>
        public static Task Logout()
        {
            return Task.Run(async () =>
            {
                ClearCurrentUser();
                DalviniaAnalytics.Track(new SignedOutEvent());
                await GetCurrentUser();
            });
        }

        /// <summary>
        /// The file is first copied into FileManager storage under the user and the name "Avatar",
        /// then read back as Base64 for the upload. The user's Id is sent as the file name. An
        /// exception returns a failed result without an analytics event.
        /// </summary>
        public static Task<IResult<User>> UploadAvatar(string filepath, string contentType)
        {
            return Task.Run<IResult<User>>(() =>
            {
                try
                {
                    FileManager.CopyFile(CurrentUser, "Avatar", filepath);

                    var result = DalviniaService.UpdateUserAvatar(new UserAvatarForm
                    {
                        User = CurrentUser,
                        Avatar = new Avatar
                        {
                            Base64Data = FileManager.FileToBase64(CurrentUser, "Avatar"),
                            ContentType = contentType,
                            OriginalFilename = CurrentUser.Id
                        }
                    });

                    if (result.Success)
                    {
                        DalviniaAnalytics.Track(new AvatarChangedEvent());
                    }
                    else
                    {
                        DalviniaAnalytics.Track(new AvatarChangeFailedEvent(result.Error));
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var error = new LocalError(e);
                    return new LocalResult<User> { Success = false, Error = error };
                }
            });
        }

        /// <summary>
        /// Only the first call in the process reaches the service. Later tokens are ignored, even
        /// after the user changes. If the service call throws, the flag stays false and the next
        /// call tries again.
        /// </summary>
        public static Task UpdateUserPushNotificationToken(string token)
        {
            return _pushNotificationUpdateTaskCoalescer.Run(() =>
            {
                if (!_hasUpdatedPushNotificationToken)
                {
                    DalviniaService.UpdatePushNotificationToken(token);
                    _hasUpdatedPushNotificationToken = true;
                }
            });
        }

        /// <summary>
        /// Checks the qualification's own products only when it has no subjects. A qualification
        /// with subjects always returns false here, and IsDownloading(Subject) covers its subjects.
        /// </summary>
        public static bool IsDownloading(Qualification qualification)
        {
            if (qualification.Subjects.Count <= 0)
            {
                foreach (Product product in qualification.Products)
                {
                    if (product.IsDownloading)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Records the choice on the user and in the cache, then saves synchronously, all under the
        /// lock. With no current user the exception is caught, reported to Insights and logged, and
        /// the returned task still completes.
        /// </summary>
        public static Task SelectQualification(Qualification qualification)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dalvinia)
                    {
                        CurrentUser.LastSelectedQualification = qualification;
                        _lastSelectedQualification = qualification;
                        CurrentUser.Context.Save();
                    }
                }
                catch (Exception e)
                {
                    Xamarin.Insights.Report(e, Xamarin.Insights.Severity.Error);

                    Log.WriteLine(Log.Layer.BL, "Failed to select qualification: {0}", e);
                }
            });
        }

        /// <summary>
        /// Coalesced. Before the first remote success it asks the server. On a 304 it reads the
        /// local store; on other success codes it saves and uses the filtered remote list; if the
        /// server fails it falls back to a non-empty local list, or else returns the remote
        /// failure. After a remote success it reads only the local store. It then marks the
        /// signed-in user's products as selected on each qualification.
        /// </summary>
        public static Task<IResult<IReadOnlyList<Qualification>>> GetQualifications()
        {
            return _qualificationsTaskCoalescer.Run(() =>
            {
                try
                {
                    // Each branch below replaces this placeholder failure.
                    LocalResult<IReadOnlyList<Qualification>> result = new LocalResult<IReadOnlyList<Qualification>> { Success = false, Error = new LocalError() };

                    if (!_hasFetchedRemoteQualifications)
                    {
                        var remoteTask = GetRemoteQualifications();
                        remoteTask.Wait();
                        var remoteResult = remoteTask.Result;

                        if (remoteResult.Success)
                        {
                            // Set only on success, so a failed fetch is retried on the next call.
                            _hasFetchedRemoteQualifications = true;

                            // Not Modified
                            if ((int)remoteResult.StatusCode == 304)
                            {
                                var localTask = GetLocalQualifications();
                                localTask.Wait();
                                var localResult = localTask.Result;
                                result = new LocalResult<IReadOnlyList<Qualification>> { Success = localResult.Success, Error = localResult.Error, Result = localResult.Result };
                            }
                            else
                            {
                                ManagedObjectContext.DefaultContext.Save();
                                result = new LocalResult<IReadOnlyList<Qualification>> { Success = remoteResult.Success, Error = remoteResult.Error, Result = remoteResult.Result };
                            }
                        }
                        else
                        {
                            var localTask = GetLocalQualifications();
                            localTask.Wait();
                            var localResult = localTask.Result;

                            // Example: no network and an empty store gives zero local rows, so the
                            // remote error is returned instead of an empty success.
                            if (localResult.Success && localResult.Result != null && localResult.Result.Count > 0)
                            {
                                result = new LocalResult<IReadOnlyList<Qualification>> { Success = localResult.Success, Error = localResult.Error, Result = localResult.Result };
                            }
                            else
                            {
                                result = new LocalResult<IReadOnlyList<Qualification>> { Success = remoteResult.Success, Error = remoteResult.Error, Result = remoteResult.Result };
                            }
                        }
                    }
                    else
                    {
                        var localTask = GetLocalQualifications();
                        localTask.Wait();
                        var localResult = localTask.Result;
                        result = new LocalResult<IReadOnlyList<Qualification>> { Success = localResult.Success, Error = localResult.Error, Result = localResult.Result };
                    }

                    // The null check inside covers a failed result whose Result is null.
                    if (MarkUserProductsAsSelected(result.Result))
                    {
                        ManagedObjectContext.DefaultContext.Save();
                    }

                    return result;
                }
                catch (Exception e)
                {
                    return new LocalResult<IReadOnlyList<Qualification>> { Success = false, Error = new LocalError(e) };
                }
            });
        }

        /// <summary>
        /// Reads every stored Qualification row. The result always reports success; an exception
        /// faults the returned task instead.
        /// </summary>
        public static Task<IResult<List<Qualification>>> GetLocalQualifications()
        {
            return Task.Run<IResult<List<Qualification>>>(() =>
            {
                var qualifications = new List<Qualification>(ManagedObjectContext.DefaultContext.ExecuteRequest<Qualification>(new FetchRequest<Qualification>(ManagedObjectContext.DefaultContext)));

                return new LocalResult<List<Qualification>> { Success = true, Result = qualifications };
            });
        }

        /// <summary>
        /// A qualification already fetched is tidied locally and returned. Otherwise it is fetched
        /// by Id, marked Fetched and saved, so the next call skips the network.
        /// </summary>
        public static Task<IResult<Qualification>> GetQualification(Qualification qualification)
        {
            return Task.Run<IResult<Qualification>>(() =>
            {
                try
                {
                    if (qualification.Fetched)
                    {
                        // The non-short-circuit | makes both cleanups run; with || the products
                        // would not be marked whenever empty subjects had been removed.
                        if (RemoveEmptySubjects(qualification) | MarkUserProductsAsSelected(qualification))
                        {
                            ManagedObjectContext.DefaultContext.Save();
                        }

                        return new LocalResult<Qualification> { Success = true, Result = qualification };
                    }
                    else
                    {
                        var result = DalviniaService.GetModel<Qualification>(qualification.Id, null, null);

                        if (result.Success)
                        {
                            result.Result.Fetched = true;

                            RemoveEmptySubjects(qualification);
                            MarkUserProductsAsSelected(result.Result);

                            ManagedObjectContext.DefaultContext.Save();
                        }

                        return result;
                    }
                }
                catch (Exception e)
                {
                    return new LocalResult<Qualification> { Success = false, Error = new LocalError(e) };
                }
            });
        }

        /// <summary>
        /// True if any product is downloading, whether it hangs on the subject directly or under
        /// one of its examiners.
        /// </summary>
        public static bool IsDownloading(Subject subject)
        {
            foreach (Product product in subject.Products)
            {
                if (product.IsDownloading)
                {
                    return true;
                }
            }

            foreach (Examiner examiner in subject.ExaminersWithProducts)
            {
                foreach (Product product in examiner.Products)
                {
                    if (product.IsDownloading)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only while a DeleteSubject run for this same subject is in progress.
        /// </summary>
        public static bool IsDeleting(Subject subject)
        {
            return _subjectDeletionTaskCoalescer.IsRunningTaskForToken(subject);
        }

        /// <summary>
        /// Keyed by subject. Each selected product is deleted without its own save, the context is
        /// saved once, and then the server is told to remove the subject from the user's
        /// qualification.
        /// </summary>
        public static Task DeleteSubject(Qualification qualification, Subject subject)
        {
            return _subjectDeletionTaskCoalescer.Run(subject, () =>
            {
                DebugTimer.Time(Log.Layer.BL, $"Deleting Subject [{subject.Title}]", () =>
                {
                        // The selection is copied so that the loop walks a fixed list while
                        // products are deleted.
                        List<Product> products = new List<Product>(subject.SelectedProducts);
                        foreach (Product product in products)
                        {
                            DeleteProductSynchronously(product, false);
                        }

                        subject.Context.Save();
                    
                    UserQualificationForm form = new UserQualificationForm { User = CurrentUser };
                    // The form maps the qualification Id to the subject Id being removed.
                    form.RemoveSubject[qualification.Id] = subject.Id;

                    DalviniaService.UpdateUserQualifications(form);

                    DalviniaAnalytics.Track(new SubjectRemovedEvent(subject));
                });
            });
        }


        /// <summary>
        /// Starts a download for every asset of the product and does not wait for them.
        /// </summary>
        public static void DownloadAssetsForProduct(Product product)
        {
            foreach (Asset asset in product.Assets)
            {
                AssetDownloader.DownloadAsset(asset);
            }
        }

        /// <summary>
        /// Reflects only DownloadProduct runs in progress for this product, not asset downloads
        /// that are still running.
        /// </summary>
        public static bool IsDownloading(Product product)
        {
            return _productDownloadTaskCoalescer.IsRunningTaskForToken(product);
        }

        public static bool IsDownloadingAssetsForProduct(Product product)
        {
            foreach (Asset asset in product.Assets)
            {
                if (AssetDownloader.IsDownloadingAsset(asset))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Completes when every asset download task of the product has ended. Assets with no task
        /// are skipped, so an empty set completes at once.
        /// </summary>
        public static Task AllAssetsFinishedDownloading(Product product)
        {
            return Task.Run(() =>
            {
                Task.WaitAll(AssetDownloadTasksForProduct(product));
            });
        }

        public static bool IsDeleting(Product product)
        {
            return _productDeletionTaskCoalescer.IsRunningTaskForToken(product);
        }

        /// <summary>
        /// Keyed by product, timed, and run with the device kept awake. A fetched product returns
        /// at once. Otherwise it fetches from the server, adds the product to the subject's
        /// selection, loads a signed-in user's history, waits for all asset downloads, and undoes
        /// the download if the all-assets archive failed.
        /// </summary>
        public static Task<IResult<Product>> DownloadProduct(Subject subject, Product product)
        {
            return _productDownloadTaskCoalescer.Run(product, () =>
            {
                return DebugTimer.Time(Log.Layer.BL, $"Downloading '{product.Title}'", () =>
                {
                    return Relentlessly<IResult<Product>>(() =>
                    {
                        try
                        {
                            if (product.Fetched)
                            {
                                return new LocalResult<Product> { Success = true, Result = product };
                            }

                            // Shotgun the associated Subject, if there is one.
                            var result = DalviniaService.GetModel<Product>(product.Id, null, () =>
                            {
                                if (subject != null)
                                {
                                    return subject;
                                }

                                return null;
                            });

                            if (result.Success)
                            {
                                product.Fetched = true;
                                // The score is invalidated so it is worked out again from the
                                // newly loaded questions.
                                product.InvalidateScore();

                                if (subject != null)
                                {
                                    subject.SelectedProducts.Add(product);
                                }

                                // Anonymous users have no server history, so quizzes and learnt
                                // categories are not requested for them.
                                if (!CurrentUser.IsAnonymous)
                                {

                                    // Runs in the background and is not awaited, so the download
                                    // result can come back before scores and ratings are
                                    // reconciled. It keeps the device awake on its own.
                                    Task.Run(() =>
                                    {
                                        Relentlessly(() =>
                                        {
                                            // Links stored question scores to questions that now
                                            // exist locally, before the product score is
                                            // invalidated again.
                                            UpdateQuestionScores();

                                            product.InvalidateScore();

                                            var previousQuizzesResult = DalviniaService.GetPreviousQuizzes(product.Id);

                                            if (previousQuizzesResult.Success && previousQuizzesResult.Result != null)
                                            {
                                                // The server lists all of the user's quizzes on the pack, so the rating
                                                // is counted afresh, not added to what an earlier download counted.
                                                if (product.Rating != null)
                                                {
                                                    product.Rating.OverallRating = 0;
                                                    product.Rating.TotalQuizzes = 0;
                                                }

                                                // Quizzes with no Quiz object are skipped and not
                                                // counted. Example: two quizzes rated 3 and 5 give
                                                // OverallRating 8 and TotalQuizzes 2, a sum rather
                                                // than an average.
                                                foreach (PreviousQuiz previousQuiz in previousQuizzesResult.Result)
                                                {
                                                    if (previousQuiz.Quiz != null)
                                                    {
                                                        previousQuiz.Quiz.QuestionPack = product;

                                                        // If there is no rating yet, start a new one
                                                        if (product.Rating == null)
                                                        {
                                                            product.Rating = new Rating();
                                                        }

                                                        product.Rating.OverallRating += previousQuiz.Quiz.QuizRating;
                                                        product.Rating.TotalQuizzes++;
                                                    }
                                                }

                                                ManagedObjectContext.DefaultContext.SaveAsync();

                                                if (SubjectRatingChanged != null)
                                                {
                                                    // May pass null when the download was started
                                                    // without a subject.
                                                    SubjectRatingChanged(subject);
                                                }
                                            }
                                        });
                                    });

                                    var learntCategoriesResult = DalviniaService.GetLearntCategories(product.Id);

                                    if (learntCategoriesResult.Success)
                                    {
                                        // Each category is marked through a separate task that is
                                        // not awaited; each one sets the flag, calls the service
                                        // and saves.
                                        learntCategoriesResult.Result.ForEach((cl) =>
                                        {
                                            MarkCategoryAsLearned(cl.Category);
                                        });
                                    }
                                }

                                // Blocks until every asset download has ended, so the check below
                                // sees their final state.
                                AllAssetsFinishedDownloading(product).Wait();


                                //Check that the all assets zip file got unzipped correctly
                                foreach (var asset in product.Assets)
                                {
                                    // Only the all-assets archive is checked; a failure on any
                                    // other asset does not fail the download.
                                    if (!(asset).IsAllAssets)
                                    {
                                        continue;
                                    }

                                    if ((asset).HasDownloadFailed)
                                    {
                                        //Remove everything that was downloaded
                                        DeleteProduct(product).Wait();
                                        return new LocalResult<Product> { Success = false, Error = new LocalError() };
                                    }
                                }


                                ManagedObjectContext.DefaultContext.SaveAsync();
                            }

                            return result;
                        }
                        catch (Exception e)
                        {
                            return new LocalResult<Product> { Success = false, Error = new LocalError(e) };
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Keyed by product. It saves the context, unlike the per-product deletions inside
        /// DeleteSubject.
        /// </summary>
        public static Task DeleteProduct(Product product)
        {
            return _productDeletionTaskCoalescer.Run(product, () =>
            {
                DeleteProductSynchronously(product, true);
            });
        }

        /// <summary>
        /// Coalesced per product. Related products already stored are returned without a request.
        /// An empty list always goes to the server, and the server's result is saved only on
        /// success.
        /// </summary>
        public static Task<IResult<IReadOnlyList<Product>>> GetRelatedProducts(Product product)
        {
            return _relatedProductsTaskCoalescer.Run(product, () =>
            {
                try
                {
                    if (product.RelatedProducts.Count > 0)
                    {
                        return new LocalResult<IReadOnlyList<Product>> { Success = true, Result = product.RelatedProducts };
                    }
                    else
                    {
                        var result = DalviniaService.GetRelatedProducts(product);

                        if (result.Success)
                        {
                            ManagedObjectContext.DefaultContext.SaveAsync();
                        }

                        return new LocalResult<IReadOnlyList<Product>> { Success = result.Success, Error = result.Error, Result = result.Result };
                    }
                }
                catch (Exception e)
                {
                    return new LocalResult<IReadOnlyList<Product>> { Success = false, Error = new LocalError(e) };
                }
            });
        }

        /// <summary>
        /// The local flag is set before the service call. If the call throws, the flag stays set in
        /// memory but is not saved, and the exception faults the returned task.
        /// </summary>
        public static Task MarkCategoryAsLearned(Category category)
        {
            return Task.Run(() =>
            {
                category.IsLearned = true;
                DalviniaService.LearnCategory(category);
                ManagedObjectContext.DefaultContext.Save();
            });
        }

        /// <summary>
        /// Mirror of MarkCategoryAsLearned, with the same order of steps and the same handling of
        /// failure.
        /// </summary>
        public static Task MarkCategoryAsUnlearned(Category category)
        {
            return Task.Run(() =>
            {
                category.IsLearned = false;
                DalviniaService.UnlearnCategory(category);
                ManagedObjectContext.DefaultContext.Save();
            });
        }

        /// <summary>
        /// Runs the service call off the calling thread and turns an exception into a failed
        /// result.
        /// </summary>
        public static Task<IResult<Advertisement>> GetAdvertisement(AdvertisementParameters parameters)
        {
            return Task.Run<IResult<Advertisement>>(() =>
            {
                try
                {
                    return DalviniaService.GetAdvertisement(parameters);
                }
                catch (Exception e)
                {
                    return new LocalResult<Advertisement> { Success = false, Error = new LocalError(e) };
                }
            });
        }

        /// <summary>
        /// Coalesced per pack and built only from local data. The skip rate is summed over all
        /// quizzes; best and worst topics come from the quizzes' categories.
        /// </summary>
        public static Task<IResult<ProgressReport>> GetProgressReport(Product questionPack)
        {
            return _progressReportTaskCoalescer.Run(questionPack, () =>
            {
                try
                {
                    float skipRate = 0.0f;
                    int totalQuestions = 0;
                    int skippedQuestions = 0;

                    foreach (UserQuiz quiz in questionPack.Quizzes)
                    {
                        totalQuestions += quiz.TotalQuestions;
                        skippedQuestions += quiz.QuestionsSkipped;
                    }

                    // Example: quizzes of 10 and 20 questions with 3 and 0 skipped give 3 / 30 =
                    // 0.1. With nothing skipped, the rate stays 0.
                    if (totalQuestions > 0 && skippedQuestions > 0)
                    {
                        skipRate = (float)skippedQuestions / totalQuestions;
                    }

                    // Groups quiz ratings by category. Quizzes without a category count toward the
                    // skip rate but not toward any topic.
                    Dictionary<Category, TopicScore> topScores = new Dictionary<Category, TopicScore>();
                    foreach (UserQuiz quiz in questionPack.Quizzes)
                    {
                        if (quiz.Category != null)
                        {
                            if (!topScores.ContainsKey(quiz.Category))
                            {
                                topScores.Add(quiz.Category, new TopicScore() { Topic = quiz.Category });
                            }

                            topScores[quiz.Category].Scores.Add(quiz.QuizRating);
                        }
                    }

                    TopicScore bestTopic = null;
                    TopicScore worstTopic = null;
                    // With only one topic, best and worst would be the same one, so both stay
                    // null. Example: A scoring above B makes A best and B worst.
                    if (topScores.Count > 1)
                    {
                        bestTopic = topScores.Values.FirstOrDefault();
                        worstTopic = bestTopic;

                        foreach (TopicScore score in topScores.Values)
                        {
                            if (score.Score > bestTopic.Score)
                            {
                                bestTopic = score;
                            }

                            if (score.Score < worstTopic.Score)
                            {
                                worstTopic = score;
                            }
                        }

                        // All scores the same
                        if (bestTopic.Score == worstTopic.Score)
                        {
                            bestTopic = null;
                            worstTopic = null;
                        }
                    }

                    ProgressReport report = new ProgressReport
                    {
                        TotalQuizzes = questionPack.Quizzes.Count,
                        AverageScore = questionPack.RagRating,
                        BestTopic = bestTopic,
                        WorstTopic = worstTopic,
                        SkipRate = skipRate,
                        PercentageLearned = questionPack.PercentageLearned
                    };

                    return new LocalResult<ProgressReport> { Success = true, Result = report };
                }
                catch (Exception e)
                {
                    return new LocalResult<ProgressReport> { Success = false, Error = new LocalError(e) };
                }
            });
        }

        /// <summary>
        /// Creates the score row if it is missing, adds one, saves, and then invalidates the
        /// product's cached score. Failures are logged and reported as warnings, so the returned
        /// task never faults.
        /// </summary>
        public static Task IncrementQuestionScore(Question question)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (question.Score == null)
                    {
                        question.Score = new QuestionScore();
                    }

                    question.Score.Score++;

                    ManagedObjectContext.DefaultContext.Save();

                    question.Product.InvalidateScore();
                }
                catch (Exception e)
                {
                    Log.WriteLine(Log.Layer.BL, "Failed to increment question score: {0}", e);
                    Insights.Report(e, Insights.Severity.Warning);
                }
            });
        }

        /// <summary>
        /// Coalesced per question. Sets the score to zero, creating the row first if needed, then
        /// saves and invalidates the product's score. Failures are handled as in
        /// IncrementQuestionScore.
        /// </summary>
        public static Task ResetQuestionScore(Question question)
        {
            return _resetQuestionScoreTaskCoalescer.Run(question, () =>
            {
                try
                {
                    if (question.Score == null)
                    {
                        question.Score = new QuestionScore();
                    }

                    question.Score.Score = 0;

                    ManagedObjectContext.DefaultContext.Save();

                    question.Product.InvalidateScore();
                }
                catch (Exception e)
                {
                    Log.WriteLine(Log.Layer.BL, "Failed to reset question score: {0}", e);
                    Insights.Report(e, Insights.Severity.Warning);
                }
            });
        }

        /// <summary>
        /// Keeps the device awake while the action runs. If the action throws, the device is still
        /// allowed to sleep again and the exception goes on to the caller.
        /// </summary>
        internal static void Relentlessly(Action action)
        {
            if (action != null)
            {
                DeviceShouldNotSleep();
                try
                {
                    action();
                }
                finally
                {
                    AllowDeviceToSleep();
                }
            }
        }

        /// <summary>
        /// A null action returns default(T) without touching the sleep counter. An exception from
        /// the action reaches the caller after the counter has been released.
        /// </summary>
        internal static T Relentlessly<T>(Func<T> action)
        {
            T result = default(T);

            if (action != null)
            {
                DeviceShouldNotSleep();
                try
                {
                    result = action();
                }
                finally
                {
                    AllowDeviceToSleep();
                }
            }

            return result;
        }


        /// <summary>
        /// Example: two overlapping downloads raise the counter 0, 1, 2 and call the delegate both
        /// times. Each call is logged only when a delegate is set.
        /// </summary>
        internal static void DeviceShouldNotSleep()
        {
            lock (_deviceCounterLock)
            {
                _deviceSleepCounter++;

                if (DeviceShouldNotSleepDelegate != null)
                {
                    Log.WriteLine(Log.Layer.BL, $"Preventing Device From Sleeping...");
                    DeviceShouldNotSleepDelegate();
                }
            }
        }

        /// <summary>
        /// Example: releases take the counter 2, 1, 0, and only the last one calls the delegate. An
        /// extra release that drives it to -1 also calls the delegate, then puts the counter back
        /// to 0.
        /// </summary>
        internal static void AllowDeviceToSleep()
        {
            lock (_deviceCounterLock)
            {
                _deviceSleepCounter--;

                if (_deviceSleepCounter <= 0)
                {
                    if (AllowDeviceToSleepDelegate != null)
                    {
                        Log.WriteLine(Log.Layer.BL, $"Allowing Device To Sleep...");

                        AllowDeviceToSleepDelegate();
                    }

                    _deviceSleepCounter = 0;
                }
            }
        }

        /// <summary>
        /// Coalesced. Runs once per signed-in session for non-anonymous users and sets the flag
        /// only when the service returns a non-null success, then links local scores to questions.
        /// Exceptions are only logged.
        /// </summary>
        static Task GetUserProgress()
        {
            return _questionScoresTaskCoalescer.Run(() =>
            {
                try
                {
                    if (!_hasFetchedUserQuestionScores && !CurrentUser.IsAnonymous)
                    {
                        var result = DalviniaService.GetUserQuestionScores();

                        if (result.Success && result.Result != null)
                        {
                            UpdateQuestionScores();
                            _hasFetchedUserQuestionScores = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.WriteLine(Log.Layer.BL, "An exception occurred while trying to fetch the user's question scores: {0}", e);
                }
            });
        }

        /// <summary>
        /// Coalesced. The tag saved from the last 200 response is passed to the request. On 200 the
        /// new Etag is stored, and qualifications with no subjects and no products are deleted from
        /// the context and dropped from the result. Any other success code, such as 304, is
        /// returned unchanged.
        /// </summary>
        static Task<ServiceResponse<List<Qualification>>> GetRemoteQualifications()
        {
            return _remoteQualificationsTaskCoalescer.Run(() =>
            {
                var result = DalviniaService.GetModels<Qualification>(TagStore.Get(QualificationsTag));

                if (result.Success)
                {
                    switch ((int)result.StatusCode)
                    {
                        case 200:
                            TagStore.Add(QualificationsTag, result.Etag);


                            var qualifications = new List<Qualification>();

                            foreach (var qualification in result.Result)
                            {
                                // Deleted rather than just skipped, so an empty qualification does
                                // not come back from later local reads.
                                if (qualification.Subjects.Count < 1  && qualification.Products.Count < 1)
                                {
                                    ManagedObjectContext.DefaultContext.DeleteObject(qualification);
                                    continue;
                                }

                                qualifications.Add(qualification);
                            }

                            ManagedObjectContext.DefaultContext.Save();

                            result.Result = qualifications;
                            break;
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Runs on the caller's thread with the device kept awake. Asset files are removed, the
        /// product is taken out of every subject selection and out of the user's products, and it
        /// is marked not fetched so a later DownloadProduct fetches it again. saveContext false
        /// lets DeleteSubject save once for many products.
        /// </summary>
        static void DeleteProductSynchronously(Product product, bool saveContext)
        {
            DebugTimer.Time(Log.Layer.BL, $"Deleting Product [{product.Title}]", () =>
            {
                Relentlessly(() =>
                {
                    // An unfinished quiz is discarded first so no quiz is left pointing at assets
                    // that are about to be deleted.
                    if (Quiz.HasUnfinishedQuizForProduct(product))
                    {
                        Quiz.DiscardQuizForProduct(product);
                    }

                    //Wait for any asset downloads which are currently in progress -- Need to otherwise we get a "access denied"
                    Task.WaitAll(AssetDownloadTasksForProduct(product));

                    // Delete the Assets
                    foreach (Asset asset in product.Assets)
                    {
                        // Every asset is marked not downloaded, but files are deleted only for
                        // zip, book zip and all-assets entries.
                        asset.IsDownloaded = false;
                        asset.HasDownloadFailed = false;

                        if (asset.IsZip || asset.IsBookZip || asset.IsAllAssets)
                        {
                            FileManager.Delete(asset);
                        }
                    }

                    product.SelectedInSubjects.Clear();
                    // The server is told before the local removal below. If that call throws, the
                    // exception leaves the product still fetched and still linked to the user.
                    DalviniaService.DeleteUserProduct(product);

                    User user = CurrentUser;
                    if (user != null)
                    {
                        user.Products.Remove(product);
                    }

                    product.Fetched = false;

                    if (saveContext)
                    {
                        ManagedObjectContext.DefaultContext.Save();
                    }

                    DalviniaAnalytics.Track(new ArchivedProductEvent(product));
                });
            });
        }

        /// <summary>
        /// Links each stored QuestionScore to the Question whose Id matches its QuestionId. Scores
        /// for questions not stored locally stay unlinked until a later call finds them. The
        /// context is saved once at the end.
        /// </summary>
        static void UpdateQuestionScores()
        {
            QuestionScore[] scores = ManagedObjectContext.DefaultContext.FetchAll<QuestionScore>();
            foreach (var score in scores)
            {
                Log.WriteLine(Log.Layer.BL, "QuestionId: {0}", score.QuestionId);
                Question question = ManagedObjectContext.DefaultContext.FetchObjectWhere<Question>("Id", score.QuestionId);
                if (question != null)
                {
                    score.Question = question;
                }
            }

            ManagedObjectContext.DefaultContext.Save();
        }

        /// <summary>
        /// Only assets that have a running or known download task are included, so the array can be
        /// empty.
        /// </summary>
        static Task[] AssetDownloadTasksForProduct(Product product)
        {
            List<Task> tasks = new List<Task>();

            foreach (Asset asset in product.Assets)
            {
                Task assetDownloadTask = AssetDownloader.DownloadTaskForAsset(asset);
                if (assetDownloadTask != null)
                {
                    tasks.Add(assetDownloadTask);
                }
            }

            return tasks.ToArray();
        }

        /// <summary>
        /// Signed-in users only. Each of the user's products found under a subject is added to that
        /// subject's selection. It returns true whenever any owned product is found, even one
        /// already selected, so callers may save without a real change.
        /// </summary>
        static bool MarkUserProductsAsSelected(Qualification qualification)
        {
            bool didChangeContext = false;

            User user = CurrentUser;
            if (user != null && !user.IsAnonymous)
            {
                foreach (Subject subject in qualification.Subjects)
                {
                    foreach (Product product in subject.Products)
                    {
                        if (user.Products.Contains(product))
                        {
                            subject.SelectedProducts.Add(product);
                            didChangeContext = true;
                        }
                    }
                }
            }

            return didChangeContext;
        }

        /// <summary>
        /// Same as the single-qualification form, but it works on the qualification's own products
        /// and its SelectedProducts, and a null list returns false.
        /// </summary>
        static bool MarkUserProductsAsSelected(IReadOnlyList<Qualification> qualifications)
        {
            bool didChangeContext = false;

            if (qualifications != null)
            {
                User user = CurrentUser;
                if (user != null && !user.IsAnonymous)
                {
                    foreach (Qualification qualification in qualifications)
                    {
                        foreach (Product product in qualification.Products)
                        {
                            if (user.Products.Contains(product))
                            {
                                qualification.SelectedProducts.Add(product);
                                didChangeContext = true;
                            }
                        }
                    }
                }
            }

            return didChangeContext;
        }

        /// <summary>
        /// A subject with no products, either directly or under an examiner, is deleted. It returns
        /// whether any subject was deleted so the caller knows to save.
        /// </summary>
        static bool RemoveEmptySubjects(Qualification qualification)
        {
            bool didChangeContext = false;

            foreach (Subject subject in qualification.Subjects)
            {
                if (subject.ExaminersWithProducts.Count <= 0 && subject.Products.Count <= 0)
                {
                    subject.Delete();
                    didChangeContext = true;
                }
            }

            return didChangeContext;
        }

        static void CleanupLegacyDatabase()
        {
            try
            {
                // The v1 file is removed only if the v2 file exists, so a database that was never
                // carried forward is kept.
                string legacyPath = Path.Combine(DocumentsDirectory, "dalvinia-v1.db");

                string currentPath = Path.Combine(DocumentsDirectory, "dalvinia-v2.db");

                if (File.Exists(legacyPath) && File.Exists(currentPath))
                {
                    Log.WriteLine(Log.Layer.BL, "Removing legacy database {0}...", legacyPath);
                    File.Delete(legacyPath);
                }
            }
            catch(Exception e)
            {
                Log.WriteLine(Log.Layer.BL, "Failed to remove legacy database: {0}", e);
            }
        }

        /// <summary>
        /// Fire-and-forget. Deletes every stored user with a null or empty authentication token,
        /// saves once, and logs how many were removed.
        /// </summary>
        static void CleanupInvalidUsers()
        {
            Task.Run(() =>
            {
                DebugTimer.Time(Log.Layer.BL, "Deleting Invalid Users", () =>
                {
                    int counter = 0;
                    IEnumerable<User> users = ManagedObjectContext.DefaultContext.ExecuteRequest<User>(new FetchRequest<User>());

                    foreach (User user in users)
                    {
                        if (string.IsNullOrEmpty(user.AuthenticationToken))
                        {
                            ManagedObjectContext.DefaultContext.DeleteObject(user);
                            counter++;
                        }
                    }

                    ManagedObjectContext.DefaultContext.Save();

                    Log.WriteLine(Log.Layer.BL, "Deleted {0} invalid users!", counter);
                });
            });
        }

        /// <summary>
        /// Does nothing when there is no user. Local quizzes, asset files and the whole context are
        /// wiped before CurrentUser is set to null. Removing the tag and resetting the flags makes
        /// the next fetches go back to the server in full.
        /// </summary>
        static void ClearCurrentUser()
        {
            lock (_dalvinia)
            {
                if (CurrentUser != null)
                {
                    Quiz.ClearAllQuizzes();
                    FileManager.ClearEntity(typeof(Asset));

                    ManagedObjectContext.DefaultContext.Reset();

                    // The setter raises CurrentUserChanged, which clears the service token and the
                    // analytics user.
                    CurrentUser = null;

                    TagStore.Remove(QualificationsTag);

                    _hasFetchedRemoteQualifications = false;
                    _hasFetchedUserQuestionScores = false;
                }
            }
        }

        /// <summary>
        /// Called from the CurrentUser setter with the lock already held. Clearing the caches makes
        /// CurrentCountry and LastSelectedQualification take their values from the new user on the
        /// next read.
        /// </summary>
        static void CurrentUserChanged(User user)
        {
            lock (_dalvinia)
            {
                _currentCountry = null;
                _lastSelectedQualification = null;
            }

            if (user != null)
            {
                DalviniaService.AuthenticationToken = user.AuthenticationToken;
                DalviniaAnalytics.SetCurrentUser(user);
            }
            else
            {
                DalviniaService.AuthenticationToken = null;
                DalviniaAnalytics.SetCurrentUser(null);
            }

            // The UserChanged handler runs on a thread-pool task, so it never runs inside the
            // setter's lock and cannot block it.
            Task.Run(() =>
            {
                if (UserChanged != null)
                {
                    UserChanged(user);
                }
            });
        }
    }
}

/*
 * Runs the app core's service calls against the stub server in the same process. ServerFixture,
 * shared by the class, starts the server on a port the system picks, points the API address at it,
 * and initializes and starts the core with a temporary documents folder; its Server field is
 * replaced when a test stops the server and starts it again on the same address. The tests call
 * the Dalvinia facade, or DalviniaService directly, then check results, local objects or the
 * server's own records. Sends that happen in the background are checked with Eventually, and
 * private state such as the request pool is reached by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dalvinia.Analytics;
using Dalvinia.Data;
using Dalvinia.Service;
using Dalvinia.Utils;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// stubs/Server on a free loopback port, and the app core started against it as
	/// DalviniaApp.InitBL starts it.
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port; the address actually bound is read back from
		/// Urls.
		/// </summary>
		public WebApplication Server = Start("http://127.0.0.1:0");

		public readonly string Url;

		public ServerFixture()
		{
			// The trailing slash lets relative request paths append to it; a test that restarts
			// the server reuses this same address.
			Url = Server.Urls.First() + "/";
			// Set before Initialize so the core sends its requests to this server.
			Environment.SetEnvironmentVariable("DALVINIA_API_URL", Url);
			string documents = Path.Combine(Path.GetTempPath(), "dalvinia-service-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(documents);
			// A fresh documents folder keeps stored data apart from other runs; the analytics
			// provider list is empty.
			Dalvinia.Initialize(documents, new ApplicationInfo("1.0", "1"), new SystemInfo("Android", "10"), new DeviceInfo("test", "test"), new AnalyticsProvider[0]);
			Dalvinia.Start();
		}

		public static WebApplication Start(string url)
		{
			// --urls gives the address to listen on, as for any ASP.NET Core host.
			var server = DalviniaServer.Create(new[] { "--urls", url });
			server.StartAsync().Wait();
			return server;
		}

		public void Dispose()
		{
			// Stops whichever server the field holds now, which may be one a test started.
			Server.StopAsync().Wait();
		}
	}

	[Collection("DefaultContext")]
	public class ServiceTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture _fixture;

		public ServiceTests(ServerFixture fixture)
		{
			_fixture = fixture;
		}

		static async Task<Qualification> Qualification(string name)
		{
			// Single throws unless exactly one listed qualification has the name; the second call
			// fetches that one with its contents.
			var listed = (await Dalvinia.GetQualifications()).Result.Single(q => q.Name == name);
			return (await Dalvinia.GetQualification(listed)).Result;
		}

		static Subject Subject(Qualification qualification, string name)
		{
			return qualification.Subjects.Single<Subject>(s => s.Name == name);
		}

		static async Task<Product> DrivingPack()
		{
			Product pack = (await Qualification("Driving Theory")).Products.Single<Product>();
			// Downloaded with no subject given; the test fails here if the download does not
			// succeed.
			Assert.True((await Dalvinia.DownloadProduct(null, pack)).Success);
			return pack;
		}

		static bool IsLearnedOnServer(Product pack, Category topic)
		{
			// Asks the server itself, through the service, for the pack's learned topics.
			return DalviniaService.GetLearntCategories(pack.Id).Result.Any(l => l.CategoryId == topic.Id);
		}

		/// <summary>How many requests wait in the service's pool (one out is not counted).</summary>
		static int Pooled()
		{
			// Reads DalviniaService's private static pool, then that pool's private list; the
			// counting tests depend on these two field names.
			object pool = typeof(DalviniaService).GetField("_requestPool", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return ((IList)typeof(RequestPool).GetField("_requestPool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pool)).Count;
		}

		static void Eventually(Func<bool> condition)
		{
			// Up to 100 checks 50 ms apart, about 5 seconds, then a final check that fails the
			// test if the condition is still false.
			for (int i = 0; i < 100 && !condition(); i++)
				Thread.Sleep(50);
			Assert.True(condition());
		}

		[Fact]
		public async Task StartRegistersAnAnonymousUserAndStoresTheQualifications()
		{
			IResult<User> user = await Dalvinia.GetCurrentUser();
			Assert.True(user.Result.IsAnonymous);
			Assert.NotNull(user.Result.AuthenticationToken);
			Assert.True((await Dalvinia.GetQualifications()).Success);

			var stored = await Dalvinia.GetLocalQualifications();
			// Sorted so the check does not depend on the order the store returns.
			Assert.Equal(new[] { "Driving Theory", "GCSE" }, stored.Result.Select(q => q.Name).OrderBy(n => n));
		}

		[Fact]
		public async Task TwoCallsWithNoUserYetRegisterOneAnonymousUser()
		{
			// No current user and none stored, as at the first start.
			typeof(Dalvinia).GetMethod("ClearCurrentUser", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

			// Both calls start before either has a user, and both must end with the same
			// registered user.
			var users = await Task.WhenAll(Dalvinia.GetCurrentUser(), Dalvinia.GetCurrentUser());

			Assert.Same(users[0].Result, users[1].Result);
			Assert.Same(users[0].Result, Dalvinia.CurrentUser);
		}

		[Fact]
		public void ServiceCallsLeaveNoConnectionOpen()
		{
			int port = new Uri(_fixture.Url).Port;
			// Counts established TCP connections whose remote port is the server's.
			Func<int> open = () => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.State == TcpState.Established && c.RemoteEndPoint.Port == port);
			int before = open();

			for (int i = 0; i < 5; i++)
				Assert.True(DalviniaService.GetModels<Qualification>().Success);

			// Five calls may not leave more open connections than there were before them.
			Assert.True(open() <= before);
		}

		[Fact]
		public async Task AfterARestartTheQualificationsAreNotModifiedAndTheLocalListIsKept()
		{
			Assert.True((await Dalvinia.GetQualifications()).Success);
			// With the stored tag the server answers 304 Not Modified, as the list has not changed
			// since.
			Assert.Equal(304, (int)DalviniaService.GetModels<Qualification>(TagStore.Get("Qualifications")).StatusCode);

			// A restarted app has not asked the server yet.
			typeof(Dalvinia).GetField("_hasFetchedRemoteQualifications", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			// Even when the server answers 304, the call returns the 2 qualifications kept
			// locally.
			var again = await Dalvinia.GetQualifications();

			Assert.True(again.Success);
			Assert.Equal(2, again.Result.Count);
		}

		[Fact]
		public async Task GetQualificationFetchesItsSubjects()
		{
			Qualification gcse = await Qualification("GCSE");

			Assert.True(gcse.Fetched);
			// Examiner names are sorted so the server's order does not matter.
			Assert.Equal(new[] { "AQA", "OCR" }, Subject(gcse, "Biology").Examiners.Select<Examiner, string>(e => e.Name).OrderBy(n => n));
			Assert.Single<Product>(Subject(gcse, "English Literature").Products);
		}

		[Fact]
		public async Task DownloadProductFetchesItsAssetsAndExtractsTheZip()
		{
			Subject chemistry = Subject(await Qualification("GCSE"), "Chemistry");
			Product pack = chemistry.Examiners.Single<Examiner>().Products.Single<Product>();

			Assert.True((await Dalvinia.DownloadProduct(chemistry, pack)).Success);

			Assert.True(pack.Fetched);
			Assert.Equal(2, pack.Assets.Count<Asset>(a => a.IsDownloaded));
			// Sorted by Position: the first question has a thumbnail file, the second a passage.
			var questions = pack.Questions.OrderBy<Question, int>(q => q.Position).ToList();
			Assert.True(File.Exists(questions[0].GetThumbnailPath(pack)));
			Assert.True(File.Exists(questions[1].GetPassagePath(pack)));
		}

		[Fact]
		public async Task DeleteProductThenDeleteSubject()
		{
			Qualification gcse = await Qualification("GCSE");
			Subject biology = Subject(gcse, "Biology");
			// Of the AQA products, the one picked is the one with a sample product.
			Product aqa = biology.Examiners.Single<Examiner>(e => e.Name == "AQA").Products.Single<Product>(p => p.SampleProduct != null);
			Product ocr = biology.Examiners.Single<Examiner>(e => e.Name == "OCR").Products.Single<Product>();
			Assert.True((await Dalvinia.DownloadProduct(biology, aqa)).Success);
			Assert.True((await Dalvinia.DownloadProduct(biology, ocr)).Success);
			// The all-assets asset's local path is the folder of extracted files, which deleting
			// the product removes.
			string files = ocr.Assets.Single<Asset>(a => a.IsAllAssets).LocalFilePath;
			Assert.True(Directory.Exists(files));

			await Dalvinia.DeleteProduct(ocr);
			Assert.False(ocr.Fetched);
			Assert.False(Directory.Exists(files));
			// After the OCR pack is deleted only the AQA one stays selected.
			Assert.Equal(new[] { aqa }, biology.SelectedProducts.Objects);

			await Dalvinia.DeleteSubject(gcse, biology);
			Assert.False(aqa.Fetched);
			Assert.Empty(biology.SelectedProducts.Objects);
		}

		[Fact]
		public async Task LearnedAndUnlearnedTopicsReachTheServer()
		{
			Product pack = await DrivingPack();
			Category topic = pack.Categories.First<Category>();

			await Dalvinia.MarkCategoryAsLearned(topic);
			// The local mark is set at once; the server gets it later, hence the polling.
			Assert.True(topic.IsLearned);
			Eventually(() => IsLearnedOnServer(pack, topic));

			await Dalvinia.MarkCategoryAsUnlearned(topic);
			Eventually(() => !IsLearnedOnServer(pack, topic));
		}

		[Fact]
		public async Task APackDownloadedAgainCountsTheSignedInUsersQuizzesOnce()
		{
			await Dalvinia.GetCurrentUser();
			// A new random email each run, so the registration never meets a taken address.
			var user = new User { Email = Guid.NewGuid().ToString("N") + "@example.com", Password = "secret", PasswordConfirmation = "secret" };
			Assert.True((await Dalvinia.Register(user)).Success);
			Product pack = (await Qualification("Driving Theory")).Products.Single<Product>();
			// A quiz with no answers is put on the server for this user before any download, so
			// there is a quiz to count.
			DalviniaService.CreateQuizWithQuestions(pack.Id, "Mock test", new Dictionary<Question, Answer>(), 0);
			Eventually(() => DalviniaService.GetPreviousQuizzes(pack.Id).Result.Count > 0);
			int synced = 0;
			// Counts rating syncs so that each download's sync has happened before the next
			// delete.
			Dalvinia.SubjectRatingChanged = subject => synced++;
			try
			{
				for (int i = 1; i <= 2; i++)
				{
					await Dalvinia.DeleteProduct(pack);
					Assert.True((await Dalvinia.DownloadProduct(null, pack)).Success);
					Eventually(() => synced == i);
				}
			}
			finally
			{
				// Unhooked in finally so later tests do not call this counter.
				Dalvinia.SubjectRatingChanged = null;
			}

			// After two downloads the local count still equals the server's, not twice it.
			Assert.Equal(DalviniaService.GetPreviousQuizzes(pack.Id).Result.Count, pack.Rating.TotalQuizzes);
			// Logging out returns the shared core to an anonymous user.
			await Dalvinia.Logout();
		}

		[Fact]
		public async Task RegisterWithATakenEmailIsInvalidDataForThatField()
		{
			var result = await Dalvinia.Register(new User { Email = "reader@example.com", Password = "secret", PasswordConfirmation = "secret" });

			Assert.False(result.Success);
			Assert.True(result.Error.InvalidData);
			Assert.Contains("email", result.Error.Fields.Keys);
		}

		[Fact]
		public async Task LoginThenLogout()
		{
			// The stub server takes this login with the email alone.
			var login = await Dalvinia.Login("reader@example.com");
			Assert.True(login.Success);
			Assert.Same(login.Result, Dalvinia.CurrentUser);
			Assert.False(Dalvinia.CurrentUser.IsAnonymous);
			Assert.Single<Product>(Dalvinia.CurrentUser.Products);

			await Dalvinia.Logout();
			Assert.True(Dalvinia.CurrentUser.IsAnonymous);
		}

		[Fact]
		public void ResetPasswordIsRefusedForAnUnknownEmail()
		{
			Assert.True(DalviniaService.ResetPassword("reader@example.com").Success);

			var unknown = DalviniaService.ResetPassword("nobody@example.com");
			Assert.False(unknown.Success);
			Assert.True(unknown.Error.NotFound);
		}

		[Fact]
		public async Task UploadAvatarSendsTheImage()
		{
			await Dalvinia.GetCurrentUser();
			string file = Path.GetTempFileName();
			// A small known payload, compared with the bytes fetched back from the avatar asset's
			// path.
			File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

			var result = await Dalvinia.UploadAvatar(file, "image/png");

			Assert.True(result.Success);
			Asset avatar = result.Result.Assets.Single<Asset>(a => a.IsAvatar);
			Assert.Equal(new byte[] { 1, 2, 3 }, await new HttpClient().GetByteArrayAsync(avatar.Path));
		}

		[Fact]
		public async Task PushTokenReachesTheServer()
		{
			await Dalvinia.GetCurrentUser();

			await Dalvinia.UpdateUserPushNotificationToken("device-token-1");

			Eventually(() => DalviniaServer.HoldsPushToken("device-token-1"));
		}

		[Fact]
		public async Task GetAdvertisementSendsItsParametersAndParsesTheAdvert()
		{
			Qualification driving = await Qualification("Driving Theory");

			// Subject and examiner ids are empty; the score sent is 0.5.
			var advert = await Dalvinia.GetAdvertisement(new AdvertisementParameters { QualificationId = driving.Id, SubjectId = "", ExaminerId = "", ProductId = driving.Products.Single<Product>().Id, Score = 0.5f });

			// The server answers with the advert of the qualification sent.
			Assert.True(advert.Success);
			Assert.Equal(3, advert.Result.Id);
			Assert.Equal("https://revision.example/driving", advert.Result.TargetURL);
		}

		[Fact]
		public async Task AQueuedRequestIsSentAgainWhenTheServerIsBack()
		{
			Product pack = await DrivingPack();
			Category[] topics = pack.Categories.Take<Category>(2).ToArray();

			await _fixture.Server.StopAsync();
			// With the server stopped the mark cannot be sent; Suspend is then called repeatedly
			// until the pool file appears in the temp folder, as the failed request may not be
			// back in the pool at the first call.
			await Dalvinia.MarkCategoryAsLearned(topics[0]);
			// The request fails and goes back into the pool, which leaving the app saves.
			Eventually(() => { Dalvinia.Suspend(); return File.Exists(Path.Combine(Path.GetTempPath(), "RequestPool")); });
			// The new server listens on the address the core already uses.
			_fixture.Server = ServerFixture.Start(_fixture.Url);

			// The next start's pool sends it.
			new RequestPool();
			// The pool built just before, as at a fresh start, loads the saved file and sends the
			// learned mark.
			Eventually(() => IsLearnedOnServer(pack, topics[0]));

			// The next queued request sends the pool from its front.
			await Dalvinia.MarkCategoryAsLearned(topics[1]);
			Eventually(() => IsLearnedOnServer(pack, topics[0]) && IsLearnedOnServer(pack, topics[1]));
		}

		[Fact]
		public async Task RequestsThatFailedReachTheServerInTheirQueuedOrder()
		{
			Product pack = await DrivingPack();
			Category[] topics = pack.Categories.Take<Category>(2).ToArray();

			await _fixture.Server.StopAsync();
			await Dalvinia.MarkCategoryAsLearned(topics[0]);
			// One failed request waits in the pool.
			Eventually(() => Pooled() == 1);
			// Sending the pool again, the learned mark fails once more with the unlearned one behind it.
			await Dalvinia.MarkCategoryAsUnlearned(topics[0]);
			Eventually(() => Pooled() == 2);
			_fixture.Server = ServerFixture.Start(_fixture.Url);

			// With the server back, a new request sends the pool from its front: the first topic's
			// learned mark, then its unlearned mark, then the second topic's mark.
			await Dalvinia.MarkCategoryAsLearned(topics[1]);
			Eventually(() => Pooled() == 0 && IsLearnedOnServer(pack, topics[1]));
			// The first topic ends not learned only because its unlearned mark reached the server
			// after the learned one.
			Assert.False(IsLearnedOnServer(pack, topics[0]));
		}
	}
}

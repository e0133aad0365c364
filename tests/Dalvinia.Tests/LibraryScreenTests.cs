using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The library screens on the device from the start (jobs 2-7) and the stored-login migration at start (job 22).
	/// </summary>
	[Collection("DefaultContext")]
	public class LibraryScreenTests
	{
		private const string Reader = "000000b1-0000-4000-8000-000000000158";

		private static AppSession AtGcse(params string[] serverArgs)
		{
			var app = new AppSession(serverArgs);
			app.Run("wait GCSE");
			app.Run("tap GCSE");
			app.Run("wait Biology");
			return app;
		}

		[Fact]
		public void PickingAQualificationShowsItsSubjects()
		{
			using (var app = AtGcse())
				Assert.Matches("== MainActivity \"GCSE\"\n.*\n +\\[0\\] Biology\n +\\[1\\] Chemistry\n +\\[2\\] English Literature", app.Run("screen"));
		}

		[Fact]
		public void AQualificationWithoutSubjectsOpensItsProduct()
		{
			using (var app = new AppSession())
			{
				app.Run("wait Driving Theory");
				app.Run("tap Driving Theory");
				var screen = app.Run("wait Road signs");
				Assert.Contains("== MainActivity \"Driving Theory Test Pack\"", screen);
				Assert.Contains("Road signs", screen);
			}
		}

		[Fact]
		public void ASubjectWithTwoExaminersShowsTheExaminerList()
		{
			using (var app = AtGcse())
				Assert.Matches("\"Examiners\"\n.*\n +\\[0\\] AQA\n +\\[1\\] OCR", app.Run("tap Biology"));
		}

		[Fact]
		public void AnExaminersProductListLeadsToAFetchedProduct()
		{
			using (var app = AtGcse())
			{
				// Opened twice before: one download is still tracked once.
				app.Run("tap Biology", "back", "tap Biology", "back", "tap Biology");
				var screen = app.Run("tap AQA");
				Assert.Contains("== MainActivity \"Products\"", screen);
				Assert.Contains("[1] AQA GCSE Biology Sample", screen);

				var downloaded = app.Until("TagEvent Product Downloaded", app.Run("tap AQA GCSE Biology Question Pack"));
				Assert.Contains("== MainActivity \"GCSE\"", app.Settle());
				Assert.Single(Regex.Matches(downloaded + app.Run("screen"), "Localytics TagEvent Product Downloaded"));
				app.Run("tap Biology");
				screen = app.Run("wait Cell biology");
				Assert.Contains("== MainActivity \"AQA GCSE Biology Question Pack\"", screen);
				Assert.Contains("Cell biology", screen);
			}
		}

		[Fact]
		public void ADownloadFromTheSubjectsShowsProgressThenOpensTheProduct()
		{
			// A slow server, so the download is seen running. Chemistry has one examiner with one product.
			using (var app = AtGcse("--latency", "2000"))
			{
				Assert.Contains("Chemistry | (progressBar", app.Run("tap Chemistry", "wait Chemistry | (progressBar"));
				Assert.Contains("[0] Chemistry\n", app.Settle());
				app.Run("tap Chemistry");
				var screen = app.Run("wait Atomic structure");
				Assert.Contains("== MainActivity \"Edexcel GCSE Chemistry Question Pack\"", screen);
				Assert.Contains("Atomic structure", screen);
			}
		}

		[Fact]
		public void SwipingASubjectAwayRemovesItsProducts()
		{
			using (var app = AtGcse())
			{
				// The subject comes first once its one product downloads.
				app.Run("tap English Literature", "wait [0] English Literature");
				Assert.Contains("[0] English Literature\n", app.Settle());
				Assert.Contains("[0] Delete", app.Run("swipe left 0"));
				Assert.Contains("[0] English Literature\n", app.Run("swipe right 0"));

				app.Run("swipe left 0");
				var screen = app.Run("tap delete_button") + app.Settle();
				Assert.Contains("Subject Removed {SubjectProperties.subjectId=000000a2-0000-4000-8000-000000000155", screen);
				Assert.Matches("\\[0\\] Biology\n +\\[1\\] Chemistry\n +\\[2\\] English Literature\n", app.Settle());
			}
		}

		[Fact]
		public void TheBookshelfOpensDeletesAndDownloadsBooks()
		{
			using (var app = AtGcse())
			{
				app.Run("tap Biology");
				app.Run("tap AQA");
				app.Run("tap AQA GCSE Biology Question Pack");
				app.Settle();
				app.Run("tap Biology");
				app.Run("tap More");
				app.Run("wait Free");
				app.Run("tap Free");
				app.Run("tap Free");
				app.Settle();
				app.Run("back");

				var screen = app.Run("tap Biology");
				Assert.Contains("== MainActivity \"Products\"\n  list recyclerView (3 rows)", screen);
				Assert.Contains("TagScreen Bookshelf", screen);
				app.Run("swipe left 0");
				app.Run("tap delete_button");
				Assert.Contains("[0] AQA GCSE Biology Question Pack | J. Hartley | Northgate Education | Free\n", app.Run("wait Free"));
				app.Run("tap Free");
				Assert.Contains("[0] AQA GCSE Biology Question Pack | J. Hartley | Northgate Education\n", app.Settle());
				Assert.Contains("== MainActivity \"OCR GCSE Biology Question Pack\"", app.Run("item 2"));

				// Back from the results of a quiz on a book opened from the shelf goes to that book.
				app.Run("wait Start quiz", "tap Start quiz", "wait [0] 1 |");
				for (int i = 0; i < 3; i++) app.Run("tap Skip", "tap Next");
				Assert.StartsWith("== MainActivity \"OCR GCSE Biology Question Pack\"", app.Run("tap Skip", "tap Finish", "back"));
			}
		}

		[Fact]
		public void AStoredLoginIsMigratedOnStart()
		{
			// A fresh install with the stored login, and a server as slow as a phone network, so the start's own
			// sign-up is still on its way when the login begins.
			using (var app = new AppSession("--latency", "300"))
			{
				var screen = app.Restart(() => { Directory.Delete(app.DataDir, true); DeviceProcess.StoreLogin(app.DataDir, "reader@example.com", "revise123"); });
				screen += app.Until("Signed In");
				Assert.Contains("analytics> Localytics SetCustomerId " + Reader, screen);
				Assert.Contains("analytics> Localytics TagEvent Signed In", screen);
				Assert.DoesNotContain("-- dialog", screen);
				// The list the login cleared from the store is loaded again.
				Assert.Contains("[1] GCSE", app.Run("wait [1] GCSE"));
				// The store keeps the migrated user alone, and the next start is that user, with no sign-up or sign-in.
				List<string> users = null;
				screen = app.Restart(() => users = UsersWithAToken(app.DataDir)) + app.Run("wait [1] GCSE");
				Assert.Equal(new[] { Reader }, users);
				Assert.Contains("analytics> Localytics SetCustomerId " + Reader, screen);
				Assert.DoesNotContain("Signed", screen);
			}
		}

		private static List<string> UsersWithAToken(string dataDir)
		{
			var users = new List<string>();
			using (var db = new SqliteConnection("Data Source=" + Path.Combine(dataDir, "Library", "dalvinia-v6.db") + ";Pooling=False"))
			{
				db.Open();
				var query = db.CreateCommand();
				query.CommandText = "SELECT Id FROM Users WHERE AuthenticationToken <> ''";
				using (var reader = query.ExecuteReader())
					while (reader.Read()) users.Add(reader.GetString(0));
			}
			return users;
		}

		[Fact]
		public void AStoredLoginTheServerRefusesShowsMigrationLoginFailed()
		{
			using (var app = new AppSession())
			{
				app.Restart(() => DeviceProcess.StoreLogin(app.DataDir, "nobody@example.com", "secret"));
				var screen = app.Run("wait Your saved login could not be used");
				Assert.Contains("-- dialog\n  Error\n  Your saved login could not be used. Please sign in again.\n  [OK]", screen);
			}
		}
	}
}

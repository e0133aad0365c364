/*
 * Starts the app on the stub device against the stub server and checks its first screens. It then
 * checks that a store left by an earlier app version is upgraded on restart without losing its
 * data. MakeEarlier rewrites the current v6 store into an earlier version's shape and is passed as
 * the callback to Restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The app started by stubs/Device, as its start command starts it, against stubs/Server.
	/// </summary>
	[Collection("DefaultContext")]
	public class StartTests
	{
		[Fact]
		public void StartShowsTheServersQualifications()
		{
			// The expected names are read from data.json in the test output directory, in file
			// order.
			var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
			var names = data["qualifications"].AsArray().Select(q => (string)q["name"]).ToList();
			using (var device = new AppSession())
			{
				// Waiting for the last name is taken as a sign that the whole list is on screen
				// before it is checked.
				var screen = device.Run("wait " + names.Last());

				Assert.StartsWith("== SplashActivity", device.Output);
				Assert.StartsWith("== MainActivity", screen);
				// Each name must follow a bracketed index, as in "[0] Biology"; the index value
				// itself is not checked.
				foreach (var name in names)
					Assert.Matches(@"\[\d+\] " + Regex.Escape(name), screen);
			}
		}

		/// <summary>Turns the device's v6 store into version's store: without what the later migrations add.</summary>
		static void MakeEarlier(string dataDir, int version)
		{
			string library = Path.Combine(dataDir, "Library");
			// Drops QuestionScores and the HasCachedScore and CachedScore columns of three tables;
			// a version below 3, such as 2, also loses the Question_Score_QuestionScore_Question
			// table.
			var sql = "DROP TABLE QuestionScores;" + (version < 3 ? "DROP TABLE Question_Score_QuestionScore_Question;" : "") + string.Concat(
				new[] { "Products", "UserQuizzes", "Categories" }.Select(t => "ALTER TABLE " + t + " DROP COLUMN HasCachedScore; ALTER TABLE " + t + " DROP COLUMN CachedScore;"));
			// Pooling is off, so disposing the connection releases the file before File.Move
			// renames it.
			using (var connection = new SqliteConnection("Data Source=" + Path.Combine(library, "dalvinia-v6.db") + ";Pooling=False"))
			{
				connection.Open();
				new SqliteCommand(sql, connection).ExecuteNonQuery();
			}
			// The rewritten file is renamed so that its name carries the earlier version number.
			File.Move(Path.Combine(library, "dalvinia-v6.db"), Path.Combine(library, "dalvinia-v" + version + ".db"));
		}

		[Fact]
		public void AnEarlierVersionsStoreIsUpgradedWithItsData()
		{
			using (var app = new AppSession())
			{
				app.Run("wait GCSE", "tap GCSE", "wait Chemistry", "tap Chemistry");
				app.Settle();
				// Version 3 runs first, then 2. Each pass starts from the v6 file that the
				// previous restart's upgrade left behind.
				foreach (var version in new[] { 3, 2 })
				{
					var screen = app.Restart(() => MakeEarlier(app.DataDir, version)) + app.Run("tap Chemistry", "wait Atomic structure");
					Assert.Contains("== MainActivity \"GCSE\"", screen);
					Assert.Contains("[1] Atomic structure", screen);
					// No new sign-up after the restart shows that the stored user survived the
					// upgrade.
					Assert.DoesNotContain("Signed Up", screen);
				}
			}
		}
	}
}

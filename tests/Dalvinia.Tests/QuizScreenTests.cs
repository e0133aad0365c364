/*
 * Runs whole quizzes on the device through AppSession commands and checks the screen text, the
 * feedback lines and the results screen. Questions arrive in a random order, so Right and Wrong
 * look up the shown question in Answers and build the tap for its right answer or the row of
 * another one. AtPack and OpenThePack bring a session to the Biology pack's topics, Quiz taps
 * through topics and waits for the first question, and Settings changes quiz settings from the
 * home menu. Two tests sign in by storing a login while the app is stopped, and ask the stub
 * server over HTTP how many quizzes it holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The quiz screens on the device (jobs 10-14 and 18), on the AQA Biology pack of stubs/Server.
	/// </summary>
	[Collection("DefaultContext")]
	public class QuizScreenTests
	{
		// Questions come in a random order: each question's start and its right answer.
		static readonly string[][] Answers = { new[] { "Which organelle", "Mitochondrion" }, new[] { "Which structure", "Cell membrane" },
			new[] { "What is the net", "Osmosis" }, new[] { "Which blood vessel", "Artery" } };

		/// <summary>A fresh app: GCSE > Biology > AQA > the question pack, fetched, then opened from the subject.</summary>
		static AppSession AtPack()
		{
			var app = new AppSession();
			OpenThePack(app);
			return app;
		}

		static void OpenThePack(AppSession app)
		{
			// Taps by visible text; Settle waits for the fetch started by tapping the pack before
			// Biology is tapped again to open it.
			app.Run("wait GCSE", "tap GCSE", "wait Biology", "tap Biology", "tap AQA", "tap AQA GCSE Biology Question Pack");
			app.Settle();
			app.Run("tap Biology", "wait Start quiz");
		}

		/// <summary>Taps each topic (or "Start quiz") in turn as it shows; returns the first question.</summary>
		static string Quiz(AppSession app, params string[] taps)
		{
			// Waiting before each tap keeps a tap from landing on a screen that does not yet show
			// that text.
			foreach (var tap in taps) app.Run("wait " + tap, "tap " + tap);
			// The first question's row reads "[0] 1 |", so this waits until question 1 is on
			// screen.
			return app.Run("wait [0] 1 |");
		}

		/// <summary>
		/// First throws if no Answers entry's start is on the screen, so this only works on a
		/// question screen.
		/// </summary>
		static string Right(string screen) { return "tap " + Answers.First(a => screen.Contains(a[0]))[1]; }

		static string Wrong(string screen)
		{
			string right = Answers.First(a => screen.Contains(a[0]))[1];
			// Answer rows read "[n] X | text"; the first row whose text is not the right answer
			// gives the index, e.g. with the right answer in row 1 the result is "item 2". Only
			// single-digit row numbers match.
			return "item " + Regex.Matches(screen, @"\[(\d)\] [A-D] \| ([^\n]+)\n").First(m => m.Groups[2].Value != right).Groups[1].Value;
		}

		static string Settings(AppSession app, params string[] commands)
		{
			app.Run("menu home", "tap Quiz settings");
			// back is appended so the settings screen is left after the commands, and the screen
			// shown after it is returned.
			return app.Run(commands.Append("back").ToArray());
		}

		[Fact]
		public void AQuizAnsweredRightWrongSkippedAndTimedOutEndsInItsResults()
		{
			using (var app = AtPack())
			{
				// A timeout of 3 lets the fourth question run out of time while the test waits for
				// Finish.
				Settings(app, "type edit_timeout 3");
				var question = Quiz(app, "Start quiz");
				Assert.Contains("(progressBar", question);
				var right = app.Run(Right(question));
				Assert.Contains("feedback> sound correct", right);
				Assert.Contains("Next", right);
				// Next moves to the second question, which is answered wrong.
				var wrong = app.Run(Wrong(app.Run("tap Next")));
				Assert.Contains("feedback> vibrate 500 ms\nfeedback> sound incorrect", wrong);
				// After a wrong answer both answer rows and the row below them are disabled.
				Assert.Matches(@"\[1\] [A-D] \| [^\n]+ \(disabled\)\n +\[2\] [A-D] \| [^\n]+ \(disabled\)\n +\[3\] (?![A-D] \|)[^\n]+\(disabled\)\n", wrong);
				// The third question is skipped; the fourth gets no answer, so Finish only shows
				// once its time runs out.
				app.Run("tap Next", "tap Skip", "tap Next");
				Assert.DoesNotContain("! timed out", app.Run("wait Finish"));

				var results = app.Run("tap Finish");
				Assert.StartsWith("== MainActivity \"Quiz results\"", results);
				// One right of four is 25%; the skip and the time-out both count as skipped, 2 of
				// 4, giving the 50% skip rate.
				Assert.Contains("[0] 25% | 1/4", results);
				Assert.Matches(@"Time taken \| 00:\d\d", results);
				// With no earlier quiz to compare against, performance shows a dash.
				Assert.Contains("Your performance | -", results);
				Assert.Contains("Skip rate | 50%", results);
			}
		}

		[Fact]
		public void LeavingAQuizOffersToResumeItOrStartANewOne()
		{
			using (var app = AtPack())
			{
				var question = Quiz(app, "Start quiz");
				// One right answer and Next leave question 2 on screen when the quiz is left.
				app.Run(Right(question), "tap Next", "back");
				Assert.Contains("You have an unfinished quiz here", app.Run("tap Start quiz"));
				Assert.Contains("[0] 2 | ", app.Run("dialog Resume"));

				app.Run("back");
				// The unfinished quiz outlives a restart: Resume still opens question 2.
				app.Restart();
				app.Run("wait Biology", "tap Biology", "wait Start quiz");
				Assert.Contains("[0] 2 | ", app.Run("tap Start quiz", "dialog Resume"));
				app.Run("back");
				// Start new drops the unfinished quiz and begins again at question 1.
				Assert.Contains("[0] 1 | ", app.Run("tap Start quiz", "dialog Start new"));
			}
		}

		[Fact]
		public void AThumbnailZoomsAndAPassageOrALinkOpensItsFile()
		{
			using (var app = AtPack())
			{
				var screen = Quiz(app, "Cell biology", "Cell structure");
				// Cell structure's two questions come in either order, one with a thumbnail and
				// one with a passage, so each pass checks whichever shows and then skips on.
				for (int i = 0; i < 2; i++, screen = app.Run("tap Skip", "tap nextButton"))
				{
					if (screen.Contains("[thumbView]"))
					{
						Assert.StartsWith("== ZoomImageActivity", app.Run("tap thumbView"));
						app.Run("tap Done");
					}
					else
					{
						Assert.Matches(@"web: file:///\S+/file_unzipped/passage1\.html\n", app.Run("tap Passage"));
						app.Run("back");
					}
				}
				app.Run("back");
				Quiz(app, "Transport in cells");
				// The Transport in cells question holds a link to its own file; back returns to
				// the question.
				Assert.Matches(@"web: file:///\S+/file_unzipped/membrane\.html\n", app.Run("tap partially permeable membrane"));
				Assert.Contains("[0] 1 | What is the net movement", app.Run("back"));
			}
		}

		[Fact]
		public void ResultsShareTheScoreAndReviewTheErrors()
		{
			using (var app = AtPack())
			{
				var question = Quiz(app, "Cell biology", "Transport in cells");
				// The one question of Transport in cells answered wrong and finished gives 0 of 1.
				var results = app.Run(Wrong(question), "tap Finish");
				Assert.Contains("[0] 0% | 0/1", results);

				var shared = app.Run("menu action_share_result");
				Assert.Contains("intent> android.intent.action.CHOOSER android.intent.extra.INTENT=(android.intent.action.SEND type=text/plain "
					+ "android.intent.extra.TEXT=I scored 0% in a quiz on AQA GCSE Biology Question Pack, Biology with Dalvinia.)", shared);

				var review = app.Run("tap Review errors");
				Assert.StartsWith("== MainActivity \"Review errors\"", review);
				// Review shows the missed question with its answers disabled, Osmosis among them.
				Assert.Matches(@"\[0\] 1 \| What is the net[^\n]*\n +\[1\] [A-D] \| Osmosis \(disabled\)\n +\[2\] [A-D] \| ", review);
			}
		}

		[Fact]
		public void QuizHistoryListsTheNewestFirst()
		{
			using (var app = AtPack())
			{
				Quiz(app, "Cell biology", "Transport in cells");
				// Skip then Finish gives a 0% quiz; the two backs return to the root topics for
				// the next Quiz call.
				app.Run("tap Skip", "tap Finish", "back", "back");
				Quiz(app, "Organisation", "The heart");
				app.Run("tap Artery", "tap Finish");
				var history = app.Run("tap Quiz history");
				// The later 100% quiz on The heart is listed first.
				Assert.Matches(@"\[0\] The heart \| [^\n]+ \| 100%[^\n]*\n +\[1\] Transport in cells \| [^\n]+ \| 0%", history);
			}
		}

		/// <summary>The quizzes stubs/Server lists for reader@example.com on the AQA Biology pack.</summary>
		static int ServerQuizzes(AppSession app)
		{
			// The trailing slash lets the relative request paths append to the server's first URL.
			using (var http = new HttpClient { BaseAddress = new Uri(app.Server.Urls.First() + "/") })
			{
				var login = http.PostAsync("users/login", new StringContent("{\"email\":\"reader@example.com\",\"password\":\"revise123\"}")).Result;
				// The token from the login response is sent on the quiz request as the
				// X-ACCESS-TOKEN header.
				http.DefaultRequestHeaders.Add("X-ACCESS-TOKEN", (string)JsonNode.Parse(login.Content.ReadAsStringAsync().Result)["authentication_token"]);
				// The count is the length of the JSON array the server returns for the pack.
				return JsonNode.Parse(http.GetStringAsync("users/me/quizzes?question_pack_id=000000a4-0000-4000-8000-000000000001").Result).AsArray().Count;
			}
		}

		static void SignInAndOpenThePack(AppSession app, Action whileStopped = null)
		{
			// The action runs while the app is stopped: the caller's one if given, then the stored
			// login; Until then waits for the Signed In event after the restart.
			app.Until("TagEvent Signed In", app.Restart(() => { whileStopped?.Invoke(); DeviceProcess.StoreLogin(app.DataDir, "reader@example.com", "revise123"); }));
			OpenThePack(app);
		}

		[Fact]
		public void ASignedInUsersQuizHistoryComesToTheirNextPhone()
		{
			using (var app = new AppSession())
			{
				SignInAndOpenThePack(app);
				Quiz(app, "Cell biology", "Transport in cells");
				app.Run("tap Skip", "tap Finish", "back", "back");
				Quiz(app, "Organisation", "The heart");
				app.Run("tap Artery", "tap Finish");
				// Polls up to 40 times until both quizzes are on the server, so the next install
				// can download them.
				for (int i = 0; i < 40 && ServerQuizzes(app) < 2; i++) app.Run("screen");

				// A fresh install, in another time zone than the server's.
				Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
				// Deleting the data directory while the app is stopped makes the restart a fresh
				// install that must fetch the history; TZ is cleared in finally so later tests run
				// in the default zone even if sign-in fails.
				try { SignInAndOpenThePack(app, () => Directory.Delete(app.DataDir, true)); }
				finally { Environment.SetEnvironmentVariable("TZ", null); }
				// 50% is the average of the downloaded quizzes' 0% and 100%.
				Assert.Contains("Average score | 50%", app.Run("tap Progress"));
				var history = app.Run("tap Quiz history");
				Assert.Matches(@"\[0\] The heart \| [^\n]+ \| 100%[^\n]*\n +\[1\] Transport in cells \| [^\n]+ \| 0%", history);
				Assert.DoesNotContain("hour", history);
			}
		}

		[Fact]
		public void NewQuizSettingsApplyToTheNextQuiz()
		{
			using (var app = AtPack())
			{
				// The timer is turned off and the question count set; the quiz that follows has no
				// progress bar and shows Finish after its second question.
				var settings = Settings(app, "tap Timer", "type edit_num_questions 2", "type edit_num_questions 0", "tap Never");
				Assert.Contains("[0] Start quiz", settings);

				// A topic whose questions are all in its subtopics.
				var question = Quiz(app, "Cell biology", "Start quiz");
				Assert.Contains("[0] 1 | ", question);
				Assert.DoesNotContain("(progressBar", question);
				var wrong = app.Run(Wrong(question));
				Assert.Equal(5, Regex.Matches(wrong, @"\(disabled\)\n").Count);
				Assert.Contains("Finish", app.Run("tap Next", "tap Skip"));
				// One skip of two questions gives the 50% skip rate.
				Assert.Contains("Skip rate | 50%", app.Run("tap Finish"));
			}
		}
	}
}

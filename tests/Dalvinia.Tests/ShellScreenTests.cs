/*
 * Drives the app with text commands through an AppSession and checks the screen text each command
 * returns: the info screen's buttons, the drawer's entries and the notice shown when the server
 * reports end of life. Each test opens its own session and disposes it when done.
 */
using System;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The app shell on the device: the info screen, the drawer and the end-of-life notice.
	/// </summary>
	[Collection("DefaultContext")]
	public class ShellScreenTests
	{
		[Fact]
		public void InfoButtonsOpenTheirPageOrRecordTheirIntent()
		{
			using (var app = new AppSession())
			{
				app.Run("menu home");
				var info = app.Run("tap Info");
				var page = app.Run("tap Privacy policy");
				app.Run("back");
				var twitter = app.Run("tap Follow us on Twitter");

				// The expected version line is built from the current year, so it follows the
				// clock of the machine running the test.
				Assert.Contains("Version 1.0 © " + DateTime.Now.Year, info);
				// Both outputs are joined and searched together, so the screen tag passes
				// whichever of the two carries it.
				Assert.Contains("analytics> Localytics TagScreen Info", info + page);
				Assert.Contains("== MainActivity \"Privacy policy\"\n  web: http://www.studyapp.example/privacy-policy/", page);
				// The Twitter button opens no page here; only the VIEW intent it records is
				// checked.
				Assert.Contains("intent> android.intent.action.VIEW http://twitter.com/StudyApp", twitter);
			}
		}

		[Fact]
		public void DrawerItemsOpenTheirScreens()
		{
			using (var app = new AppSession())
			{
				// The anonymous user is signed up before the qualification is picked.
				app.Until("Signed Up", app.Output);
				app.Run("wait GCSE", "tap GCSE");
				// The header's arrow folds the menus away and back.
				app.Run("menu home");
				// The first tap on the arrow must hide Quiz settings and the second must show it
				// again, so the menu is expected to start unfolded.
				Assert.DoesNotContain("Quiz settings", app.Run("tap arrowView"));
				Assert.Contains("Quiz settings", app.Run("tap arrowView"));
				Assert.StartsWith("== MainActivity \"Quiz settings\"", app.Run("tap Quiz settings"));
				app.Run("menu home");
				var library = app.Run("tap Library");

				Assert.StartsWith("== MainActivity \"GCSE\"", library);
				Assert.Contains("[0] Biology", library);
				// Going back from the GCSE library leads to the Qualifications list, the screen
				// shown before GCSE was picked.
				Assert.StartsWith("== MainActivity \"Qualifications\"", app.Run("back"));
			}
		}

		[Fact]
		public void EndOfLifeOnTheServerShowsTheNotice()
		{
			// The two session arguments carry the end-of-life flag and the message the notice must
			// show.
			using (var app = new AppSession("--end_of_life_android", "This version is no longer supported."))
			{
				var screen = app.Run("wait no longer supported");

				Assert.StartsWith("== EndOfLifeActivity\n  This version is no longer supported.", screen);
			}
		}
	}
}

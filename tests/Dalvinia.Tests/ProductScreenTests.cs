/*
 * Drives the app's product screen through an AppSession, whose Run takes text commands (wait,
 * item, tap, swipe, back) and returns the screen as text for string and regex asserts. Every test
 * first calls OpenBiologyPack, which walks the catalogue down to the AQA Biology pack, waits for
 * its fetch and returns the pack's topic list. The tests then read that list, mark topics learned,
 * take quizzes and check the Progress, Information and More tabs. The DefaultContext collection
 * makes xUnit run these tests one after another with the other classes in it, never alongside
 * them.
 */
using System;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The product screen on the device: topics, learned marks, progress, information and more products.
	/// </summary>
	[Collection("DefaultContext")]
	public class ProductScreenTests
	{
		/// <summary>GCSE > Biology > AQA > the question pack, fetched, then opened from the subject.</summary>
		static string OpenBiologyPack(AppSession app)
		{
			// Each list index is tapped only after waiting for text on that list, so the index is
			// read against the list it names; the last item starts the pack's fetch.
			app.Run("wait GCSE", "item 1", "wait Biology", "item 0", "wait AQA", "item 0", "wait Sample", "item 0");
			// Waits for the fetch started by the last item before the subject is opened again from
			// its list.
			app.Settle();
			// Row 0 of the subject list is opened, and the screen returned once Start quiz shows
			// is the pack's topic list.
			return app.Run("item 0", "wait Start quiz");
		}

		[Fact]
		public void TopicsListTheRootTopicsAndATopicOpensItsSubtopics()
		{
			using (var app = new AppSession())
			{
				var topics = OpenBiologyPack(app);
				// A root topic counts the questions of its subtopics: Cell biology's 3 are the 2
				// of Cell structure plus the 1 of Transport in cells, and the subtopics themselves
				// stay off this list.
				Assert.Contains("[1] Cell biology | 3 questions", topics);
				Assert.Contains("[2] Organisation | 1 questions", topics);
				Assert.DoesNotContain("Cell structure", topics);

				// Row 0 of a topic list is Start quiz, so item 1 opens Cell biology.
				var subtopics = app.Run("item 1");
				Assert.StartsWith("== MainActivity \"Cell biology\"", subtopics);
				Assert.Contains("[1] Cell structure | 2 questions", subtopics);
				Assert.Contains("[2] Transport in cells | 1 questions", subtopics);
			}
		}

		[Fact]
		public void MarkingATopicLearnedChangesThePercentageLearned()
		{
			using (var app = new AppSession())
			{
				OpenBiologyPack(app);
				// A quiz on Organisation's subtopic, passed through with nextButton twice,
				// finishes without marking anything learned, so the percentage stays at 0%.
				app.Run("item 2", "item 1", "tap nextButton", "tap nextButton", "wait Quiz results", "back", "back");
				Assert.Contains("Topics learned | 0%", app.Run("tap Progress"));

				// The learned percentage goes by questions: Cell biology holds 3 of the pack's 4,
				// so marking it gives 75%, and it moves down to row 3.
				var topics = app.Run("tap Topics", "swipe right 1", "tap Mark as learned");
				Assert.Matches(@"\[3\] [^\n]*Cell biology", topics);
				Assert.Contains("Topics learned | 75%", app.Run("tap Progress"));

				// Cell biology now sits in row 3, so that row is swiped to undo the mark.
				app.Run("tap Topics", "swipe right 3", "tap Mark as not learned");
				Assert.Contains("Topics learned | 0%", app.Run("tap Progress"));

				// Row 2 of Cell biology's subtopics is Transport in cells, 1 of the 4 questions,
				// giving 25%.
				app.Run("tap Topics", "item 1", "swipe right 2", "tap Mark as learned", "back");
				Assert.Contains("Topics learned | 25%", app.Run("tap Progress"));
			}
		}

		[Fact]
		public void ATopicMarkedLearnedOfflineReachesTheServerWhenTheAppIsOpenedAgain()
		{
			const string Organisation = "000000a5-0000-4000-8000-000000000020";
			using (var app = new AppSession())
			{
				OpenBiologyPack(app);
				// The three backs run while the server is down and leave the app, so the mark is
				// kept only on the device.
				app.ServerDown(() => Assert.Contains("(the app has finished)", app.Run("swipe right 2", "tap Mark as learned", "back", "back", "back")));
				Assert.False(DalviniaServer.HoldsLearned(Organisation));

				app.Restart();
				// Polls with screen commands, at most 40 of them, until the restarted app has sent
				// the kept mark.
				for (int i = 0; i < 40 && !DalviniaServer.HoldsLearned(Organisation); i++) app.Run("screen");
				Assert.True(DalviniaServer.HoldsLearned(Organisation));
			}
		}

		[Fact]
		public void ProgressShowsTheQuizFiguresAndOpensTheHistory()
		{
			using (var app = new AppSession())
			{
				OpenBiologyPack(app);
				// First quiz: Transport in cells answered with Osmosis, all right; second quiz:
				// The heart passed through with nextButton, none right.
				app.Run("item 1", "item 2", "tap Osmosis", "tap nextButton", "wait Quiz results", "back", "back");
				app.Run("item 2", "item 1", "tap nextButton", "tap nextButton", "wait Quiz results", "back", "back");

				var progress = app.Run("tap Progress");
				// The average is of the two quizzes' 100% and 0%; one of the two questions went
				// unanswered, hence the 50% skip rate.
				Assert.Contains("Average score | 50%", progress);
				Assert.Contains("Best topic | Transport in cells | 100%", progress);
				Assert.Contains("Worst topic | The heart | 0%", progress);
				Assert.Contains("Skip rate | 50%", progress);
				Assert.Contains("Topics learned | 25%", progress);

				var history = app.Run("tap Quiz history");
				Assert.StartsWith("== MainActivity \"Quiz history\"", history);
				Assert.Contains("The heart", history);
				Assert.Contains("Progress *", app.Run("back"));
			}
		}

		[Fact]
		public void InformationShowsTheProduct()
		{
			using (var app = new AppSession())
			{
				OpenBiologyPack(app);
				var info = app.Run("tap Information");
				Assert.Contains("Information *", info);
				// Carriage returns are removed so the three-line block matches whichever line
				// ending the screen text uses.
				Assert.Contains("  AQA GCSE Biology Question Pack\n  J. Hartley\n  Northgate Education", info.Replace("\r", ""));
				// The analytics screen tag may come with the tap's output or only with a later
				// screen, so both are searched together.
				Assert.Contains("analytics> Localytics TagScreen Product Info", info + app.Run("screen"));
			}
		}

		[Fact]
		public void MoreListsTheRelatedProductsAndFreeFetchesOne()
		{
			using (var app = new AppSession())
			{
				OpenBiologyPack(app);
				// Opened while the server is down: the list that failed to load is loaded again.
				app.ServerDown(() => app.Run("back", "item 0", "wait Start quiz"));
				// The More list now loads although its first load ran with the server down.
				var more = app.Run("tap More", "wait OCR");
				Assert.Contains("[0] Edexcel GCSE Chemistry Question Pack | M. Lindqvist | Fieldside Press | Free (disabled)", more);
				Assert.Contains("[1] OCR GCSE Biology Question Pack | R. Osei | Northgate Education | Free (disabled)", more);

				// Free fetches the first related pack; Settle waits for that fetch before the list
				// is read again.
				app.Run("tap Free");
				app.Settle();
				var opened = app.Run("item 0", "wait Atomic structure");
				// Item 0 now opens the fetched Chemistry pack, titled with its name.
				Assert.StartsWith("== MainActivity \"Edexcel GCSE Chemistry Question Pack\"", opened);
				Assert.Contains("[1] Atomic structure | 3 questions", opened);
			}
		}
	}
}

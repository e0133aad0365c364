/*
 * Drives Quiz objects directly, in the order the presenter calls them, against a SQLite store
 * opened in a new temporary directory for each test instance. Topic builds questions with one
 * right and one wrong answer, Take plays a quiz from a list of picks, and Restart sets
 * DefaultContext to a new context on a reopened store, so later fetches read what was saved.
 * Finish updates question scores in the background, so ScoresBecome polls them through a separate
 * context until they match. The DefaultContext collection makes xUnit run this class apart from
 * others in it, as they all set the static context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// Quiz driven as QuizPresenter drives it, over the store in a temporary directory.
	/// </summary>
	[Collection("DefaultContext")]
	public class QuizTests : IDisposable
	{
		static readonly Type[] Entities =
		{
			typeof(Answer), typeof(Asset), typeof(AssetInfo), typeof(Category), typeof(Country), typeof(Examiner),
			typeof(Product), typeof(Publisher), typeof(Qualification), typeof(Question), typeof(QuestionAttempt),
			typeof(QuestionScore), typeof(QuizAttempt), typeof(Rating), typeof(Subject), typeof(User),
			typeof(UserQuiz), typeof(UserSettings)
		};

		/// <summary>
		/// A new directory per instance keeps each test's store apart; Dispose deletes it with
		/// everything in it.
		/// </summary>
		readonly string _directory = Path.Combine(Path.GetTempPath(), "dalvinia-quiz-" + Guid.NewGuid().ToString("N"));

		public QuizTests()
		{
			// The finished quiz is queued for the server; no test may reach the real host.
			if (Environment.GetEnvironmentVariable("DALVINIA_API_URL") == null)
				Environment.SetEnvironmentVariable("DALVINIA_API_URL", "http://127.0.0.1:9/");
			Directory.CreateDirectory(_directory);
			// Opens the first store and sets DefaultContext before any test builds objects.
			Restart();
		}

		public void Dispose()
		{
			Directory.Delete(_directory, true);
		}

		/// <summary>
		/// A new context over a newly opened store, as after an app restart.
		/// </summary>
		void Restart()
		{
			// Opening the same directory again reads what earlier contexts saved; the migration
			// list is empty.
			var store = new SQLitePersistentStore(Entities, _directory, "dalvinia", "v6", new PersistentStoreMigration[0]);
			ManagedObjectContext.DefaultContext = new ManagedObjectContext(store);
		}

		static Product NewProduct()
		{
			return new Product(ManagedObjectContext.DefaultContext) { Id = "p1", Title = "Maths" };
		}

		/// <summary>
		/// A topic with the given number of questions, each with one right and one wrong answer.
		/// </summary>
		static Category Topic(Product product, string name, Category parent, int questions)
		{
			var context = ManagedObjectContext.DefaultContext;
			var topic = new Category(context) { Id = name, Name = name, Parent = parent };
			// Only a root topic is tied to the product; a subtopic reaches it through Parent.
			if (parent == null) topic.Product = product;
			for (int i = 0; i < questions; i++)
			{
				// Ids join the topic name and index: algebra with 2 questions gives algebra0 and
				// algebra1, with answers algebra0right and algebra0wrong.
				var question = new Question(context) { Id = name + i, Text = name + " " + i, Product = product };
				question.Answers.Add(new Answer(context) { Id = name + i + "right", Correct = true });
				question.Answers.Add(new Answer(context) { Id = name + i + "wrong", Correct = false });
				topic.Questions.Add(question);
			}
			return topic;
		}

		/// <summary>
		/// true answers right, false wrong, null skips; then Next, finishing after the last.
		/// </summary>
		static void Take(Quiz quiz, params bool?[] picks)
		{
			foreach (bool? pick in picks)
			{
				if (pick == null)
					quiz.SkipCurrentQuestion();
				else
					quiz.AnswerCurrentQuestion(Pick(quiz.CurrentQuestion, pick.Value));
				// NextQuestion returns false after the last question, so the last pick finishes
				// the quiz.
				if (!quiz.NextQuestion())
					quiz.Finish();
			}
		}

		Quiz ResumeAfterRestart()
		{
			Restart();
			// The product is fetched from the new context, so what follows reads the store, not
			// objects of the old context.
			Product product = ManagedObjectContext.DefaultContext.FetchObjectWhere<Product>("Id", "p1");
			Assert.True(Quiz.HasUnfinishedQuizForProduct(product));
			Quiz quiz = Quiz.UnfinishedQuizForProduct(product);
			quiz.Resume();
			return quiz;
		}

		static Answer Pick(Question question, bool correct)
		{
			return question.Answers.First<Answer>(a => a.Correct == correct);
		}

		static int StoredScore(string questionId)
		{
			// Reads through a separate context on the same store; -1 stands for a question with no
			// score.
			var context = new ManagedObjectContext(ManagedObjectContext.DefaultContext.PersistentStore);
			QuestionScore score = context.FetchObjectWhere<Question>("Id", questionId).Score;
			return score != null ? score.Score : -1;
		}

		/// <summary>
		/// Waits for the question scores, which Finish has updated in the background, to be stored.
		/// </summary>
		static bool ScoresBecome(string[] questionIds, params int[] sortedScores)
		{
			// Scores are compared sorted because the random question order hides which question
			// got which; polling gives up after 5000 ms.
			return SpinWait.SpinUntil(() => questionIds.Select(StoredScore).OrderBy(s => s).SequenceEqual(sortedScores), 5000);
		}

		[Fact]
		public void FinishedQuizOverATopicIsScoredAndKept()
		{
			Product product = NewProduct();
			Category algebra = Topic(product, "algebra", null, 2);
			Topic(product, "fractions", algebra, 1);
			Topic(product, "geometry", null, 3);
			ManagedObjectContext.DefaultContext.Save();

			// The last argument is 10, yet only algebra's 2 questions and its subtopic's 1 exist,
			// so the quiz has 3 and geometry's are left out.
			var quiz = new Quiz(null, null, product, algebra, 10);
			quiz.Start();
			Assert.Equal(3, quiz.TotalQuestions);
			// Right, wrong, skipped: 1 right of 3 for the score, 1 skipped of 3 for the skip rate.
			Take(quiz, true, false, null);

			Assert.Equal(1, quiz.QuestionsAnsweredCorrectly);
			Assert.Equal(1f / 3, quiz.Score);
			Assert.Equal(1f / 3, quiz.SkipRate);
			Assert.Equal(2, quiz.IncorrectAnswers.Count);
			// The skipped question is among the incorrect ones with an empty answer list; the
			// wrong one holds its single wrong answer.
			Assert.Contains(quiz.IncorrectAnswers.Values, answers => answers.Count == 0);
			Assert.Contains(quiz.IncorrectAnswers.Values, answers => answers.Count == 1 && !answers[0].Correct);
			Assert.False(Quiz.HasUnfinishedQuizForProduct(product));

			// Only the topic and its subtopic are asked; the right one scores 1, the others 0.
			string[] asked = { "algebra0", "algebra1", "fractions0" };
			string right = asked.Except(quiz.IncorrectAnswers.Keys.Select(q => q.Id)).Single();
			Assert.True(ScoresBecome(asked, 0, 0, 1));
			Assert.Equal(1, StoredScore(right));

			// After the restart the product is fetched anew, so the history checks read what
			// Finish saved.
			Restart();
			Product stored = ManagedObjectContext.DefaultContext.FetchObjectWhere<Product>("Id", "p1");
			UserQuiz history = Assert.Single<UserQuiz>(stored.Quizzes);
			Assert.Equal("algebra", history.Title);
			Assert.Equal(1, history.Result);
			Assert.Equal(1, history.QuestionsSkipped);
			Assert.Equal(3, history.TotalQuestions);
			Assert.Equal(1, stored.Rating.TotalQuizzes);
		}

		[Fact]
		public void UnfinishedQuizResumesAfterARestartAtTheSameQuestion()
		{
			Product product = NewProduct();
			Topic(product, "algebra", null, 3);
			ManagedObjectContext.DefaultContext.Save();

			var quiz = new Quiz(null, null, product, null, 3);
			var onScreen = Stopwatch.StartNew();
			quiz.Start();
			string first = quiz.CurrentQuestion.Id;
			// About 100 ms on screen before Pause; the 400 ms after it must not count toward the
			// time taken.
			Thread.Sleep(100);
			quiz.Pause();
			onScreen.Stop();
			Thread.Sleep(400);

			// Only the time the question was on screen counts, not the time away; the clock runs again from Resume.
			var back = Stopwatch.StartNew();
			quiz = ResumeAfterRestart();
			// The lower bound is the time before Pause; the upper bound adds the time since the
			// resume began, as the clock runs again from Resume.
			Assert.InRange(quiz.TimeTaken, TimeSpan.FromSeconds(0.1), onScreen.Elapsed + back.Elapsed);
			Assert.Equal(0, quiz.CurrentQuestionIndex);
			Assert.Equal(first, quiz.CurrentQuestion.Id);
			Assert.False(quiz.HasAnsweredCurrentQuestion);

			// Take answers the first question and calls NextQuestion, so CurrentQuestion is now
			// the second.
			Take(quiz, true);
			string second = quiz.CurrentQuestion.Id;
			quiz.Pause();

			// The answered question comes back answered, and the presenter moves on from it.
			quiz = ResumeAfterRestart();
			// Resume puts back the answered first question, not the second one Next had reached,
			// so the NextQuestion call lands on the second at index 1.
			Assert.True(quiz.HasAnsweredCurrentQuestion);
			Assert.True(quiz.NextQuestion());
			Assert.Equal(1, quiz.CurrentQuestionIndex);
			Assert.Equal(second, quiz.CurrentQuestion.Id);
			// Wrong then skip finish the quiz: 1 right of 3 leaves scores 0, 0 and 1.
			Take(quiz, false, null);
			Assert.True(ScoresBecome(new[] { "algebra0", "algebra1", "algebra2" }, 0, 0, 1));

			product = ManagedObjectContext.DefaultContext.FetchObjectWhere<Product>("Id", "p1");
			Assert.Equal(1f / 3, quiz.Score);
			Assert.False(Quiz.HasUnfinishedQuizForProduct(product));
			Assert.Single<UserQuiz>(product.Quizzes);
		}

		[Fact]
		public void PerformanceIsMeasuredAgainstEarlierQuizzes()
		{
			Product product = NewProduct();
			Topic(product, "algebra", null, 2);
			ManagedObjectContext.DefaultContext.Save();

			var results = new List<(Quiz.PerformanceType, int)>();
			// The expected scores after each run follow the rule that a right answer adds 1 and a
			// wrong one sets 0: the second run turns 0 and 1 into 1 and 2, and the third turns
			// both to 0.
			var runs = new[] { (new bool?[] { true, false }, new[] { 0, 1 }), (new bool?[] { true, true }, new[] { 1, 2 }), (new bool?[] { false, false }, new[] { 0, 0 }) };
			foreach ((bool?[] picks, int[] scores) in runs)
			{
				// Any quiz left unfinished is discarded so each run starts a new one.
				Quiz.DiscardQuizForProduct(product);
				var quiz = new Quiz(null, null, product, null, 2);
				quiz.Start();
				Take(quiz, picks);
				results.Add((quiz.Performance, quiz.PerformancePercentage));
				// Waiting for the scores makes each run's background scoring end before the next
				// run starts.
				Assert.True(ScoresBecome(new[] { "algebra0", "algebra1" }, scores));
			}

			// 50% with nothing before; 100% against 50%; 0% against 75%.
			Assert.Equal(new[] { (Quiz.PerformanceType.Equal, 0), (Quiz.PerformanceType.Above, 50), (Quiz.PerformanceType.Below, 75) }, results);
		}
	}
}

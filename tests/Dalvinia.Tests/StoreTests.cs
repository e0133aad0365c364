/*
 * Tests the SQLite-backed store and the managed object context, each test in its own temporary
 * directory. The tests cover saved values, predicate fetches, a migration from a two-part version,
 * relationships kept on both sides, discarded changes, cascade deletes and reset. xUnit builds a
 * new instance for each test, so the constructor creates a directory and opens a store, and
 * Dispose deletes the directory. Most tests save through one context and check through a new one,
 * sometimes on a newly opened store.
 */
using System;
using System.IO;
using System.Linq;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The local store as Dalvinia.Initialize sets it up, in a temporary directory.
	/// </summary>
	public class StoreTests : IDisposable
	{
		/// <summary>
		/// The entity types every store in these tests is opened with.
		/// </summary>
		static readonly Type[] Entities =
		{
			typeof(Answer), typeof(Asset), typeof(AssetInfo), typeof(Category), typeof(Country), typeof(Examiner),
			typeof(Product), typeof(Publisher), typeof(Qualification), typeof(Question), typeof(QuestionAttempt),
			typeof(QuestionScore), typeof(QuizAttempt), typeof(Rating), typeof(Subject), typeof(User),
			typeof(UserQuiz), typeof(UserSettings)
		};

		/// <summary>
		/// A GUID in the name keeps each instance's directory apart from those of other tests.
		/// </summary>
		readonly string _directory = Path.Combine(Path.GetTempPath(), "dalvinia-store-" + Guid.NewGuid().ToString("N"));
		readonly PersistentStore _store;

		public StoreTests()
		{
			Directory.CreateDirectory(_directory);
			_store = OpenStore();
		}

		public void Dispose()
		{
			// Deletes the directory recursively, together with every file the stores wrote into
			// it.
			Directory.Delete(_directory, true);
		}

		PersistentStore OpenStore()
		{
			// Opens store "dalvinia" at version "v6" with no migrations. Each call makes a new
			// store object on the same directory, so data saved earlier can be read back.
			return new SQLitePersistentStore(Entities, _directory, "dalvinia", "v6", new PersistentStoreMigration[0]);
		}

		static T[] Fetch<T>(ManagedObjectContext context, IPredicate<T> predicate = null) where T : IManagedObject
		{
			// Tests that pass no predicate use this helper to fetch every object of the type.
			return context.ExecuteRequest(new FetchRequest<T>(context) { Predicate = predicate }).ToArray();
		}

		[Fact]
		public void SavedValuesAreFetchedAfterARestart()
		{
			var context = new ManagedObjectContext(_store);
			var created = new DateTime(2016, 3, 14, 15, 9, 26, 535);
			new Product(context) { Id = "p1", Title = "Biology", Type = "book", CreatedAt = created };
			// p2 has no CreatedAt; only p1's timestamp is compared.
			new Product(context) { Id = "p2", Title = "Chemistry", Type = "book" };
			new Product(context) { Id = "p3", Title = "Physics", Type = "question_pack" };
			context.Save();

			var fresh = new ManagedObjectContext(OpenStore());

			Product biology = Fetch(fresh, Predicate<Product, string>.Equal("Id", "p1")).Single();
			Assert.Equal("Biology", biology.Title);
			// The 535 milliseconds in created must come back, so the stored time keeps sub-second
			// precision.
			Assert.Equal(created, biology.CreatedAt);
			// An ObjectID taken from one context finds the same object in another context on the
			// first store.
			Assert.Equal("Biology", new ManagedObjectContext(_store).FetchObjectWithID<Product>(biology.ObjectID).Title);

			// p1 fails the title test and p3 fails the type test, which leaves p2.
			var books = CompoundPredicate<Product>.And(Predicate<Product, string>.Equal("Type", "book"), Predicate<Product, string>.NotEqual("Title", "Biology"));
			Assert.Equal(new[] { "p2" }, Fetch(fresh, books).Select(p => p.Id));

			// Id not p1 rules out p1. Of p2 and p3, only p3 is a question_pack and neither is
			// titled Biology, so only p3 matches.
			var notBiology = CompoundPredicate<Product>.And(Predicate<Product, string>.NotEqual("Id", "p1"),
				CompoundPredicate<Product>.Or(Predicate<Product, string>.Equal("Type", "question_pack"), Predicate<Product, string>.Equal("Title", "Biology")));
			Assert.Equal(new[] { "p3" }, Fetch(fresh, notBiology).Select(p => p.Id));

			var biologyOrPhysics = CompoundPredicate<Product>.Or(Predicate<Product, string>.Equal("Title", "Biology"), Predicate<Product, string>.Equal("Title", "Physics"));
			// Sorted because the fetch order is not asserted.
			Assert.Equal(new[] { "p1", "p3" }, Fetch(fresh, biologyOrPhysics).Select(p => p.Id).OrderBy(id => id));
		}

		[Fact]
		public void AStoreWithATwoPartVersionIsUpgradedWithItsData()
		{
			string directory = Path.Combine(_directory, "two-part");
			Directory.CreateDirectory(directory);
			var context = new ManagedObjectContext(new SQLitePersistentStore(Entities, directory, "dalvinia", "v6.1", new PersistentStoreMigration[0]));
			new Product(context) { Id = "p1" };
			context.Save();

			// The migration leaves the data as it is. The test checks that p1 is still fetched
			// once the v6.1 store is opened as v7, so the two-part version must match the
			// migration's source.
			var upgraded = new SQLitePersistentStore(Entities, directory, "dalvinia", "v7", new[] { new PersistentStoreMigration("v6.1", "v7", provider => { }) });
			Assert.Equal(new[] { "p1" }, Fetch<Product>(new ManagedObjectContext(upgraded)).Select(p => p.Id));
		}

		[Fact]
		public void ToManyRelationshipIsStoredWithItsInverse()
		{
			var context = new ManagedObjectContext(_store);
			var question = new Question(context) { Id = "q1" };
			// One answer is linked through the to-many collection and the other through its to-one
			// Question; both must end up linked on both sides.
			question.Answers.Add(new Answer(context) { Id = "a1" });
			new Answer(context) { Id = "a2", Question = question };
			context.Save();

			var fresh = new ManagedObjectContext(_store);
			Question stored = Fetch<Question>(fresh).Single();
			var answers = new System.Collections.Generic.List<Answer>(stored.Answers);
			Assert.Equal(new[] { "a1", "a2" }, answers.Select(a => a.Id).OrderBy(id => id));
			// Assert.Same requires each answer's Question to be the very instance that was
			// fetched, not an equal copy.
			Assert.All(answers, a => Assert.Same(stored, a.Question));
		}

		[Fact]
		public void DiscardedRelationshipChangesLeaveBothSidesAsStored()
		{
			var context = new ManagedObjectContext(_store);
			var question = new Question(context) { Id = "q1" };
			question.Answers.Add(new Answer(context) { Id = "a1" });
			question.Answers.Add(new Answer(context) { Id = "a2" });
			context.Save();

			var editing = new ManagedObjectContext(_store);
			Question stored = Fetch<Question>(editing).Single();
			Answer[] answers = Fetch<Answer>(editing).OrderBy(a => a.Id).ToArray();
			var added = new Answer(editing) { Id = "a3" };
			// Removes a1 and a2, re-adds a2, then adds and removes the unsaved a3, all of which
			// the discard below must undo.
			stored.Answers.Remove(answers[0]);
			stored.Answers.Remove(answers[1]);
			stored.Answers.Add(answers[1]);
			stored.Answers.Add(added);
			stored.Answers.Remove(added);
			// Only the question's changes are discarded, yet both answers must point back to it
			// and a3 must have no question.
			stored.DiscardChanges();

			Assert.Equal(new[] { "a1", "a2" }, new System.Collections.Generic.List<Answer>(stored.Answers).Select(a => a.Id).OrderBy(id => id));
			Assert.All(answers, a => Assert.Same(stored, a.Question));
			Assert.Null(added.Question);
		}

		[Fact]
		public void AnAnswerMovedToAnotherQuestionAndBackKeepsItsQuestion()
		{
			var context = new ManagedObjectContext(_store);
			new Answer(context) { Id = "a1", Question = new Question(context) { Id = "q1" } };
			new Question(context) { Id = "q2" };
			context.Save();

			var editing = new ManagedObjectContext(_store);
			Answer stored = Fetch<Answer>(editing).Single();
			Question first = stored.Question;
			// The answer is moved to q2 and back to q1 before saving, so the saved link must still
			// be q1.
			stored.Question = Fetch(editing, Predicate<Question, string>.Equal("Id", "q2")).Single();
			stored.Question = first;
			editing.Save();

			Assert.Equal("q1", Fetch<Answer>(new ManagedObjectContext(_store)).Single().Question.Id);
		}

		[Fact]
		public void DeleteCascadesToAnswersAndNullifiesTheProduct()
		{
			var context = new ManagedObjectContext(_store);
			var product = new Product(context) { Id = "p1" };
			var question = new Question(context) { Id = "q1", Product = product };
			question.Answers.Add(new Answer(context) { Id = "a1" });
			context.Save();

			var deleting = new ManagedObjectContext(_store);
			// Deleting the question must remove its answer and leave the product with an empty
			// Questions set.
			Fetch<Question>(deleting).Single().Delete();
			deleting.Save();

			var fresh = new ManagedObjectContext(_store);
			Assert.Empty(Fetch<Question>(fresh));
			Assert.Empty(Fetch<Answer>(fresh));
			Assert.Empty(Fetch<Product>(fresh).Single().Questions);
		}

		[Fact]
		public void ResetEmptiesTheStore()
		{
			var context = new ManagedObjectContext(_store);
			new Product(context) { Id = "p1" };
			context.Save();

			// A new context fetching only p2 shows that Reset removed p1 from the store, not only
			// from this context.
			context.Reset();
			new Product(context) { Id = "p2" };
			context.Save();

			Assert.Equal(new[] { "p2" }, Fetch<Product>(new ManagedObjectContext(_store)).Select(p => p.Id));
		}
	}
}

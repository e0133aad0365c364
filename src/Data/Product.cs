/*
 * Models a question pack: fields and relationships read from the service's JSON, state kept on the
 * device, and scores derived from its quizzes and questions. Values are held through GetValue and
 * SetValue under the Attributes keys. Under OptIn only members marked JsonProperty come from JSON,
 * so Fetched, the score cache, Rating and several inverse links are not read from it.
 * PercentageLearned computes its share once and keeps it in CachedScore. InvalidateScore clears
 * that flag and the flags of the topics below, and the Category.IsLearned setter calls it on the
 * root topic's pack.
 */
using System;
using System.Collections.Generic;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.Service;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Product entity: a question pack or book. This class inherits from DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Products")]
	[JsonObject(MemberSerialization.OptIn)]
	[ServiceObject("product")]
	[ServiceResource("products")]
	public class Product : DalviniaEntity
	{
		#region Constructors

		public Product() { }

		public Product(string objectID) : base(objectID) { }

		public Product(ManagedObjectContext context) : base(context) { }

		public Product(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Properties

		/// <summary>
		/// Extends the inherited Id and CreatedAt keys. Other entities name these strings as their
		/// relationship inverses; for example, Category.Product names "Categories" and
		/// Examiner.Products names "Examiners". A renamed constant must be matched there.
		/// </summary>
		public new abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Type = "Type";

			public const string Title = "Title";

			public const string Author = "Author";

			public const string Fetched = "Fetched";

			public const string HasCachedScore = "HasCachedScore";

			public const string CachedScore = "CachedScore";

			/* Relationships */

			public const string Questions = "Questions";

			public const string Assets = "Assets";

			public const string Quizzes = "Quizzes";

			public const string Categories = "Categories";

			public const string Publisher = "Publisher";

			public const string Rating = "Rating";

			public const string SampleProduct = "SampleProduct";

			public const string FullProduct = "FullProduct";

			public const string RelatedProducts = "RelatedProducts";

			public const string RelatedFromProducts = "RelatedFromProducts";

			public const string Qualifications = "Qualifications";

			public const string SelectedInQualifications = "SelectedInQualifications";

			public const string Subjects = "Subjects";

			public const string SelectedInSubjects = "SelectedInSubjects";

			public const string Examiners = "Examiners";

			public const string Users = "Users";

			protected Attributes()
			{
			}
		}

		#region Attributes

		[JsonProperty("type")]
		[ManagedProperty(Attributes.Type)]
		public string Type
		{
			get { return GetValue<string>(Attributes.Type); }
			set { SetValue(Attributes.Type, value); }
		}

		[JsonProperty("title")]
		[ManagedProperty(Attributes.Title)]
		public string Title
		{
			get { return GetValue<string>(Attributes.Title); }
			set { SetValue(Attributes.Title, value); }
		}

		[JsonProperty("author")]
		[ManagedProperty(Attributes.Author)]
		public string Author
		{
			get { return GetValue<string>(Attributes.Author); }
			set { SetValue(Attributes.Author, value); }
		}

		/// <summary>
		/// Kept on the device only: set once the pack and its content have been downloaded.
		/// </summary>
		[ManagedProperty(Attributes.Fetched)]
		public bool Fetched
		{
			get { return GetValue<bool>(Attributes.Fetched); }
			set { SetValue(Attributes.Fetched, value); }
		}

		/// <summary>
		/// HasCachedScore and CachedScore back PercentageLearned. A false flag means CachedScore is
		/// stale, and it is recomputed on the next read.
		/// </summary>
		[ManagedProperty(Attributes.HasCachedScore)]
		public bool HasCachedScore
		{
			get { return GetValue<bool>(Attributes.HasCachedScore); }
			set { SetValue(Attributes.HasCachedScore, value); }
		}

		[ManagedProperty(Attributes.CachedScore)]
		public float CachedScore
		{
			get { return GetValue<float>(Attributes.CachedScore); }
			set { SetValue(Attributes.CachedScore, value); }
		}

		#endregion

		#region Relationships

		[JsonProperty("questions")]
		[ManagedRelationship(Attributes.Questions, typeof(Question), RelationshipType.ToMany, "Product", DeleteRule.Nullify)]
		public ManagedCollection<Question> Questions
		{
			get { return GetValue<ManagedCollection<Question>>(Attributes.Questions); }
		}

		[JsonProperty("assets")]
		[ManagedRelationship(Attributes.Assets, typeof(Asset), RelationshipType.ToMany, "Product", DeleteRule.Nullify)]
		public ManagedCollection<Asset> Assets
		{
			get { return GetValue<ManagedCollection<Asset>>(Attributes.Assets); }
		}

		/// <summary>
		/// Inverse of UserQuiz's QuestionPack relationship; it is not read from JSON.
		/// </summary>
		[ManagedRelationship(Attributes.Quizzes, typeof(UserQuiz), RelationshipType.ToMany, "QuestionPack", DeleteRule.Nullify)]
		public ManagedCollection<UserQuiz> Quizzes
		{
			get { return GetValue<ManagedCollection<UserQuiz>>(Attributes.Quizzes); }
		}

		/// <summary>
		/// The service lists every category of the pack here; only the root ones are kept
		/// (Dalvinia.Initialize), the others are reached through Category.Children.
		/// </summary>
		[JsonProperty("categories")]
		[ManagedRelationship(Attributes.Categories, typeof(Category), RelationshipType.ToMany, "Product", DeleteRule.Nullify)]
		public ManagedCollection<Category> Categories
		{
			get { return GetValue<ManagedCollection<Category>>(Attributes.Categories); }
		}

		/// <summary>
		/// Read from JSON, with Publisher.Products as its inverse. Nullify leaves the publisher in
		/// place when the pack is deleted.
		/// </summary>
		[JsonProperty("publisher")]
		[ManagedRelationship(Attributes.Publisher, typeof(Publisher), RelationshipType.ToOne, "Products", DeleteRule.Nullify)]
		public Publisher Publisher
		{
			get { return GetValue<Publisher>(Attributes.Publisher); }
			set { SetValue(Attributes.Publisher, value); }
		}

		/// <summary>
		/// Not read from JSON. Cascade means deleting the pack also deletes its Rating. A null
		/// Rating makes RagRating return 0.
		/// </summary>
		[ManagedRelationship(Attributes.Rating, typeof(Rating), RelationshipType.ToOne, "Product", DeleteRule.Cascade)]
		public Rating Rating
		{
			get { return GetValue<Rating>(Attributes.Rating); }
			set { SetValue(Attributes.Rating, value); }
		}

		/// <summary>
		/// The free sample of a full pack. Its inverse, FullProduct, is not read from JSON, so the
		/// service names the pair from the full pack's side.
		/// </summary>
		[JsonProperty("sample_product")]
		[ManagedRelationship(Attributes.SampleProduct, typeof(Product), RelationshipType.ToOne, "FullProduct", DeleteRule.Nullify)]
		public Product SampleProduct
		{
			get { return GetValue<Product>(Attributes.SampleProduct); }
			set { SetValue(Attributes.SampleProduct, value); }
		}

		[ManagedRelationship(Attributes.FullProduct, typeof(Product), RelationshipType.ToOne, "SampleProduct", DeleteRule.Nullify)]
		public Product FullProduct
		{
			get { return GetValue<Product>(Attributes.FullProduct); }
			set { SetValue(Attributes.FullProduct, value); }
		}

		/// <summary>
		/// A self-referencing many-to-many relationship: RelatedFromProducts is its inverse and
		/// lists the packs that name this one as related. Only this side is read from JSON.
		/// </summary>
		[JsonProperty("related_products")]
		[ManagedRelationship(Attributes.RelatedProducts, typeof(Product), RelationshipType.ToMany, "RelatedFromProducts", DeleteRule.Nullify)]
		public ManagedCollection<Product> RelatedProductsCollection
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.RelatedProducts); }
		}

		[ManagedRelationship(Attributes.RelatedFromProducts, typeof(Product), RelationshipType.ToMany, "RelatedProducts", DeleteRule.Nullify)]
		public ManagedCollection<Product> RelatedFromProducts
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.RelatedFromProducts); }
		}

		/// <summary>
		/// Qualifications, Subjects and Examiners are not read from the pack's JSON. They pair with
		/// Qualification.Products, Subject.Products and Examiner.Products, which are read from
		/// JSON.
		/// </summary>
		[ManagedRelationship(Attributes.Qualifications, typeof(Qualification), RelationshipType.ToMany, "Products", DeleteRule.Nullify)]
		public ManagedCollection<Qualification> Qualifications
		{
			get { return GetValue<ManagedCollection<Qualification>>(Attributes.Qualifications); }
		}

		/// <summary>
		/// Inverse of Qualification.SelectedProducts; like SelectedInSubjects, it is not read from
		/// JSON.
		/// </summary>
		[ManagedRelationship(Attributes.SelectedInQualifications, typeof(Qualification), RelationshipType.ToMany, "SelectedProducts", DeleteRule.Nullify)]
		public ManagedCollection<Qualification> SelectedInQualifications
		{
			get { return GetValue<ManagedCollection<Qualification>>(Attributes.SelectedInQualifications); }
		}

		[ManagedRelationship(Attributes.Subjects, typeof(Subject), RelationshipType.ToMany, "Products", DeleteRule.Nullify)]
		public ManagedCollection<Subject> Subjects
		{
			get { return GetValue<ManagedCollection<Subject>>(Attributes.Subjects); }
		}

		[ManagedRelationship(Attributes.SelectedInSubjects, typeof(Subject), RelationshipType.ToMany, "SelectedProducts", DeleteRule.Nullify)]
		public ManagedCollection<Subject> SelectedInSubjects
		{
			get { return GetValue<ManagedCollection<Subject>>(Attributes.SelectedInSubjects); }
		}

		[ManagedRelationship(Attributes.Examiners, typeof(Examiner), RelationshipType.ToMany, "Products", DeleteRule.Nullify)]
		public ManagedCollection<Examiner> Examiners
		{
			get { return GetValue<ManagedCollection<Examiner>>(Attributes.Examiners); }
		}

		[ManagedRelationship(Attributes.Users, typeof(User), RelationshipType.ToMany, "Products", DeleteRule.Nullify)]
		public ManagedCollection<User> Users
		{
			get { return GetValue<ManagedCollection<User>>(Attributes.Users); }
		}

		#endregion

		#endregion

		/// <summary>
		/// Copies RelatedProductsCollection into a new list on each read, so the result is a
		/// snapshot: later changes to the relationship do not show in it.
		/// </summary>
		public IReadOnlyList<Product> RelatedProducts
		{
			get { return new List<Product>(RelatedProductsCollection); }
		}

		/// <summary>
		/// Not stored; each read asks Dalvinia.IsDownloading about this pack.
		/// </summary>
		public bool IsDownloading
		{
			get { return Dalvinia.IsDownloading(this); }
		}

		/// <summary>
		/// The mean rating of the quizzes taken on this pack, from 0 to 1; 0 before any quiz.
		/// </summary>
		public float RagRating
		{
			get
			{
				// Reads Rating once into a local, then guards against both null and zero quizzes
				// so no division by zero occurs. For example, OverallRating 2.4 over 3 quizzes
				// gives 0.8.
				Rating rating = Rating;
				if (rating != null && rating.TotalQuizzes > 0)
					return rating.OverallRating / rating.TotalQuizzes;
				return 0.0f;
			}
		}

		/// <summary>
		/// The share of the pack's questions that are learnt, by their score or by a topic marked
		/// learned, kept in CachedScore until InvalidateScore.
		/// </summary>
		public float PercentageLearned
		{
			get
			{
				if (!HasCachedScore)
				{
					// The || stops at the first true test, so a question counts once even when
					// both tests hold. For example, 10 questions with 3 learnt and 2 more under a
					// topic marked learned give 5 / 10 = 0.5.
					int learnt = 0;
					foreach (Question question in Questions)
					{
						if (question.Learnt || IsInLearnedTopic(question.Category))
							learnt++;
					}

					// An empty pack yields 0 instead of dividing by zero. The float cast keeps the
					// division fractional; integer learnt / Count would give 0 for any share below
					// 1.
					CachedScore = Questions.Count > 0 ? (float)learnt / Questions.Count : 0.0f;
					HasCachedScore = true;
				}
				return CachedScore;
			}
		}

		/// <summary>
		/// Walks up from the question's topic through Parent, so a learned ancestor covers every
		/// topic below it. A question with no topic (null) returns false here.
		/// </summary>
		static bool IsInLearnedTopic(Category category)
		{
			for (; category != null; category = category.Parent)
				if (category.IsLearned)
					return true;
			return false;
		}

		/// <summary>
		/// Drops the cached scores of the pack and of its topics, after question scores change.
		/// </summary>
		public void InvalidateScore()
		{
			HasCachedScore = false;
			// Categories holds the root topics, and each Category.InvalidateScore recurses into
			// its Children, so the caches of the topics below the roots are cleared too.
			foreach (Category category in Categories)
			{
				category.InvalidateScore();
			}
		}
	}
}

/*
 * Defines the Question entity: text, difficulty, position and flags, plus file names for a
 * thumbnail, explanation thumbnail and intro text. Its relationships are answers, assets,
 * categories, product, attempts and score. Category presents the Categories collection as a single
 * value, and CategoryId mirrors it for JSON as "category_id", resolving incoming ids through
 * Context.FetchObjectWhere. Derived members pick the correct answers, judge Learnt from the linked
 * score, and turn stored file names into paths inside a product's unpacked assets.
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
    /// Question entity. This class inherits from DalviniaEntity.
    /// </summary>
    [Serializable]
    [ManagedEntity("Questions")]
	[JsonObject(MemberSerialization.OptIn)]
    [ServiceObject("question")]
    [ServiceResource("questions", true)]
    public class Question : DalviniaEntity
    {
        #region Constructors
	    public Question()
	    {
	    }

        public Question( string objectID )
            : base( objectID )
        {
		}

		public Question(ManagedObjectContext context)
			: base(context)
		{
		}

        public Question( ManagedObjectContext context, string objectID )
            : base( context, objectID )
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// A enumeration whose values specify the metadata keys
        /// available for an Question object, including inherited metadata keys.
        /// </summary>
        /// <remarks>After inheriting from this class, extend this enumeration to specify any additional metadata keys.</remarks>
        public new abstract class Attributes : DalviniaEntity.Attributes
        {
            public const string Text = "Text";

            public const string Difficulty = "Difficulty";

            public const string Explanation = "Explanation";

            public const string QuestionThumbnail = "QuestionThumbnail";

            public const string ExplanationThumbnail = "ExplanationThumbnail";

            public const string IntroTextFile = "IntroTextFile";

            public const string OrderMatters = "OrderMatters";

            public const string Sample = "Sample";

			public const string Position = "Position";

            public const string Categories = "Categories";

            public const string Answers = "Answers";

            public const string Assets = "Assets";

            public const string Product = "Product";

            public const string Attempts = "Attempts";

            public const string Score = "Score";

            protected Attributes()
            {
            }
        }

        #region Attributes

        [JsonProperty("text")]
        [ManagedProperty( Attributes.Text )]

        public string Text
        {
            get { return GetValue<string>( Attributes.Text ); }
            set { SetValue( Attributes.Text, value ); }
        }

        [JsonProperty("difficulty")]
        [ManagedProperty( Attributes.Difficulty )]

        public int Difficulty
        {
            get { return GetValue<int>( Attributes.Difficulty ); }
            set { SetValue( Attributes.Difficulty, value ); }
        }

        [JsonProperty("explanation")]
        [ManagedProperty( Attributes.Explanation )]

        public string Explanation
        {
            get { return GetValue<string>( Attributes.Explanation ); }
            set { SetValue( Attributes.Explanation, value ); }
        }

        /// <summary>
        /// Holds a file name rather than a path. GetThumbnailPath resolves it against a product's
        /// unpacked assets.
        /// </summary>
        [JsonProperty("question_thumbnail")]
        [ManagedProperty( Attributes.QuestionThumbnail )]

        public string QuestionThumbnail
        {
            get { return GetValue<string>( Attributes.QuestionThumbnail ); }
            set { SetValue( Attributes.QuestionThumbnail, value ); }
        }

        [JsonProperty("explanation_thumbnail")]
        [ManagedProperty( Attributes.ExplanationThumbnail )]

        public string ExplanationThumbnail
        {
            get { return GetValue<string>( Attributes.ExplanationThumbnail ); }
            set { SetValue( Attributes.ExplanationThumbnail, value ); }
        }

        /// <summary>
        /// Also a bare file name, resolved by GetPassagePath.
        /// </summary>
        [JsonProperty("intro_text_file")]
        [ManagedProperty( Attributes.IntroTextFile )]

        public string IntroTextFile
        {
            get { return GetValue<string>( Attributes.IntroTextFile ); }
            set { SetValue( Attributes.IntroTextFile, value ); }
        }

        [JsonProperty("order_matters")]
        [ManagedProperty( Attributes.OrderMatters )]

        public bool OrderMatters
        {
            get { return GetValue<bool>( Attributes.OrderMatters ); }
            set { SetValue( Attributes.OrderMatters, value ); }
        }

        [JsonProperty("sample")]
        [ManagedProperty( Attributes.Sample )]

        public bool Sample
        {
            get { return GetValue<bool>( Attributes.Sample ); }
            set { SetValue( Attributes.Sample, value ); }
        }

		[JsonProperty("position")]
		[ManagedProperty( Attributes.Position )]
		public int Position
		{
			get { return GetValue<int> (Attributes.Position); }
			set { SetValue (Attributes.Position, value); }
		}

		/// <summary>
		/// It has no ManagedProperty, so nothing is stored under this name. The value always comes
		/// from, and goes to, the Category relationship.
		/// </summary>
		[JsonProperty("category_id")]
		public string CategoryId
		{
			get 
			{
				// Null when Categories yields no category.
				return Category != null ? Category.Id : null;
			}

			set
			{
				if (value != null)
				{
					string actualId = Category != null ? Category.Id : null;
					// A context fetch happens only when the incoming id differs from the current
					// category's. Setting the same id twice therefore does nothing.
					if (actualId != value)
					{
						// Whatever the fetch returns is assigned through the Category setter. A
						// null result takes that setter's else branch and clears Categories.
						Category = Context.FetchObjectWhere<Category> ("Id", value);
					}
				} 
				else 
				{
					// A null id clears the category only if one is set. With no category, the
					// setter does nothing.
					if (Category != null)
					{
						Category = null;
					}
				}
			}
		}

        #endregion

        #region Relationships

		/// <summary>
		/// Categories is serialized as "categories" alongside the single "category_id". Both
		/// describe the same collection.
		/// </summary>
		[JsonProperty("categories")]
		[ManagedRelationship( Attributes.Categories, typeof( global::Dalvinia.Data.Category ), RelationshipType.ToMany, "Questions", DeleteRule.Nullify )]

		public ManagedCollection<Category> Categories
		{
			get { return GetValue<ManagedCollection<Category>>( Attributes.Categories ); }
		}

        [JsonProperty("answers")]
        [ManagedRelationship( Attributes.Answers, typeof( global::Dalvinia.Data.Answer ), RelationshipType.ToMany, "Question", DeleteRule.Cascade )]

        public ManagedCollection<Answer> Answers
        {
            get { return GetValue<ManagedCollection<Answer>>( Attributes.Answers ); }
        }

        [JsonProperty("assets")]
        [ManagedRelationship( Attributes.Assets, typeof( global::Dalvinia.Data.Asset ), RelationshipType.ToMany, "Questions", DeleteRule.Cascade )]

        public ManagedCollection<Asset> Assets
        {
            get { return GetValue<ManagedCollection<Asset>>( Attributes.Assets ); }
        }

		/// <summary>
		/// This is a single-valued view over Categories with no relationship of its own, and it
		/// carries no JsonProperty.
		/// </summary>
		public Category Category
		{
			get { return Categories.SomeObject; }
			set
			{
				// Clearing first means that after any assignment Categories holds at most the one
				// category assigned. For example, setting category B when A was present leaves
				// only B.
				Categories.Clear ();
				if (value != null) 
				{
					Categories.Add (value);
					// CategoryId now reads back from Categories, so this branch runs only if the
					// collection does not yield the added category. The two setters call each
					// other only while their ids disagree.
					if (CategoryId != value.Id)
					{
						CategoryId = value.Id;
					}
				} 
				else 
				{
					// Without a Category, the CategoryId getter already returns null, so this
					// guard normally skips the call.
					if (CategoryId != null)
							{
								CategoryId = null;
							}
				}
			}
		}

        /// <summary>
        /// GetAssetFilePath takes a product as an argument and does not read this relationship.
        /// </summary>
        [ManagedRelationship( Attributes.Product, typeof( global::Dalvinia.Data.Product ), RelationshipType.ToOne, "Questions", DeleteRule.Nullify )]

        public Product Product
        {
            get { return GetValue<Product>( Attributes.Product ); }
            set { SetValue( Attributes.Product, value ); }
        }

        /// Question has many Attempt relationships.<br />
        /// Those relationships are now all many to one relationships
        [ManagedRelationship( Attributes.Attempts, typeof( global::Dalvinia.Data.QuestionAttempt ), RelationshipType.ToMany, "Question", DeleteRule.Cascade )]

        public ManagedCollection<QuestionAttempt> Attempts
        {
            get { return GetValue<ManagedCollection<QuestionAttempt>>( Attributes.Attempts ); }
        }

        /// <summary>
        /// Score is read by Learnt and is not serialized.
        /// </summary>
        [ManagedRelationship( Attributes.Score, typeof( global::Dalvinia.Data.QuestionScore ), RelationshipType.ToOne, "Question", DeleteRule.Nullify )]

        public QuestionScore Score
        {
            get { return GetValue<QuestionScore>( Attributes.Score ); }
            set { SetValue( Attributes.Score, value ); }
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns the first answer with Correct set, in the order Answers enumerates. It returns
        /// null when none is correct, and further correct answers are ignored.
        /// </summary>
        public Answer CorrectAnswer
        {
            get 
            {
                foreach (Answer answer in Answers)
                {
                    if (answer.Correct)
                        return answer;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds a new list on every call and returns an empty list, not null, when no answer is
        /// correct.
        /// </summary>
        public IEnumerable<Answer> CorrectAnswers
        {
            get 
            {
                List<Answer> returnAnswers = new List<Answer>();
                foreach (Answer answer in Answers)
                {
                    if (answer.Correct)
                        returnAnswers.Add(answer);
                }
                return returnAnswers;
            }
        }

        /// <summary>
        /// With a linked score, a Score.Score of 1 or more counts as learnt and 0 does not. Without
        /// a linked score, the result is false.
        /// </summary>
        public bool Learnt
        {
            get
            {
                if (Score != null)
                {
                    return Score.Score >= 1;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The three path helpers differ only in which stored file name they pass to
        /// GetAssetFilePath.
        /// </summary>
        public string GetThumbnailPath(Product product)
        {
            return GetAssetFilePath(product, QuestionThumbnail);
        }

        public string GetPassagePath(Product product)
        {
            return GetAssetFilePath(product, IntroTextFile);
        }

        public string GetExplanationThumbnailPath(Product product)
        {
            return GetAssetFilePath(product, ExplanationThumbnail);
        }

        /// <summary>
        /// Looks for the named file in the extracted archives of the pack; null when there is none.
        /// </summary>
        string GetAssetFilePath(Product product, string fileName)
        {
            // A missing product or an empty stored name short-circuits to null before any
            // file-system check.
            if (product == null || string.IsNullOrEmpty(fileName))
                return null;

            // Walks product.Assets in collection order, and the first match wins. If two unpacked
            // assets contain the same name, the earlier one is used.
            foreach (Asset asset in product.Assets)
            {
                // Only assets carrying a zip, book-zip or all-assets marker are searched. Plain
                // files are skipped, even if their names match.
                if (asset.NeedsUnzipping)
                {
                    // Path.Combine returns fileName unchanged when fileName is rooted, which
                    // bypasses the asset directory.
                    string path = System.IO.Path.Combine(asset.LocalFilePath, fileName);
                    // Existence is checked on disk at call time, so an asset that is not yet
                    // unpacked is passed over.
                    if (System.IO.File.Exists(path))
                        return path;
                }
            }
            // Null when no product or asset supplies the file.
            return null;
        }
    }
}

/*
 * Defines a quiz result that is stored and serialized as a kind of Product. Each property reads
 * and writes its value through GetValue and SetValue, keyed by a name from the nested Attributes
 * constants. The QuestionPackId and QuestionPack setters keep each other in step, so setting
 * either one also updates the other. QuizRating is computed from Result and TotalQuestions rather
 * than stored.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
    [Serializable]
    [ManagedEntity("UserQuizzes"), JsonObject(MemberSerialization.OptIn)]
    public class UserQuiz : Product
    {
        public UserQuiz()
        {
        }

        public UserQuiz(string objectID)
            : base(objectID)
        {
        }

        public UserQuiz(ManagedObjectContext context)
            : base(context)
        {
            // Only the two context constructors set Type to "quiz"; the parameterless and id-only
            // constructors leave it to the base class.
            Type = "quiz";
        }

        public UserQuiz(ManagedObjectContext context, string objectID)
            : base(context, objectID)
        {
            Type = "quiz";
        }

        [JsonProperty("created_by_id")]
        [ManagedProperty(Attributes.CreatedById)]
        public string CreatedById
        {
            get { return GetValue<string>(Attributes.CreatedById); }
            set { SetValue(Attributes.CreatedById, value); }
        }

        [JsonProperty("question_pack_id")]
        [ManagedProperty(Attributes.QuestionPackId)]
        public string QuestionPackId
        {
            get { return GetValue<string>(Attributes.QuestionPackId); }
            set
            {
                SetValue(Attributes.QuestionPackId, value);

                // Setting the id looks up the matching Product in the context and assigns it to
                // QuestionPack. The inequality check is what stops the two setters from calling
                // each other forever: QuestionPack's setter calls back here only when the ids
                // differ, and after that the ids match.
                if (value != null)
                {
                    Product product = Context.FetchObjectWhere<Product>("Id", value);
                    if (QuestionPack != product) QuestionPack = product;
                }
                else
                {
                    // Clearing the id also clears the related pack, but only if one is set, so the
                    // null case ends after a single round trip.
                    if (QuestionPack != null) QuestionPack = null;
                }
            }
        }

        [JsonProperty("result")]
        [ManagedProperty(Attributes.Result)]
        public int Result
        {
            get { return GetValue<int>(Attributes.Result); }
            set { SetValue(Attributes.Result, value); }
        }

        [ManagedProperty(Attributes.QuestionsSkipped)]
        public int QuestionsSkipped
        {
            get { return GetValue<int>(Attributes.QuestionsSkipped); }
            set { SetValue(Attributes.QuestionsSkipped, value); }
        }

        [JsonProperty("total_questions")]
        [ManagedProperty(Attributes.TotalQuestions)]
        public int TotalQuestions
        {
            get { return GetValue<int>(Attributes.TotalQuestions); }
            set { SetValue(Attributes.TotalQuestions, value); }
        }

        [ManagedRelationship(Attributes.Category, typeof(Category), RelationshipType.ToOne, "Quizzes", DeleteRule.Nullify)]
        public Category Category
        {
            get { return GetValue<Category>(Attributes.Category); }
            set { SetValue(Attributes.Category, value); }
        }

        [JsonProperty("question_pack")]
        [ManagedRelationship(Attributes.QuestionPack, typeof(Product), RelationshipType.ToOne, "Quizzes", DeleteRule.Nullify)]
        public Product QuestionPack
        {
            get { return GetValue<Product>(Attributes.QuestionPack); }
            set
            {
                SetValue(Attributes.QuestionPack, value);

                // This mirrors the id setter. For a pack whose Id is "p1", QuestionPackId becomes
                // "p1"; that call fetches a product and calls back here only if the fetched
                // product differs from the pack just stored.
                if (value != null)
                {
                    if (QuestionPackId != value.Id) QuestionPackId = value.Id;
                }
                else
                {
                    if (QuestionPackId != null) QuestionPackId = null;
                }
            }
        }

        [ManagedRelationship(Attributes.QuizAttempts, typeof(QuizAttempt), RelationshipType.ToMany, "Quiz", DeleteRule.Cascade)]
        public ManagedCollection<QuizAttempt> QuizAttempts
        {
            get { return GetValue<ManagedCollection<QuizAttempt>>(Attributes.QuizAttempts); }
        }

        [ManagedRelationship(Attributes.QuestionAttempts, typeof(QuestionAttempt), RelationshipType.ToMany, "Quiz", DeleteRule.Cascade)]
        public ManagedCollection<QuestionAttempt> QuestionAttempts
        {
            get { return GetValue<ManagedCollection<QuestionAttempt>>(Attributes.QuestionAttempts); }
        }

        public float QuizRating
        {
            get
            {
                int totalQuestions = TotalQuestions;
                // Result divided by TotalQuestions gives a fraction, for example 7 and 10 give
                // 0.7. When the total is zero or negative the rating is 0, which avoids the NaN or
                // Infinity that float division by zero would produce.
                if (totalQuestions > 0) return (float)Result / (float)totalQuestions;
                return 0.0F;
            }
        }

        #region Attributes

        /// <summary>
        /// These names are the keys used by GetValue, SetValue and the Managed attributes, so
        /// renaming one changes which stored value a property reads.
        /// </summary>
        public abstract class Attributes : Product.Attributes
        {
            public const string CreatedById = "CreatedById";
            public const string QuestionPackId = "QuestionPackId";
            public const string Result = "Result";
            public const string QuestionsSkipped = "QuestionsSkipped";
            public const string TotalQuestions = "TotalQuestions";
            public const string Category = "Category";
            public const string QuestionPack = "QuestionPack";
            public const string QuizAttempts = "QuizAttempts";
            public const string QuestionAttempts = "QuestionAttempts";
        }

        #endregion Attributes
    }
}

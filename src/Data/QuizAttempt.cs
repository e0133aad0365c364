/*
 * Defines the QuizAttempt entity, holding two integer values, Result and Questions, and a to-one
 * link to the UserQuiz it belongs to. All three carry JsonProperty, so they serialize as "result",
 * "questions" and "quiz". Values go through GetValue and SetValue, keyed by the Attributes
 * constants. Service attributes tag the class with the names "quiz" and "quizzes" and the
 * parameter pair "slim"/"true".
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.Service;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
    /// <summary>
    /// QuizAttempt entity. This class inherits from DalviniaEntity.
    /// </summary>
    [Serializable]
    [ManagedEntity( "QuizAttempts" )]
	[JsonObject(MemberSerialization.OptIn)]
    [ServiceObject("quiz")]
	[ServiceResource("quizzes", false)]
	[ServiceParameter("slim","true")]
    public class QuizAttempt : DalviniaEntity
    {
        #region Constructors
	    public QuizAttempt()
	    {
	    }

        public QuizAttempt( string objectID )
            : base( objectID )
        {
		}

		public QuizAttempt(ManagedObjectContext context)
			: base(context)
		{
		}

        public QuizAttempt( ManagedObjectContext context, string objectID )
            : base( context, objectID )
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// A enumeration whose values specify the metadata keys
        /// available for an QuizAttempt object, including inherited metadata keys.
        /// </summary>
        /// <remarks>After inheriting from this class, extend this enumeration to specify any additional metadata keys.</remarks>
        public new abstract class Attributes : DalviniaEntity.Attributes
        {
            public const string Result = "Result";

		    /// <summary>
		    /// The key names an int property, not a relationship to Question entities, despite
		    /// sharing its name with the Question relationships elsewhere.
		    /// </summary>
		    public const string Questions = "Questions";

            public const string Quiz = "Quiz";

            protected Attributes()
            {
            }
        }

        #region Attributes

		[JsonProperty("result")]
        [ManagedProperty( Attributes.Result )]
        public int Result
        {
            get { return GetValue<int>( Attributes.Result ); }
            set { SetValue( Attributes.Result, value ); }
        }

	    [JsonProperty("questions")]
	    [ManagedProperty( Attributes.Questions )]
	    public int Questions
	    {
		    get { return GetValue<int>( Attributes.Questions ); }
		    set { SetValue( Attributes.Questions, value ); }
	    }

        #endregion

        #region Relationships

		/// <summary>
		/// Unlike most relationships in these entities, this one is serialized. It names
		/// "QuizAttempts" as the inverse on UserQuiz and declares Nullify.
		/// </summary>
		[JsonProperty("quiz")]
        [ManagedRelationship( Attributes.Quiz, typeof( global::Dalvinia.Data.UserQuiz ), RelationshipType.ToOne, "QuizAttempts", DeleteRule.Nullify )]

        public UserQuiz Quiz
        {
            get { return GetValue<UserQuiz>( Attributes.Quiz ); }
            set { SetValue( Attributes.Quiz, value ); }
        }

        #endregion

        #endregion
    }
}

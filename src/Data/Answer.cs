/*
 * Defines the Answer entity. Its Text, Correct and Position values are read and written through
 * GetValue and SetValue, keyed by the string constants in Attributes. With
 * MemberSerialization.OptIn, only members that carry JsonProperty reach JSON, so the Question and
 * SelectedInAttempts relationships stay out of an answer's JSON. The relationship attributes name
 * the inverse members on the other entity. "Answers" here pairs with Question.Answers, which in
 * turn names "Question" back.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.IO;
using Newtonsoft.Json;
using Dalvinia.Service;

namespace Dalvinia.Data
{
    /// <summary>
    /// Answer entity. This class inherits from DalviniaEntity.
    /// </summary>
    [Serializable]
    [ServiceObject("answer")]
    [ManagedEntity("Answers")]
	[JsonObject(MemberSerialization.OptIn)]
    public class Answer : DalviniaEntity
    {
        #region Constructors
	    public Answer()
	    {
	    }

        public Answer( string objectID )
            : base( objectID )
        {
		}

		public Answer(ManagedObjectContext context)
			: base(context)
		{
		}

        public Answer( ManagedObjectContext context, string objectID )
            : base( context, objectID )
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// A enumeration whose values specify the metadata keys
        /// available for an Answer object, including inherited metadata keys.
        /// </summary>
        /// <remarks>After inheriting from this class, extend this enumeration to specify any additional metadata keys.</remarks>
        public new abstract class Attributes : DalviniaEntity.Attributes
        {
            /// <summary>
            /// Each constant is used both in the ManagedProperty or ManagedRelationship attribute
            /// and in the accessor calls, so renaming a value changes the stored key on both sides
            /// together.
            /// </summary>
            public const string Text = "Text";

            public const string Correct = "Correct";

			public const string Position = "Position";

            public const string Question = "Question";

            public const string SelectedInAttempts = "SelectedInAttempts";

            protected Attributes()
            {
            }
        }

        #region Attributes

        /// <summary>
        /// The JSON name "text" is separate from the stored key "Text", so either can change
        /// without touching the other.
        /// </summary>
        [JsonProperty("text")]
        [ManagedProperty( Attributes.Text )]

        public string Text
        {
            get { return GetValue<string>( Attributes.Text ); }
            set { SetValue( Attributes.Text, value ); }
        }

        [JsonProperty("correct")]
        [ManagedProperty( Attributes.Correct )]

        public bool Correct
        {
            get { return GetValue<bool>( Attributes.Correct ); }
            set { SetValue( Attributes.Correct, value ); }
        }

		[JsonProperty("position")]
		[ManagedProperty( Attributes.Position )]
		public int Position
		{
			get { return GetValue<int>( Attributes.Position ); }
			set { SetValue( Attributes.Position, value ); }
		}
        #endregion

        #region Relationships

        /// <summary>
        /// Declares Nullify on this side, while Question.Answers declares Cascade toward answers.
        /// </summary>
        [ManagedRelationship( Attributes.Question, typeof( global::Dalvinia.Data.Question ), RelationshipType.ToOne, "Answers", DeleteRule.Nullify )]

        public Question Question
        {
            get { return GetValue<Question>( Attributes.Question ); }
            set { SetValue( Attributes.Question, value ); }
        }

        /// <summary>
        /// The property has no setter, so membership is changed through the returned collection. It
        /// carries no JsonProperty, so attempts are never serialized with the answer.
        /// </summary>
        [ManagedRelationship( Attributes.SelectedInAttempts, typeof( global::Dalvinia.Data.QuestionAttempt ), RelationshipType.ToMany, "SelectedAnswer", DeleteRule.Cascade )]

        public ManagedCollection<QuestionAttempt> SelectedInAttempts
        {
            get { return GetValue<ManagedCollection<QuestionAttempt>>( Attributes.SelectedInAttempts ); }
        }

        #endregion

        #endregion
    }
}

/*
 * Records one step of a quiz: the question shown, the answer chosen and the seconds spent, linked
 * to its quiz through Quiz. It derives from ManagedObject without an Id. None of its members carry
 * JsonProperty, so under OptIn it is never read from or written to the service's JSON.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// One question of a quiz and the answer picked for it.
	/// </summary>
	[Serializable]
	[ManagedEntity("QuestionAttempts")]
	[JsonObject(MemberSerialization.OptIn)]
	public class QuestionAttempt : ManagedObject
	{
		public QuestionAttempt() { }

		public QuestionAttempt(string objectID) : base(objectID) { }

		public QuestionAttempt(ManagedObjectContext context) : base(context) { }

		public QuestionAttempt(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		public abstract class Attributes
		{
			public const string TimeTaken = "TimeTaken";

			public const string SelectedAnswer = "SelectedAnswer";

			public const string Question = "Question";

			public const string Quiz = "Quiz";
		}

		/// <summary>
		/// Seconds spent on the question, kept so an unfinished quiz keeps its time.
		/// </summary>
		[ManagedProperty(Attributes.TimeTaken)]
		public double TimeTaken
		{
			get { return GetValue<double>(Attributes.TimeTaken); }
			set { SetValue(Attributes.TimeTaken, value); }
		}

		/// <summary>
		/// A null SelectedAnswer means no answer is linked. Under Nullify, deleting the answer
		/// clears this link and keeps the attempt.
		/// </summary>
		[ManagedRelationship(Attributes.SelectedAnswer, typeof(Answer), RelationshipType.ToOne, "SelectedInAttempts", DeleteRule.Nullify)]
		public Answer SelectedAnswer
		{
			get { return GetValue<Answer>(Attributes.SelectedAnswer); }
			set { SetValue(Attributes.SelectedAnswer, value); }
		}

		/// <summary>
		/// Inverse of the question's Attempts relationship.
		/// </summary>
		[ManagedRelationship(Attributes.Question, typeof(Question), RelationshipType.ToOne, "Attempts", DeleteRule.Nullify)]
		public Question Question
		{
			get { return GetValue<Question>(Attributes.Question); }
			set { SetValue(Attributes.Question, value); }
		}

		/// <summary>
		/// Inverse of UserQuiz.QuestionAttempts. Nullify here means deleting an attempt does not
		/// delete its quiz.
		/// </summary>
		[ManagedRelationship(Attributes.Quiz, typeof(UserQuiz), RelationshipType.ToOne, "QuestionAttempts", DeleteRule.Nullify)]
		public UserQuiz Quiz
		{
			get { return GetValue<UserQuiz>(Attributes.Quiz); }
			set { SetValue(Attributes.Quiz, value); }
		}
	}
}

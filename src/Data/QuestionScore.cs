/*
 * Defines a stored score record tied to one question. Its fields read and write through the base
 * class's keyed GetValue and SetValue store, and its opt-in JSON form carries only the id and the
 * score.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalvinia.Data
{
	[JsonObject(MemberSerialization.OptIn), Serializable, ManagedEntity("QuestionScores")]
	public class QuestionScore : ManagedObject
	{
		public QuestionScore() {
		}
		
		public QuestionScore(string objectID)
			: base(objectID) {
		}
		
		public QuestionScore(ManagedObjectContext context)
			: base(context) {
		}
		
		public QuestionScore(ManagedObjectContext context, string objectID)
			: base(context, objectID) {
		}
		
		
	    /// <summary>
	    /// Constant key strings that match the names passed to GetValue and SetValue below.
	    /// </summary>
	    public abstract class Attributes
		{	
		    public const string QuestionId = "QuestionId";
		    public const string Score = "Score";
		    public const string Question = "Question";
		}
		
		[JsonProperty("id"), ManagedProperty("QuestionId")]
		public string QuestionId
		{
			get { return GetValue<string>("QuestionId"); }
			// Non-empty ids pass through ToLongUUID before storage, while null and empty strings
			// are stored unchanged.
			set { SetValue<string>("QuestionId", !string.IsNullOrEmpty(value) ? value.ToLongUUID() : value); }
		}
		[JsonProperty("score"), ManagedProperty("Score")]
		public int Score
		{
			get { return GetValue<int>("Score"); }
			set { SetValue<int>("Score", value); }
		}		
		/// <summary>
		/// This property has no JsonProperty, so it is left out of JSON. The relationship names
		/// Score as its inverse and uses the Nullify delete rule.
		/// </summary>
		[ManagedRelationship("Question", typeof(Question), RelationshipType.ToOne, "Score", DeleteRule.Nullify)]
		public Question Question
		{
			get { return GetValue<Question>("Question"); }
			set { SetValue<Question>("Question", value); }
		}
	}
}

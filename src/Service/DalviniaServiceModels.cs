/*
 * Defines the JSON shapes exchanged with the service: a quiz attempt form, learned and viewed
 * category records, a location, and avatar and qualification forms for a user. Each class opts in,
 * so only members marked JsonProperty are written or read. QuizForm holds its product and flattens
 * a question-to-answer map into question ids and a question-id-to-answer-id map, and it sends
 * those instead of the map.
 */
using System;
using System.Collections.Generic;
using Dalvinia.Service;
using Newtonsoft.Json;
using Dalvinia.Data;

namespace Dalvinia.Service
{
    [Serializable]
	[JsonObject(MemberSerialization.OptIn)]
    public class QuizProduct
	{
		[JsonProperty("question_pack_id")]
		public String QuestionPackId { get; set; }

		[JsonProperty("name")]
		public String Name { get; set; }
    }

	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class QuizForm
    {
		/// <summary>
		/// These three are created in the constructor and never replaced, so Product, Questions and
		/// AnswersForQuestionsById always hand back the same instances.
		/// </summary>
		private QuizProduct _product;
		private List<String> _questions;
		private Dictionary<String, String> _answersForQuestionsById;

		public QuizForm()
		{
			_product = new QuizProduct();
			_questions = new List<string>();
			_answersForQuestionsById = new Dictionary<String, String>();
		}

		/// <summary>
		/// QuestionPackId and Name read and write _product, so they reach the JSON only nested
		/// under "product".
		/// </summary>
		public String QuestionPackId { get { return _product.QuestionPackId; } set { _product.QuestionPackId = value; } }
		public String Name { get { return _product.Name; } set { _product.Name = value; } }
		/// <summary>
		/// Not serialized itself; only the ids that its setter copies out are sent.
		/// </summary>
		Dictionary<Question, Answer> _questionsAndAnswers;
		public Dictionary<Question, Answer> QuestionsAndAnswers 
		{ 
			get { return _questionsAndAnswers; } 
			set 
			{ 
				_questionsAndAnswers = value;
				// Each assignment rebuilds both id collections from scratch, and assigning null
				// leaves them empty.
				_questions.Clear();
				_answersForQuestionsById.Clear();
				if(value != null)
				{
					foreach(var question in value.Keys)
					{
						// Every key adds its id, but only the first answer for an id is kept: two
						// Question keys both with id "q1" give Questions ["q1", "q1"] and a single
						// "q1" answer entry.
						_questions.Add(question.Id);

						var answer = value[question];
						if(_answersForQuestionsById.ContainsKey(question.Id) == false)
						{
							if(answer != null)
							{
								_answersForQuestionsById.Add(question.Id, answer.Id);
							}
							else
							{
								// A question with no answer is still listed, mapped to null.
								_answersForQuestionsById.Add(question.Id, null);
							}
						}
					}
				}
			} 
		}

		[JsonProperty("attempt")]
		public Int32 AttemptScore { get; set; }

		[JsonProperty("product")]
		public QuizProduct Product { get { return _product; } }

		[JsonProperty("product_type")]
		public String ProductType { get { return "quiz"; } }

		[JsonProperty("questions")]
		public List<String> Questions { get { return _questions; } }

		[JsonProperty("answers")]
		public Dictionary<String, String> AnswersForQuestionsById { get { return _answersForQuestionsById; } }
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [ServiceObject("learnt")]
    [ServiceResource("users/me/learned", overrideType: true)]
	public class CategoryLearnt
    {
        [JsonProperty("category_id")]
        public String CategoryId { get; set; }

        [JsonProperty("level")]
        public String Level { get; set; }

        [JsonProperty("category")]
        public Category Category { get; set; }
    }

	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	[ServiceObject("viewed")]
    [ServiceResource("users/me/viewed", overrideType: true)]
	public class CategoryViewed
    {
		[JsonProperty("category_id")]
		public String CategoryId { get; set; }

		[JsonProperty("category")]
		public Category Category { get; set; }
    }

	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class Location
    {
        [JsonProperty("latitude")]
        public Int32 Latitude { get; set; }

		[JsonProperty("longitude")]
		public Int32 Longitude { get; set; }
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Avatar
    {
        [JsonProperty("original_filename")]
        public String OriginalFilename { get; set; }

        [JsonProperty("base64_data")]
        public String Base64Data { get; set; }

        [JsonProperty("content_type")]
        public String ContentType { get; set; }
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class UserAvatarForm
    {
        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("avatar")]
        public Avatar Avatar { get; set; }
    }

    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class UserQualificationForm
    {
        [JsonProperty("add_qualification")]
        public String AddQualification { get; set; }

		[JsonProperty("remove_qualification")]
		public String RemoveQualification { get; set; }

		[JsonProperty("add_subject")]
		public Dictionary<String, String> AddSubject { get; set; } = new Dictionary<String, String>();

		[JsonProperty("remove_subject")]
		public Dictionary<String, String> RemoveSubject { get; set; } = new Dictionary<String, String>();

        [JsonProperty("user")]
        public User User { get; set; }
    }
}

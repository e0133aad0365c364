using System;
using System.Collections.Generic;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Category entity: a topic of a pack, possibly under a parent topic. This class inherits from
	/// DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Categories")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Category : DalviniaEntity
	{
		#region Constructors

		public Category() { }

		public Category(string objectID) : base(objectID) { }

		public Category(ManagedObjectContext context) : base(context) { }

		public Category(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Properties

		public new abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Name = "Name";

			public const string IsLearned = "IsLearned";

			public const string FullContentCount = "FullContentCount";

			public const string HasCachedScore = "HasCachedScore";

			public const string CachedScore = "CachedScore";

			/* Relationships */

			public const string Questions = "Questions";

			public const string Quizzes = "Quizzes";

			public const string Parent = "Parent";

			public const string Children = "Children";

			public const string Product = "Product";

			protected Attributes()
			{
			}
		}

		#region Attributes

		[JsonProperty("name")]
		[ManagedProperty(Attributes.Name)]
		public string Name
		{
			get { return GetValue<string>(Attributes.Name); }
			set { SetValue(Attributes.Name, value); }
		}

		/// <summary>
		/// Marked by the user; the service learns of it through Dalvinia.MarkCategoryAsLearned.
		/// </summary>
		[ManagedProperty(Attributes.IsLearned)]
		public bool IsLearned
		{
			get { return GetValue<bool>(Attributes.IsLearned); }
			set
			{
				SetValue(Attributes.IsLearned, value);
				Category root = this;
				while (root.Parent != null)
					root = root.Parent;
				if (root.Product != null)
					root.Product.InvalidateScore();
			}
		}

		/// <summary>
		/// The number of questions this topic has in the full pack, told by the service for the
		/// topics of a sample.
		/// </summary>
		[JsonProperty("full_content_count")]
		[ManagedProperty(Attributes.FullContentCount)]
		public int FullContentCount
		{
			get { return GetValue<int>(Attributes.FullContentCount); }
			set { SetValue(Attributes.FullContentCount, value); }
		}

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

		/// <summary>
		/// Exists only for JSON, like Question.CategoryId: the parent must already be in the
		/// context, so the service lists parents before their children.
		/// </summary>
		[JsonProperty("parent_id")]
		public string ParentId
		{
			get { return Parent != null ? Parent.Id : null; }
			set { Parent = value != null ? Context.FetchObjectWhere<Category>("Id", value) : null; }
		}

		#endregion

		#region Relationships

		[ManagedRelationship(Attributes.Questions, typeof(Question), RelationshipType.ToMany, "Categories", DeleteRule.Nullify)]
		public ManagedCollection<Question> Questions
		{
			get { return GetValue<ManagedCollection<Question>>(Attributes.Questions); }
		}

		[ManagedRelationship(Attributes.Quizzes, typeof(UserQuiz), RelationshipType.ToMany, "Category", DeleteRule.Nullify)]
		public ManagedCollection<UserQuiz> Quizzes
		{
			get { return GetValue<ManagedCollection<UserQuiz>>(Attributes.Quizzes); }
		}

		[ManagedRelationship(Attributes.Parent, typeof(Category), RelationshipType.ToOne, "Children", DeleteRule.Nullify)]
		public Category Parent
		{
			get { return GetValue<Category>(Attributes.Parent); }
			set { SetValue(Attributes.Parent, value); }
		}

		[ManagedRelationship(Attributes.Children, typeof(Category), RelationshipType.ToMany, "Parent", DeleteRule.Cascade)]
		public ManagedCollection<Category> Children
		{
			get { return GetValue<ManagedCollection<Category>>(Attributes.Children); }
		}

		[ManagedRelationship(Attributes.Product, typeof(Product), RelationshipType.ToOne, "Categories", DeleteRule.Nullify)]
		public Product Product
		{
			get { return GetValue<Product>(Attributes.Product); }
			set { SetValue(Attributes.Product, value); }
		}

		#endregion

		#endregion

		public string Title
		{
			get { return Name; }
		}

		public bool IsRoot
		{
			get { return Parent == null; }
		}

		public bool HasChildren
		{
			get { return Children.Count > 0; }
		}

		/// <summary>
		/// The questions of this topic and of all its subtopics.
		/// </summary>
		public int ContentCount
		{
			get
			{
				int count = Questions.Count;
				foreach (Category child in Children)
				{
					count += child.ContentCount;
				}
				return count;
			}
		}

		/// <summary>
		/// True once any question of the topic or its subtopics has a score.
		/// </summary>
		public bool HasRating
		{
			get
			{
				foreach (Question question in Questions)
				{
					if (question.Score != null)
						return true;
				}
				foreach (Category child in Children)
				{
					if (child.HasRating)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// The share of the topic's questions, subtopics included, that are learnt, from 0 to 1;
		/// kept in CachedScore until InvalidateScore.
		/// </summary>
		public float RagRating
		{
			get
			{
				if (!HasCachedScore)
				{
					int count = ContentCount;
					CachedScore = count > 0 ? (float)LearntCount / count : 0.0f;
					HasCachedScore = true;
				}
				return CachedScore;
			}
		}

		public void InvalidateScore()
		{
			HasCachedScore = false;
			foreach (Category child in Children)
			{
				child.InvalidateScore();
			}
		}

		int LearntCount
		{
			get
			{
				int count = 0;
				foreach (Question question in Questions)
				{
					if (question.Learnt)
						count++;
				}
				foreach (Category child in Children)
				{
					count += child.LearntCount;
				}
				return count;
			}
		}
	}
}

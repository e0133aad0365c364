/*
 * Flattens a category and its chain of parents into nested property collections, one level per
 * category. Each level stores the category's id and name, and also either a nested parent
 * collection or a root flag.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class CategoryProperties : PropertyCollection
	{
		public static string Key
		{
			get
			{
				return "category";
			}
		}

		public CategoryProperties( Category category )
		{
			SetCategory( category );
		}

		public void SetCategory( Category category )
		{
			if( category != null )
			{
				Id = category.Id;

				Name = category.Name;

				if( category.Parent != null )
				{
					// Recursion adds one nested level per ancestor, so a category with two
					// ancestors gives three levels, and only the topmost sets Root to true.
					Parent = new CategoryProperties( category.Parent );
				}
				else
				{
					Root = true;
				}
			}
			else
			{
				// A null category still writes every key: Unspecified for id and name, no parent,
				// and Root false.
				Id = Unspecified;

				Name = Unspecified;

				Parent = null;

				Root = false;
			}
		}

		public bool Root
		{
			get
			{
				return Get<bool>( "root" );
			}
			protected set
			{
				Set<bool>( "root", value );
			}
		}	

		public string Id
		{
			get
			{
				return Get<string>( "id" );
			}
			protected set
			{
				Set<string>( "id", value );
			}
		}	

		public string Name
		{
			get
			{
				return Get<string>( "name" );
			}
			protected set
			{
				Set<string>( "name", value );
			}
		}	

		public CategoryProperties Parent
		{
			get
			{
				return Get<CategoryProperties>( "parent" );
			}
			protected set
			{
				Set<CategoryProperties>( "parent", value );
			}
		}
	}
}

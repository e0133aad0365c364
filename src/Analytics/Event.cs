/*
 * Defines the layers of analytics events: each is a property collection with a Title and a Label,
 * and each layer adds entries (error, qualification, subject, product, category, quiz settings)
 * stored under the key of the matching properties class. Constructors wrap domain objects in those
 * classes once the base constructor has run, so a QuizEvent sets the title, then the error if
 * given, then qualification and subject, then product, then category and settings. Labels extend
 * the parent's label, so qualification Q, subject S and product P read "(Q -> S) -> P". Screen
 * events form a separate branch under Event with no error entry.
 */
using System;
using Dalvinia.Data;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public abstract class Event : PropertyCollection
	{
		public Event( string title )
		{
			Title = title;
		}

		/// <summary>
		/// This is a plain auto-property, not a collection entry like the values subclasses add;
		/// screen events reuse it as the screen name.
		/// </summary>
		public string Title
		{
			get;
			protected set;
		}

		/// <summary>
		/// Concrete events supply the label, and those with nothing to show return null.
		/// </summary>
		public abstract string Label
		{
			get;
		}
	}

	[Serializable]
	public abstract class AnalyticsEvent : Event, IErrorEvent
	{		
		public AnalyticsEvent( string title )
			: base( title )
		{						
		}

		/// <summary>
		/// Only this overload creates the error entry; events built through the title-only overload
		/// leave Error unset.
		/// </summary>
		public AnalyticsEvent( string title, IError error )
			: base( title )
		{
			// The error is always wrapped in a new object, so passing a null error still sets a
			// non-null entry, whose contents depend on ErrorProperties.
			Error = new ErrorProperties( error );
		}

		public ErrorProperties Error
		{
			get
			{ 
				return Get<ErrorProperties>( ErrorProperties.Key );
			}

			protected set
			{
				Set<ErrorProperties>( ErrorProperties.Key, value );
			}
		}
	}

	[Serializable]
	public abstract class NavigationEvent : AnalyticsEvent, INavigationEvent, IQualificationEvent, ISubjectEvent
	{
		/// <summary>
		/// The overloads without a subject never set that entry, so Subject stays unset and Label
		/// leaves out the arrow.
		/// </summary>
		public NavigationEvent( string title, Qualification qualification, Subject subject )
			: base( title )
		{
			Qualification = new QualificationProperties( qualification );
			Subject = new SubjectProperties( subject );
		}

		public NavigationEvent( string title, Qualification qualification, Subject subject, IError error )
			: base( title, error )
		{
			Qualification = new QualificationProperties( qualification );
			Subject = new SubjectProperties( subject );
		}		

		public NavigationEvent( string title, Qualification qualification )
			: base( title )
		{
			Qualification = new QualificationProperties( qualification );
		}

		public NavigationEvent( string title, Qualification qualification, IError error )
			: base( title, error )
		{
			Qualification = new QualificationProperties( qualification );
		}

		public SubjectProperties Subject
		{
			get
			{ 
				return Get<SubjectProperties>( SubjectProperties.Key );
			}

			protected set
			{
				Set<SubjectProperties>( SubjectProperties.Key, value );
			}
		}

		public QualificationProperties Qualification
		{
			get
			{ 
				return Get<QualificationProperties>( QualificationProperties.Key );
			}

			protected set
			{
				Set<QualificationProperties>( QualificationProperties.Key, value );
			}
		}

		/// <summary>
		/// Builds "(qualification -&gt; subject)" from the two names: Q and S give "(Q -&gt; S)", a
		/// missing subject entry gives "(Q)", and neither entry gives "()".
		/// </summary>
		public override string Label
		{
			get
			{
				var s = "(";

				if( Qualification != null )
				{
					s += Qualification.Name;
				}

				if( Subject != null )
				{
					s += " -> " + Subject.SubjectName;
				}

				s += ")";

				return s;
			}
		}
	}

	[Serializable]
	public abstract class ProductEvent : AnalyticsEvent, IProductEvent
	{
		/// <summary>
		/// Both constructors store the product entry, which Label below reads without a null check.
		/// </summary>
		public ProductEvent( string title, Product product )
			: base( title )
		{			
			Product = new ProductProperties( product );
		}

		public ProductEvent( string title, Product product, IError error )
			: base( title, error )
		{			
			Product = new ProductProperties( product );
		}		

		public ProductProperties Product
		{
			get
			{ 
				return Get<ProductProperties>( ProductProperties.Key );
			}

			protected set
			{
				Set<ProductProperties>( ProductProperties.Key, value );
			}
		}

		public override string Label
		{
			get
			{
				return Product.Name;
			}
		}
	}

	/// <summary>
	/// Adds a product to the navigation entries; unlike the other layers here, its Product setter
	/// is public.
	/// </summary>
	[Serializable]
	public class ProductNavigationEvent : NavigationEvent, IProductEvent
	{		
		public ProductNavigationEvent( string title, Qualification qualification, Subject subject, Product product )
			: base( title, qualification, subject )
		{
			Product = new ProductProperties( product );
		}

		public ProductNavigationEvent( string title, Qualification qualification, Subject subject, Product product, IError error )
			: base( title, qualification, subject, error )
		{
			Product = new ProductProperties( product );
		}		

		public ProductNavigationEvent( string title, Qualification qualification, Product product )
			: base( title, qualification )
		{
			Product = new ProductProperties( product );
		}

		public ProductNavigationEvent( string title, Qualification qualification, Product product, IError error )
			: base( title, qualification, error )
		{
			Product = new ProductProperties( product );
		}

		public ProductProperties Product
		{			
			get
			{ 
				return Get<ProductProperties>( ProductProperties.Key );
			}

			set
			{
				Set<ProductProperties>( ProductProperties.Key, value );
			}
		}

		public override string Label
		{
			get
			{
				// Appends the product name to the navigation label: "(Q -> S)" with product P
				// gives "(Q -> S) -> P", and without a subject it gives "(Q) -> P".
				return base.Label + " -> " + Product.Name;
			}
		}
	}

	[Serializable]
	public abstract class QuizEvent : ProductNavigationEvent, ICategoryEvent, IQuizSettingsEvent
	{		
		/// <summary>
		/// The category is wrapped, so a null category is stored with Unspecified id and name; the
		/// quiz settings arrive already built and are set without wrapping.
		/// </summary>
		public QuizEvent( string title, Qualification qualification, Subject subject, Product product, Category category, QuizSettingsProperties quizSettings )
			: base( title, qualification, subject, product )
		{
			Category = new CategoryProperties( category );
			QuizSettings = quizSettings;
		}

		public QuizEvent( string title, Qualification qualification, Subject subject, Product product, Category category, QuizSettingsProperties quizSettings, IError error )
			: base( title, qualification, subject, product, error )
		{
			Category = new CategoryProperties( category );
			QuizSettings = quizSettings;
		}		

		public QuizEvent( string title, Qualification qualification, Product product, Category category, QuizSettingsProperties quizSettings )
			: base( title, qualification, product )
		{
			Category = new CategoryProperties( category );
			QuizSettings = quizSettings;
		}

		public QuizEvent( string title, Qualification qualification, Product product, Category category, QuizSettingsProperties quizSettings, IError error )
			: base( title, qualification, product, error )
		{
			Category = new CategoryProperties( category );
			QuizSettings = quizSettings;
		}		

		public CategoryProperties Category
		{
			get
			{ 
				return Get<CategoryProperties>( CategoryProperties.Key );
			}

			protected set
			{
				Set<CategoryProperties>( CategoryProperties.Key, value );
			}
		}

		public QuizSettingsProperties QuizSettings
		{
			get
			{ 
				return Get<QuizSettingsProperties>( QuizSettingsProperties.Key );
			}

			protected set
			{
				Set<QuizSettingsProperties>( QuizSettingsProperties.Key, value );
			}
		}
	}

	[Serializable]
	public abstract class SubjectEvent : AnalyticsEvent, ISubjectEvent
	{
		/// <summary>
		/// Label reads Subject.SubjectName directly, which works because this constructor always
		/// stores the subject entry.
		/// </summary>
		public SubjectEvent( string title, Subject subject )
			: base( title )
		{
			Subject = new SubjectProperties( subject );
		}			

		public SubjectProperties Subject
		{
			get
			{ 
				return Get<SubjectProperties>( SubjectProperties.Key );
			}

			protected set
			{
				Set<SubjectProperties>( SubjectProperties.Key, value );
			}
		}

		public override string Label
		{
			get
			{
				return Subject.SubjectName;
			}
		}
	}

	/// <summary>
	/// Keeps ScreenEvent's null label; Subject uses the literal key "subject", while Qualification
	/// uses QualificationProperties.Key.
	/// </summary>
	[Serializable]
	public abstract class NavigationScreenEvent : ScreenEvent, INavigationEvent, IQualificationEvent, ISubjectEvent
	{
		public NavigationScreenEvent( string screenName, Qualification qualification, Subject subject )
			: base( screenName )
		{
			Qualification = new QualificationProperties( qualification );			
			Subject = new SubjectProperties( subject );
		}

		public SubjectProperties Subject
		{
			get
			{ 
				return Get<SubjectProperties>( "subject" );
			}

			protected set
			{
				Set<SubjectProperties>( "subject", value );
			}
		}

		public QualificationProperties Qualification
		{
			get
			{ 
				return Get<QualificationProperties>( QualificationProperties.Key );
			}

			protected set
			{
				Set<QualificationProperties>( QualificationProperties.Key, value );
			}
		}
	}

	[Serializable]
	public abstract class ProductScreenEvent : ScreenEvent, IProductEvent
	{
		/// <summary>
		/// Stores a product but, unlike ProductEvent, has no error entry and keeps ScreenEvent's
		/// null label.
		/// </summary>
		public ProductScreenEvent( string screenName, Product product )
			: base( screenName )
		{			
			Product = new ProductProperties( product );
		}		

		public ProductProperties Product
		{
			get
			{ 
				return Get<ProductProperties>( ProductProperties.Key );
			}

			protected set
			{
				Set<ProductProperties>( ProductProperties.Key, value );
			}
		}
	}

	[Serializable]
	public abstract class ScreenEvent : Event
	{
		/// <summary>
		/// The screen name becomes the Title, and Name reads it back.
		/// </summary>
		public ScreenEvent( string screenName )
			: base( screenName )
		{			
		}			

		public string Name
		{
			get
			{
				return Title;
			}
		}

		/// <summary>
		/// Screen events default to no label, and neither abstract screen subclass here overrides
		/// it.
		/// </summary>
		public override string Label
		{
			get
			{
				return null;
			}
		}
	}
}

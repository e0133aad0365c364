/*
 * Records resuming a quiz. The four constructors cover the combinations of with or without a
 * subject and with or without an error, and all pass the title "Quiz Resumed" to QuizEvent, which
 * stores qualification, subject, product, category and settings. The label reads "(Q -> S) -> P",
 * or "(Q) -> P" without a subject.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class QuizResumedEvent : QuizEvent
	{
		public QuizResumedEvent( Qualification qualification, Subject subject, Product product, Category category, QuizSettingsProperties quizSettings )
			: base( "Quiz Resumed", qualification, subject, product, category, quizSettings )
		{	
		}

		public QuizResumedEvent( Qualification qualification, Subject subject, Product product, Category category, QuizSettingsProperties quizSettings, IError error )
			: base( "Quiz Resumed", qualification, subject, product, category, quizSettings, error )
		{	
		}		

		public QuizResumedEvent( Qualification qualification, Product product, Category category, QuizSettingsProperties quizSettings )
			: base( "Quiz Resumed", qualification, product, category, quizSettings )
		{	
		}

		public QuizResumedEvent( Qualification qualification, Product product, Category category, QuizSettingsProperties quizSettings, IError error )
			: base( "Quiz Resumed", qualification, product, category, quizSettings, error )
		{	
		}
	}
}

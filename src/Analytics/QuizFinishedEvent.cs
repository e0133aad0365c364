/*
 * Records the end of a quiz. The four constructors cover the combinations of with or without a
 * subject and with or without an error, and all pass the title "Quiz Finished" to QuizEvent, which
 * stores qualification, subject, product, category and settings. The label reads "(Q -> S) -> P",
 * or "(Q) -> P" without a subject.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class QuizFinishedEvent : QuizEvent
	{
		public QuizFinishedEvent( Qualification qualification, Subject subject, Product product, Category category, QuizSettingsProperties quizSettings )
			: base( "Quiz Finished", qualification, subject, product, category, quizSettings )
		{	
		}

		public QuizFinishedEvent( Qualification qualification, Subject subject, Product product, Category category, QuizSettingsProperties quizSettings, IError error )
			: base( "Quiz Finished", qualification, subject, product, category, quizSettings, error )
		{	
		}		

		public QuizFinishedEvent( Qualification qualification, Product product, Category category, QuizSettingsProperties quizSettings )
			: base( "Quiz Finished", qualification, product, category, quizSettings )
		{	
		}

		public QuizFinishedEvent( Qualification qualification, Product product, Category category, QuizSettingsProperties quizSettings, IError error )
			: base( "Quiz Finished", qualification, product, category, quizSettings, error )
		{	
		}
	}
}

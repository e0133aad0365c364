/*
 * Records picking an examiner for a qualification and subject. The examiner is wrapped in
 * ExaminerProperties and stored beside them, and the label stays "(qualification -> subject)".
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class ExaminerSelectedEvent : NavigationEvent, IExaminerEvent
	{
		public ExaminerSelectedEvent( Qualification qualification, Subject subject, IExaminer examiner )
			: base( "Examiner Selected", qualification, subject )
		{	
			Examiner = new ExaminerProperties( examiner );
		}			

		public ExaminerProperties Examiner
		{
			get
			{ 
				return Get<ExaminerProperties>( ExaminerProperties.Key );
			}

			protected set
			{
				Set<ExaminerProperties>( ExaminerProperties.Key, value );
			}
		}
	}
}

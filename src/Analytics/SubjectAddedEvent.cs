/*
 * Records adding a subject; through SubjectEvent, the subject name becomes the label.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SubjectAddedEvent : SubjectEvent
	{
		public SubjectAddedEvent( Subject subject )
			: base( "Subject Added", subject )
		{
		}
	}
}

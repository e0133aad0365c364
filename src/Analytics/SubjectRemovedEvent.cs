/*
 * Records removing a subject; through SubjectEvent, the subject name becomes the label.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SubjectRemovedEvent : SubjectEvent
	{
		public SubjectRemovedEvent( Subject subject )
			: base( "Subject Removed", subject )
		{
		}
	}
}

using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Listed among the stored entities; it has no stored values of its own.
	/// </summary>
	[Serializable]
	[ManagedEntity("UserSettings")]
	[JsonObject(MemberSerialization.OptIn)]
	public class UserSettings : ManagedObject
	{
		public UserSettings() { }

		public UserSettings(string objectID) : base(objectID) { }

		public UserSettings(ManagedObjectContext context) : base(context) { }

		public UserSettings(ManagedObjectContext context, string objectID) : base(context, objectID) { }
	}
}

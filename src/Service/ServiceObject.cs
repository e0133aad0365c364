using System;

namespace Dalvinia.Service
{
	/// <summary>
	/// The name a model's JSON is wrapped under when it is sent as a request body.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceObject : Attribute
	{
		public ServiceObject(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

using System;

namespace Dalvinia.Service
{
	/// <summary>
	/// The endpoint, relative to the base URL, that serves a model type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceResource : Attribute
	{
		public ServiceResource(string name, bool autoRefresh = false, bool overrideType = false)
		{
			Name = name;
			AutoRefresh = autoRefresh;
		}

		public string Name { get; private set; }

		public bool AutoRefresh { get; private set; }
	}
}

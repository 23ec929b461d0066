using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Remote
{
	/// <summary>
	/// Classes anything which wants to be instantiated by the MyAppDomain to support Remoting
	/// </summary>
	public interface IInstanceFactory
	{
		/// <summary>
		/// Creates the object specified by type.
		/// </summary>
		/// <param name="type">Type of object to create.</param>
		object CreateInstance(Type type);
	}
}

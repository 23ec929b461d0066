using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Creates the components of a report definition while it is read.
	/// </summary>
	public interface IReportComponentFactory
	{
		/// <summary>
		/// Creates a component of the given type.
		/// </summary>
		IComponent CreateComponent(Type componentType);
	}
}

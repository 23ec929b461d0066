/*
 * Exposes an owner component, a property descriptor, a mutable filter list and an Update method.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IFiltersPropertyProvider
	{
		IComponent Owner { get; }
		PropertyDescriptor PropertyDescriptor { get; }
		IList<PageReportModel.Filter> Filters { get; }
		void Update();
	}
}

/*
 * Links a surface item to its component; the generic form retypes it through new.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IReportItem
	{
		IComponent ReportItem { get; }
	}

	internal interface IReportItem<T> : IReportItem where T : IComponent
	{
		new T ReportItem { get; }
	}
}

/*
 * Surface item that wraps a section report and exposes its print width and section items, with a
 * method that sets a new width.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IActiveReportItem : IReportItem<GrapeCity.ActiveReports.SectionReport>
	{
		float PrintWidth { get; }

		IList<ISectionItem> Sections { get; }

		void UpdateWidth(float newWidth);
	}
}

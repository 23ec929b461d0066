/*
 * Provides the matrix smart-panel filters page by reusing the shared filters page, which gets the
 * report item's site and a filter provider over that same report item.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed class MatrixFilterPage : FiltersPageBase
	{
		public MatrixFilterPage(MatrixDesigner designer)
			: base(designer.ReportItem.Site, new DefaultFiltersPropertyProvider(designer.ReportItem))
		{
		}

		public override Guid UserContext => SmartPanelContexts.MatrixSPFiltersContext;
	}
}

/*
 * Builds a tablix corner from a name and row and column counts, then sets it as the given tablix's
 * corner.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TablixCornerHelper
	{
		internal static void AddTablixCorner(Tablix tablix, int rows, int columns, string name, TablixBuilder tablixBuilder = null)
		{
			// The optional tablix builder, null by default, is passed unchanged to the corner
			// builder.
			TablixCorner corner = ((IBuilder<TablixCorner>)new CornerBuilder(name, rows, columns, tablixBuilder)).Build();
			tablix.TablixCorner = corner;
		}
	}
}

/*
 * Position and width of one grid column; TxCell reads Width from it.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal class TxColumn
	{
		public int Index { get; set; }

		public Length Width { get; set; }
	}

}

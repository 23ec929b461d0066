/*
 * Carries one item's progress: project and item names, its position among the total, and any
 * error.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class ReportConverterEventArgs : System.EventArgs
	{
		public string ProjectName;
		public string ItemName;
		public int ItemIndex;
		public int ItemsCount;
		public System.Exception Error;
	}
}

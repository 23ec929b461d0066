using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
	/// <summary>
	/// Provides extension methods for <see cref="T:GrapeCity.ActiveReports.PageReportModel.StartNewPage" /> object.
	/// </summary>
	public static class NewPageExtension
	{
		/// <summary>
		/// Converts the <paramref name="from" /> to appropriate <see cref="T:GrapeCity.ActiveReports.Layout.EndSection" /> value.
		/// </summary>
		/// <param name="from">The source value.</param>
		/// <returns>Instance of EndSection</returns>
		public static EndSection ToEndSection(this StartNewPage from)
		{
			EndSection result;
			// Any value other than Even or Odd maps to a plain page break.
			switch (from)
			{
			case StartNewPage.Even:
				result = EndSection.PageBreakEven;
				break;
			case StartNewPage.Odd:
				result = EndSection.PageBreakOdd;
				break;
			default:
				result = EndSection.PageBreak;
				break;
			}
			return result;
		}
	}
}

/*
 * Keeps a lazily built inner data-region program for a list's content. SetListContent must be
 * called before GetContentProgram, which builds the program on its first call and reuses it until
 * a different content is set.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents run-time compilation of <see cref="T:GrapeCity.ActiveReports.PageReportModel.List" />
	/// </summary>
	/// <seealso cref="T:GrapeCity.ActiveReports.Rendering.Components.ReportItemProgram`1" />
	internal class ListProgram : DataRegionProgram<List>
	{
		private IReportItemProgram<ReportItem> contentProgram;

		private Content listContent;

		private bool isContentProgramBuilt;

		public IReportItemProgram<ReportItem> GetContentProgram()
		{
			if (listContent == null)
			{
				throw new System.ArgumentException("List content is not initialized");
			}
			// A new program is built only after SetListContent has cleared the flag; repeated
			// calls with the same content return the same instance.
			contentProgram = ((!isContentProgramBuilt) ? new DataRegionProgram<List>(base.RenderingContext, base.Definition, listContent) : contentProgram);
			isContentProgramBuilt = true;
			return contentProgram;
		}

		public void SetListContent(Content content)
		{
			// Reference comparison: passing the same content again keeps the cached program.
			if (listContent != content)
			{
				listContent = content;
				isContentProgramBuilt = false;
			}
		}

		public ListProgram(IProgramServices services, List item, Content dataContent)
			: base(services, item, dataContent)
		{
		}
	}
}

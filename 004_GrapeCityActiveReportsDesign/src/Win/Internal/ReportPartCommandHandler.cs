/*
 * Handles the CreateReportPart designer command. It builds a collection of the report's existing
 * parts with the selected items placed in front, then opens the report parts editor on it and
 * returns the editor's result.
 */
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

using GrapeCity.ActiveReports.Rdl.Tools;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportPartCommandHandler : IReportDesignerServiceKey
	{
		private readonly ReportDesigner _designer;

		public ReportPartCommandHandler(ReportDesigner designer)
		{
			_designer = designer;
		}

		public bool ExecuteCommonCommand(CommandID command, IEnumerable items)
		{
			if ((object)command == (object)ReportDesignerCommands.CreateReportPart)
			{
				var arr = new ReportPartsCollection();
				arr.AddRange(_designer.Report.ReportParts);
				// Each insert goes to index 0, so items X then Y end up as Y, X, followed by the
				// existing parts.
				foreach (ReportPart rp in items)
					arr.Insert(0, rp);

				var designsarr = new DesignReportPartsCollection(_designer.Report, arr);
				return _designer.OpenReportPartsEditor(designsarr, true);
			}

			// Commands other than CreateReportPart are reported as not handled.
			return false;
		}
	}
}

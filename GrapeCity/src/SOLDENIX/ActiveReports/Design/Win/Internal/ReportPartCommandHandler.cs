/*
 * Handles the designer's create-report-part command by merging the selected parts with the
 * report's existing parts and opening the report parts editor in view mode; any other command is
 * accepted without action.
 */
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using ReportDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportPartCommandHandler : IReportDesignerServiceKey
	{
		private readonly ReportDesigner _designer;

		public ReportPartCommandHandler(ReportDesigner designer)
		{
			_designer = designer;
		}

		public bool ExecuteCommonCommand(CommandID command, IEnumerable selection)
		{
			if (command == ReportDesignerCommands.CreateReportPart)
			{
				ReportPartsCollection reportPartsCollection = new ReportPartsCollection();
				reportPartsCollection.AddRange(_designer.Report.ReportParts);
				foreach (ReportPart item in selection)
				{
					// Each selected item goes to index 0, so selecting A then B yields B, A, then
					// existing parts; non-ReportPart items throw InvalidCastException.
					reportPartsCollection.Insert(0, item);
				}
				DesignReportPartsCollection sections = new DesignReportPartsCollection(_designer.Report, reportPartsCollection);
				return _designer.OpenReportPartsEditor(sections, viewMode: true);
			}
			// Unhandled commands still report true.
			return true;
		}
	}
}

/*
 * Handles the designer's create-report-part command: copies the report's current parts into a new
 * collection, adds the supplied parts, and opens the report parts editor on that copy. The
 * editor's result is returned; any other command is ignored.
 */
using ComponentCommand = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Collections;
	using System.ComponentModel.Design;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using ReportPartsCollection = GrapeCity.ActiveReports.PageReportModel.ReportPartsCollection;
	using GrapeCity.ActiveReports.Rdl.Tools;
	using ReportPart = GrapeCity.ActiveReports.PageReportModel.ReportPart;

	internal class ReportPartsCommandHandler : ICommonCommandExecutor
	{
		private readonly ReportDesigner _designer;
		public ReportPartsCommandHandler(ReportDesigner designer)
		{
			this._designer = designer;
		}

		public bool ExecuteCommonCommand(CommandID commandId, IEnumerable parameter)
		{
			if (commandId == ComponentCommand.CreateReportPart)
			{
				var reportPartCollection = new ReportPartsCollection();
				reportPartCollection.AddRange(_designer.Report.ReportParts);
				foreach (ReportPart reportPart in parameter)
				{
					// Inserting each part at index 0 reverses the order: for parts X, Y the result
					// is Y, X, then the existing parts.
					reportPartCollection.Insert(0, reportPart);
				}
				var designItems = new DesignReportPartsCollection(_designer.Report, reportPartCollection);
				return _designer.OpenReportPartsEditor(designItems, true);
			}

			// Any other command id returns true without doing anything.
			return true;
		}	
	}
}

/*
 * Drop-down editor that offers opening a subreport from a file, except for a server report, where
 * the action list stays empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SubreportTypeEditor : ActionDropDownTypeEditor
	{
		#region overrides

		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			PageReport pageReport = ContextServiceHelper.GetService<PageReport>(context);

			List<TypeEditorAction> actions = new List<TypeEditorAction>();
			// The PageReport found in the context decides; for a server report no file action is
			// added.
			if (!ServerReportChecker.IsServerReport(pageReport.Report))
			{
				actions.Add(new FileOpenEditorAction(CommonResources.FromFileEditorAction,
					CommonResources.OpenSubreportFromFileCaption,
					CommonResources.OpenSubreportDialogFilter,
					false));
			}

			return actions;
		}

		#endregion
	}
}

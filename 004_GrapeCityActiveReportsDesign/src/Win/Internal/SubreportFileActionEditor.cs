/*
 * SubreportFileActionEditor builds the drop-down actions for choosing a subreport, offering a
 * file-browse action only when the current page report is not a server report; otherwise the list
 * stays empty.
 */
using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SubreportFileActionEditor : ActionDropDownTypeEditor
	{
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			var report = DesignerServiceHelper.GetService<PageReport>(context);
			var list = new List<TypeEditorAction>();
			// For a server report no local file action is added, so the editor offers no actions.
			if (!ReportServerHelper.IsServerReport(report.Report))
			{
				list.Add(new FileBrowseAction(CommonResources.FromFileEditorAction, CommonResources.OpenSubreportFromFileCaption, CommonResources.OpenSubreportDialogFilter, false));
			}
			return list;
		}

	}
}

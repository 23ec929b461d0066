/*
 * Edits a subreport reference in the action drop-down. The only action is opening a file, and it
 * is left out for server reports, so then the list holds only the converter's standard values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SubreportTypeEditor : ActionDropDownTypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            var pageReport = EditorServiceHelper.GetService<PageReport>(context);
            var actions = new List<TypeEditorAction>();
            // The file action is added only when the report is not a server report.
            if (!ServerReportChecker.IsServerReport(pageReport.Report))
            {
                actions.Add(new FilePathEditorAction(CommonResources.FromFileEditorAction,
                    CommonResources.OpenSubreportFromFileCaption,
                    CommonResources.OpenSubreportDialogFilter,
                    false));
            }

            return actions;
        }
    }
}

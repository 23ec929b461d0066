/*
 * Supplies the drop-down actions for choosing a section report subreport's report name. The list
 * holds a single action, which picks the report from a file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using EdtBase = GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    internal class SectionSubreportReportNameTypeEditor : EdtBase.ActionDropDownTypeEditor
    {
        protected override IEnumerable<EdtBase.TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            EditorServiceHelper.GetService<SectionReport>(context);

            // The action takes its caption, dialog title and file filter from CommonResources, and
            // its last argument is passed as false.
            return new List<EdtBase.TypeEditorAction>()
            {
				// -- "From report file" action
				new FilePathEditorAction(Resources.CommonResources.FromFileEditorAction, Resources.CommonResources.OpenSubreportFromFileCaption, Resources.CommonResources.DefaultFilter, false),
            };
        }
    }
}

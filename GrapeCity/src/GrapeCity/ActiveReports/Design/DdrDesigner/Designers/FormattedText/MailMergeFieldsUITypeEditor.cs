/*
 * Lets a property grid edit mail merge fields in a modal dialog. It runs the EditMailMergeFields
 * designer command on the edited CustomReportItem through a PropertyItemProvider.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    internal sealed class MailMergeFieldsUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // Without a context there is no instance to edit, so the base editor's behavior is
            // used.
            if (context == null)
                return base.EditValue(context, provider, value);

            PropertyItemProvider pip = PropertyItemProvider.Create((CustomReportItem)context.Instance);
            ICollection result;
            // The command's output collection is not read, and whenever a context is present the
            // method returns null instead of the incoming value.
            pip.ExecuteCommand(ReportDesignerCommands.EditMailMergeFields, new int[1], out result);

            return null;
        }
    }
}

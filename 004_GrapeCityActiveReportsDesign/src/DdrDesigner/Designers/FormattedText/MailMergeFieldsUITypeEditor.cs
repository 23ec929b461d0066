/*
 * Opens the mail merge fields editor modally for a custom report item. EditValue wraps the
 * context's instance in a PropertyItemProvider and runs the EditMailMergeFields command on it.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    internal sealed class MailMergeFieldsUITypeEditor : System.Drawing.Design.UITypeEditor
    {
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext ctx, System.IServiceProvider provider, object value)
		{
			// Without a context there is no instance to edit, so the call falls back to the base
			// editor.
			if( ctx == null )
			{
				return base.EditValue(ctx, provider, value);
			}
			// ctx.Instance is cast directly, so an instance that is not a CustomReportItem throws
			// InvalidCastException.
			PropertyItemProvider selection = PropertyItemProvider.Create( ( ActiveReports.PageReportModel.CustomReportItem ) ctx.Instance);
			System.Collections.ICollection results;
			results = null;
			selection.ExecuteCommand(GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.EditMailMergeFields, new int[]{0}, out results);
			
			// The results collection is never read, and the method returns null whatever the
			// command produced.
			return null;
		}
    }
}

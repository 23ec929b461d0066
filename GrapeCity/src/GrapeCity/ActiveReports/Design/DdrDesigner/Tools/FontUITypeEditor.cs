/*
 * Opens a modal font dialog from a property grid, but only when the host supplies both an editor
 * service and a UI service; otherwise it falls back to the base behavior. The dialog is built from
 * the descriptor context when the edited object is a report item or item child, and from the
 * designer host otherwise. Every path returns whatever the base editor gives for the original
 * value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FontUITypeEditor : System.Drawing.Design.UITypeEditor
	{
		
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			if (context == null || provider == null)
			{
				return base.EditValue(context, provider, value);
			}
			IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (editorService == null)
			{
				return base.EditValue(context, provider, value);
			}
			// The UI service is looked up through the context rather than the provider; the editor
			// service fetched above only decides whether the dialog may be shown.
			IUIService uiService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService;
			if (uiService == null)
			{
				return base.EditValue(context, provider, value);
			}
			FontEditorForm form = null;
			if (context.Instance != null)
			{
				if (context.Instance is ReportItem || context.Instance is IReportItemChild)
				{
					form = new FontEditorForm(context);
				}
			}
			// Reached when there is no instance or it is neither kind of report item, so the form
			// gets the designer host instead of the context.
			if (form is null)
			{
				form = new FontEditorForm(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost);
			}
			uiService.ShowDialog(form);
			return base.EditValue(context, provider, value);
		}
	}
}

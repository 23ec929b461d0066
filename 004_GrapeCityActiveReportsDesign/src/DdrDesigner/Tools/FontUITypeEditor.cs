using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Opens a modal font dialog for the selected report item; the dialog is built from either the
	/// item's context or the designer host.
	/// </summary>
	internal sealed class FontUITypeEditor : UITypeEditor
	{
		/// <summary>
		/// Indicates the UITypeEditorEditStyle (supports modal).
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <returns>Returns the UITypeEditorEditStyle.</returns>
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Overrides UITypeEditor EditValue method to display font editor to user.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="provider">IServiceProvider</param>
		/// <param name="value">Value</param>
		/// <returns>new object</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			//Check the context and provider.
			if((context == null) || (provider == null))
				return base.EditValue(context, provider, value);

			//Check the editor service
			IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if(editorService == null)
				return base.EditValue(context, provider, value);

			//Get service
			IUIService srv = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService;
			if (srv == null) return base.EditValue(context, provider, value);

			// Items that are neither a ReportItem nor an IReportItemChild get a form built on the
			// designer host; report items get one built on the context itself.
			FontEditorForm fontNew = null;
			if ((context.Instance == null) || !((context.Instance is ReportItem) || (context.Instance is IReportItemChild)))
			{
				fontNew = new FontEditorForm(DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost);
			}
			else
			{
				fontNew = new FontEditorForm(context);
			}
			// The dialog's result is not read here, so the value returned below is always what the
			// base editor gives back.
			srv.ShowDialog(fontNew);

			// The font is not returned from this method; whatever the dialog changes has to reach
			// the item through the context or host it was given.
			return base.EditValue(context, provider, value);
		}
	}
}

/*
 * Gives a page's fixed layout a modal editor. For a PageDescriptor, it runs the Properties command
 * on the page's parent and returns the page's FixedLayout. Any other instance falls back to the
 * default editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FixedLayoutUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if(context.Instance == null || !(context.Instance is PageDescriptor))
			{
				return base.EditValue(context, provider, value);
			}
			PageDescriptor page = context.Instance as PageDescriptor;
			ICollection ignored;
			// Passes a single index of 0; the collection returned through the out parameter is not
			// used.
			PropertyItemProvider.Create(page.Parent).ExecuteCommand(ComponentCommand.Properties, new int[1] { 0 }, out ignored);
			// Read after the command so the grid gets the layout as it stands now, not the value
			// passed in.
			return page.FixedLayout;
		}
	}
}

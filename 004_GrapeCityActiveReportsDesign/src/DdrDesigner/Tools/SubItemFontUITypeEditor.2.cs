/*
 * Property-grid editor that opens a modal font dialog for a report item's style. EditValue falls
 * back to the base editor unless the context, provider, editor service, UI service and instance
 * are all present. It then builds a FontEditorForm around the instance's own type descriptor or,
 * failing that, the style designer that GetStyleDesigner finds through the designer host.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class SubItemFontUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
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

			object srv = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), context);
			IUIService uiService = srv as IUIService;
			if (uiService == null)
			{
				return base.EditValue(context, provider, value);
			}

			if (context.Instance == null)
			{
				return base.EditValue(context, provider, value);
			}

			var customTypeDescriptor = context.Instance as ICustomTypeDescriptor ?? GetStyleDesigner(context);
			FontEditorForm editor = (customTypeDescriptor == null) ? new FontEditorForm(context) : new FontEditorForm(context, customTypeDescriptor);

			uiService.ShowDialog(editor);

			// Every path ends in the base result, which returns the incoming value unchanged, and
			// the dialog's result is not examined.
			return base.EditValue(context, provider, value);
		}

		private static Designers.StyleDesigner GetStyleDesigner(ITypeDescriptorContext context)
		{
			// Only report components are resolved; any other instance, a missing designer host or
			// a designer of another type yields null, and the form is then built from the context
			// alone.
			var reportComponent = context.Instance as PageReportModel.ReportComponent;
			if (reportComponent is not null)
			{
				var srv = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context);
				var designerHost = srv as IDesignerHost;
				var designer = designerHost?.GetDesigner(reportComponent) as Designers.ReportComponentDesigner;
				if (designer is null)
				{
					return null;
				}
				return designer.StyleDesigner;
			}
			return null;
		}
	}
}

/*
 * A modal property editor for report item children: it passes the selected child to the Edit
 * command for its parent and then returns the instance's Action.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportItemChildEditor<T> : UITypeEditor where T : IReportItemChild
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			// A missing context, or an instance that is not a component, falls back to the base
			// editor.
			if (context == null)
				return base.EditValue(context, provider, value);

			if (context.Instance == null || !(context.Instance is IComponent))
				return base.EditValue(context, provider, value);

			var itemProvider = PropertyItemProvider.Create((IComponent)context.Instance);
			ICollection result = null;
			// This cast throws if the current component is not a T; a null component raises the
			// generic exception below.
			T child = (T)(object)itemProvider.CurrentComponent;
			if (child == null)
				throw new Exception("Invalid current component.");

			itemProvider.ExecuteCommand(ReportDesignerCommands.Edit, child.Parent, new int[1], out result);

			var reportItem = context.Instance as ReportItem;
			if (reportItem == null)
				return value;
			
			// A non-ReportItem instance gets the original value back.
			return reportItem.Action;
		}
	}
}

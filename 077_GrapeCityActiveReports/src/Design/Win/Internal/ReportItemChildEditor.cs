/*
 * Provides a modal property editor for report item children of type T0. When there is no context,
 * or the instance is not a component, it falls back to the base UITypeEditor. Otherwise it builds
 * a PropertyItemProvider for the instance and runs its Edit command on the current child's parent.
 * It returns the instance's Action when the instance is a ReportItem, and the incoming value
 * otherwise.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportItemChildEditor<T0> : UITypeEditor where T0 : IReportItemChild
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null)
			{
				return base.EditValue(context, provider, value);
			}
			if (context.Instance == null || !(context.Instance is IComponent))
			{
				return base.EditValue(context, provider, value);
			}
			PropertyItemProvider propertyItemProvider = PropertyItemProvider.Create((IComponent)context.Instance);
			ICollection collection = null;
			// The current component is cast to T0; a null result is rejected just below.
			T0 t = (T0)((object)propertyItemProvider.CurrentComponent);
			if (t == null)
			{
				throw new Exception("Invalid current component.");
			}
			// The index array is a single element, zero.
			propertyItemProvider.ExecuteCommand(ComponentCommand.Edit, t.Parent, new int[1], out collection);
			ReportItem reportItem = context.Instance as ReportItem;
			if (reportItem == null)
			{
				return value;
			}
			// The returned value is read from the instance after the edit, not from the value that
			// was passed in.
			return reportItem.Action;
		}
	}
}

/*
 * Modal editor that does not change the value: it runs the command in _commandId on the edited
 * component and returns the value as it was.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ComponentCommandTypeEditor<T> : System.Drawing.Design.UITypeEditor where T : IComponent
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null)
				return base.EditValue(context, provider, value);

			ICollection items;
			// The command gets a one-element array holding index 0, and the items it reports are
			// discarded.
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider.Create((T)context.Instance).
				ExecuteCommand(this._commandId, new int[1], out items);
			return value;
		}
	}
}

/*
 * Base for modal property-grid editors that run one designer command against the component being
 * edited. Subclasses only supply the CommandID. EditValue wraps the grid's instance in a property
 * item provider, executes that command on it and returns the property's value unchanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal abstract class SmartPanelUiTypeEditor<T> : UITypeEditor where T : System.ComponentModel.IComponent
	{
		private readonly CommandID _commandId;

		protected SmartPanelUiTypeEditor(CommandID commandID)
		{
			_commandId = commandID;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With no context or instance there is no component to act on, so the default
			// UITypeEditor behaviour applies.
			if (context == null || context.Instance == null)
			{
				return base.EditValue(context, provider, value);
			}

			// The cast throws if the grid's instance is not a T.
			var instance = (T)context.Instance;
			var propertyProvider = PropertyItemProvider.Create(instance);
			// The command's out result is discarded.
			propertyProvider.ExecuteCommand(_commandId, new int[1], out _);

			// Returns the incoming value because the command changes the component directly.
			return value;
		}
	}
}

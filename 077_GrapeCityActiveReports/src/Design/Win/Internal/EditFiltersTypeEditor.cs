/*
 * Opens filter editing for a component of type T as a modal property editor. The constructor
 * builds a command ID from a named command-set entry. EditValue creates a property item provider
 * for the edited instance and runs that command on it. The property value is returned unchanged,
 * and without a context or instance the base editor is used.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class EditFiltersTypeEditor<T> : UITypeEditor where T : IComponent
	{
		private readonly CommandID _commandId;
		public EditFiltersTypeEditor()
		{
			var commandIdProvider = new CommandBarBuilderHandler();
			_commandId = commandIdProvider.GenerateCommandId("guidReportsCmdSet:icmdEditFilters");
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null)
			{
				return base.EditValue(context, provider, value);
			}

			var svc = PropertyItemProvider.Create((T)context.Instance);
			ICollection output;
			svc.ExecuteCommand(_commandId, new int[1], out output);

			return value;
		}
	}
}

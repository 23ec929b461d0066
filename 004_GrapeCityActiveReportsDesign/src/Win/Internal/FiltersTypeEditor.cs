using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class FiltersTypeEditor<T0> : System.Drawing.Design.UITypeEditor
           where T0 : System.ComponentModel.IComponent
    {
        private readonly CommandID _commandId;

        public FiltersTypeEditor()
        {
            var menuCommands = new CommandBarCallbacks();
            // The command id is built once per editor from the edit-filters command name.
            _commandId = menuCommands.GenerateCommandId("guidReportsCmdSet:icmdEditFilters");
        }

        /// <summary>
        /// Windows UI dialog design type.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext used to determine PropertyItem.</param>
        /// <returns>Editor type.</returns>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Invokes filter editor ignoring value argument.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext used to determine PropertyItem.</param>
        /// <param name="value">Ignored argument.</param>
        /// <returns>The passed value.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context or instance there is nothing to run the command on, so the base
            // editor handles the call.
            if (context == null || context.Instance == null)
                return base.EditValue(context, provider, value);

            ICollection result;
            // The filter editor works on the instance itself. The command result is discarded and
            // the value is returned unchanged. An instance that is not T0 throws here.
            PropertyItemProvider.Create((T0)context.Instance).ExecuteCommand(_commandId, new int[1], out result);
            return value;
        }
    }
}

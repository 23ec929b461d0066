/*
 * Base for modal property-grid editors that do not edit a value themselves but run one designer
 * command on the component being edited. Each derived editor only supplies the command ID.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal abstract class SmartPanelUiTypeEditor<T> : UITypeEditor
        where T : IComponent
    {
        private readonly CommandID _commandId;

        protected SmartPanelUiTypeEditor(CommandID commandId)
        {
            _commandId = commandId;
        }

        /// <summary>
        /// The modal style makes the grid show a button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Without a context or instance, the base editor handles the call. Otherwise the instance
        /// is cast to T, so a component of another type throws InvalidCastException. The command
        /// then runs with the argument array {0}, and the collection it outputs is not used.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || context.Instance == null)
            {
                return base.EditValue(context, provider, value);
            }

            var component = (T)context.Instance;
            ICollection properties;
            PropertyItemProvider.Create(component).ExecuteCommand(_commandId, new[]
                {
                    0
                }, out properties);

            // Returns the incoming value, so the grid keeps the property the panel edited.
            return value;
        }
    }
}

/*
 * Modal editor for filter properties on components of type T. It runs the designer's edit-filters
 * command on the edited component instead of editing the value itself. The command ID is resolved
 * once per editor instance from a command-set name and reused on each edit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides a UI editor for data filters
    /// </summary>
    internal class FilterTypeEditor<T> : UITypeEditor where T : IComponent
    {
        private readonly CommandID _commandId;

        /// <summary>
        /// Constructor
        /// </summary>
        public FilterTypeEditor()
            : base()
        {
            var prov = new DdrDesigner.CommandResolver();
            _commandId = prov.GenerateCommandId("guidReportsCmdSet:icmdEditFilters");
        }

        /// <inheritdoc />
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <inheritdoc />
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without an instance there is no component to run the command on, so the base returns
            // the value unchanged.
            if (context == null || context.Instance == null)
            {
                return base.EditValue(context, provider, value);
            }

            // Casting to T throws if the instance is of another type. The output collection of the
            // command is discarded.
            PropertyItemProvider.Create((IComponent)(T)context.Instance)
                .ExecuteCommand(_commandId, new int[1], out ICollection _);

            // The same object is returned, so any change is made by the command rather than
            // through this return value.
            return value;
        }
    }
}

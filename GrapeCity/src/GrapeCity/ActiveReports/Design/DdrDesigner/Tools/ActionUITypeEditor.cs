/*
 * Property-grid editor that opens modally. It shows no dialog of its own: it has the designer run
 * its Edit command on the edited component, then hands back the item's Action as the edited value.
 */
using System;
using System.ComponentModel;
using Point = System.Drawing.Point;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class ActionUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Falls back to the base editor when there is no context, when the edited instance is not
        /// an IComponent, or when no selection wrapper can be built for it.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null)
            {
                return base.EditValue(context, provider, value);
            }

            var component = context.Instance as System.ComponentModel.IComponent;
            if (context.Instance == null || component == null)
            {
                return base.EditValue(context, provider, value);
            }

            var selection = PropertyItemProvider.Create(component);
            if (selection == null)
            {
                return base.EditValue(context, provider, value);
            }

            System.Collections.ICollection components;
            selection.ExecuteCommand(GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands.Edit, new int[1], out components);
            var reportItem = context.Instance as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            // Action is read after the command runs, so any change the command made is what the
            // grid receives. An instance that is not a ReportItem gets the original value back.
            return reportItem == null ? value : reportItem.Action;
        }
    }
}

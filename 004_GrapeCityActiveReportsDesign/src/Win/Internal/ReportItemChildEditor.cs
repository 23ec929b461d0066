/*
 * Modal property editor for a report item child. Instead of editing the value directly, it runs
 * the designer's Edit command on the parent of the current component. It then hands back the
 * edited item's Action.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportItemChildEditor<T> : System.Drawing.Design.UITypeEditor where T : IReportItemChild
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => System.Drawing.Design.UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context or a component instance there is nothing to edit, so the base
            // editor handles the call.
            if (context == null)
                return base.EditValue(context, provider, value);
            if (context.Instance == null || !(context.Instance is IComponent))
                return base.EditValue(context, provider, value);

            var provider1 = PropertyItemProvider.Create((IComponent)context.Instance);
            System.Collections.ICollection par1 = null;
            // The provider's current component must be of type T; a null component throws.
            var component = (T)(object)provider1.CurrentComponent;
            if(component == null)
            {
                throw new Exception("Invalid current component.");
            }
            // The Edit command targets the child's parent and passes a one-element index array
            // holding zero.
            provider1.ExecuteCommand(ReportDesignerCommands.Edit, (IComponent)component.Parent, new int[1], out par1);

            // Returns the report item's Action after the edit, or the original value when the
            // instance is not a ReportItem.
            if (!(context.Instance is ReportItem instance))
                return value;
            return instance.Action;
        }
    }
}

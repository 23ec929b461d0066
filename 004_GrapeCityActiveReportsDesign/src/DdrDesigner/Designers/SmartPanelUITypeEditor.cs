/*
 * Shows the smart panel from a property grid entry. EditValue picks the edited value, or the
 * grid's instance when the value is not a component, and opens the panel through
 * DesignerActionUIService before deferring to the base editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    class SmartPanelUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // A modal style makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var instance = value as IComponent;
            if (instance == null)
            {
                // Falls back to the object that owns the property being edited.
                if (context.Instance is IComponent)
                    instance = context.Instance as IComponent;
                else
                    return false;
            }
            InvokeSmartPanel(instance.Site, instance);
            // The base UITypeEditor returns the value unchanged, so opening the panel does not
            // alter the property.
            return base.EditValue(context, provider, value);
        }

        private void InvokeSmartPanel(IServiceProvider site, IComponent instance)
        {
            var actionUIService = site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            // Without the service, no panel is shown and editing continues normally.
            if (actionUIService == null)
                return;
            actionUIService.ShowUI(instance);
        }
    }
}

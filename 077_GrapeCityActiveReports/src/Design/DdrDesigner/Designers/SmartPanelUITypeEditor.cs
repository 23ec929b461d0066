/*
 * Gives a property a modal editor that opens the designer smart panel instead of editing a value.
 * EditValue treats the value as the component, or falls back to the context instance when the
 * value is not one. It asks that component's site for the action UI service and shows the panel if
 * the service exists.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class SmartPanelUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IComponent component = value as IComponent;

            if (component == null)
            {
                // When the edited value is not a component, the object whose property is being
                // edited is used instead.
                if (context.Instance is IComponent instance)
                {
                    component = instance;
                }
                else
                {
                    return false;
                }
            }

            InvokeSmartPanel(component.Site, component);
            // The base UITypeEditor hands the value back unchanged, so opening the panel leaves
            // the property value as it was.
            return base.EditValue(context, provider, value);
        }

        private void InvokeSmartPanel(System.IServiceProvider designSite, IComponent component)
        {
            DesignerActionUIService s =
                designSite.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;

            if (s == null)
            {
                return;
            }

            s.ShowUI(component);
        }
    }
}

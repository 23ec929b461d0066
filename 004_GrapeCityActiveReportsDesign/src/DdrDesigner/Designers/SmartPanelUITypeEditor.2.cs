/*
 * A modal property-grid editor that, instead of opening a dialog, asks the designer action UI
 * service to show its panel for the edited component and then hands the value to the base editor.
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

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
                                         object value)
        {
            // The value itself may be the component; otherwise the object that owns the edited
            // property is used.
            var viewContext = value as IComponent;
            if (viewContext == null)
            {
                if (context.Instance is IComponent)
                    viewContext = context.Instance as IComponent;
                else
                    return false;
            }
            InvokeSmartPanel(viewContext.Site, viewContext);
            // The base UITypeEditor returns the value unchanged, so the edit leaves the property
            // value as it was.
            return base.EditValue(context, provider, value);
        }

        private void InvokeSmartPanel(IServiceProvider serviceProvider, IComponent viewContext)
        {
            // If the site offers no DesignerActionUIService, the panel is not shown and nothing
            // else happens.
            if (!(serviceProvider.GetService(typeof (DesignerActionUIService)) is DesignerActionUIService uiService))
                return;
            uiService.ShowUI(viewContext);
        }
    }
}

/*
 * Opens the smart panel when a component editor is invoked. EditComponent accepts only IComponent
 * values and passes the component's site to InvokeSmartPanel, which looks up
 * DesignerActionUIService and shows that component's UI.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    class SmartPanelComponentEditor : ComponentEditor
    {
        public override bool EditComponent(ITypeDescriptorContext context, object component)
        {
            var comp = component as IComponent;
            // Non-components return false; components return true even when the service lookup
            // finds nothing.
            if (comp == null)
                return false;
            InvokeSmartPanel(comp.Site, comp);
            return true;
        }

        private void InvokeSmartPanel(IServiceProvider site, IComponent instance)
        {
            var actionUIService = site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (actionUIService == null)
                return;
            actionUIService.ShowUI(instance);
        }
    }
}

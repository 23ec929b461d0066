/*
 * Opens the designer's smart panel when the component editor is invoked. EditComponent returns
 * false for any value that is not an IComponent. Otherwise it asks the component's site for the
 * action UI service, shows the panel and returns true, even when the service is absent.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class SmartPanelComponentEditor : ComponentEditor
    {
        public override bool EditComponent(ITypeDescriptorContext ctx, object value)
        {
            IComponent component = value as IComponent;

            if (component == null)
            {
                return false;
            }

            InvokeSmartPanel(component.Site, component);
            return true;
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

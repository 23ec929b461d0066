using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    /// <summary>
    ///  Displays rectangles for a DesignerActionPanel from within
    ///  a design surface.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DesignerActionUIService
    {
        /// <summary>
        /// Internal, so only this assembly can create the service.
        /// </summary>
        internal DesignerActionUIService()
        {
            // This constructor is intentionally empty.
        }

        /// <summary>
        ///  Hides the action rectangle for the specified component, if one exists.
        /// </summary>
        public void HideUI(IComponent component)
        {
            OnUIStateChange(component, DesignerActionUIStateChangeType.Hide);
        }

        /// <summary>
        ///  Shows the action rectangle for the specified component, if one exists.
        /// </summary>
        public void ShowUI(IComponent component) => OnUIStateChange(component, DesignerActionUIStateChangeType.Show);

        /// <summary>
        ///  Shows the chart wizard for the specified component.
        /// </summary>
        [Obsolete]
        public void ShowWizardUI(IComponent component) => OnWizardUIStateChange(component, DesignerActionUIStateChangeType.Show);

        /// <summary>
        ///  Refreshes the action rectangle for the specified component, if exists.
        /// </summary>
        public void RefreshUI(IComponent component)
        {
            // Only refresh filters out null or unsited components. HideUI and ShowUI pass them to
            // listeners unchanged.
            if (component == null || component.Site == null)
            // do nothing, there is no site so there are really no actions
            {
                return;
            }
            OnUIStateChange(component, DesignerActionUIStateChangeType.Refresh);
        }

        /// <summary>
        ///  Returns true if the component should mimic's the behavior
        ///  of a mouse hover to make the panel auto show. 
        /// </summary>
        public bool ShouldAutoShow(IComponent component)
        {
            // Always false, so no component's panel auto-shows.
            return false;
        }

        /// <summary>
        ///  This event gets raised when the action list is shown or hidden. 
        /// </summary>
        public event DesignerActionUIStateChangeEventHandler DesignerActionUIStateChange;

        /// <summary>
        ///  This event is only used to show the chart wizard dialog.
        /// </summary>
        [Obsolete]
        public event DesignerActionUIStateChangeEventHandler WizardActionUIStateChange;

        private void OnUIStateChange(IComponent component, DesignerActionUIStateChangeType stateChangeType)
        {
            // Copy to a local so the null check and the call use the same delegate even if a
            // listener unsubscribes in between. With no listeners, nothing is raised.
            var handler = DesignerActionUIStateChange;
            handler?.Invoke(this, new DesignerActionUIStateChangeEventArgs(component, stateChangeType));
        }

        private void OnWizardUIStateChange(IComponent component, DesignerActionUIStateChangeType stateChangeType)
        {
            var handler = WizardActionUIStateChange;
            // Wizard listeners always receive ChartWizardMode.Wizard as the single parameter.
            handler?.Invoke(this, new DesignerActionUIStateChangeEventArgs(component, stateChangeType, new object[] { ChartWizardMode.Wizard }));
        }

        /// <summary>
        /// Unlike ShowUI, this accepts any object and caller-supplied parameters. It raises the
        /// ordinary action event, not the wizard event.
        /// </summary>
        internal void ShowUi(object component, object[] parameters)
        {
            var handler = DesignerActionUIStateChange;
            handler?.Invoke(this, new DesignerActionUIStateChangeEventArgs(component, DesignerActionUIStateChangeType.Show, parameters));
        }
    }
}

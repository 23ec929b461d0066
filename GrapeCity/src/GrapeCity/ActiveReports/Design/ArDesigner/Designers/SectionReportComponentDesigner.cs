using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Serves as a base class for ActiveReports components designers, which support opening the Smart Panel and creating custom wizards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class SectionReportComponentDesigner : ComponentDesigner, IWizardProvider
    {
        /// <summary>
        /// The verb collection is built on first access and cached for the designer's lifetime.
        /// </summary>
        private DesignerVerbCollection _verbs;

        /// <summary>
        /// Creates the wizard UI using the appropriate IWizardNavigator.
        /// </summary>
        /// <returns>An instance of an object that implements the IWizardNavigator interface. The object is then displayed by the Smart Panel UI, depended on the type of Smart Panel UI, by a Form, or Panel.</returns>
        internal virtual IWizardNavigator CreateWizardCore()
        {
            return null;
        }


        /// <summary>
        /// Gets the designer actions supported by this component.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (_verbs == null)
                {
                    _verbs = new DesignerVerbCollection();
                    // OLE objects get no Smart Panel verb, so their collection stays empty.
                    if (!(Component is GrapeCity.ActiveReports.SectionReportModel.OleObject))
                    {
                        var verb = new DesignerVerb(
                            CommonResources.OpenSmartPanelLinkText,
                            delegate { OpenSmartPanel(); },
                            GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SmartDialogProperties);
                        _verbs.Add(verb);
                    }
                }
                return _verbs;
            }
        }

        /// <summary>
        /// Opens the Smart Panel.
        /// </summary>
        protected virtual void OpenSmartPanel()
        {
            // If the action UI service is not available, nothing happens.
            if ((GetService(typeof(DesignerActionUIService)) is DesignerActionUIService service))
                service.ShowUI(Component);
        }

        #region IWizardProvider Members
        IWizardNavigator IWizardProvider.CreateWizard()
        {
            // The explicit interface member delegates to the internal virtual method, so only
            // designers in this assembly can override it.
            return CreateWizardCore();
        }
        #endregion
    }
}

/*
 * Builds a one-step smart-panel wizard for a page-break control. The static constructor loads
 * embedded resources into the two resource classes. CreateWizard then wraps a single general page
 * in a WizardGroup tied to the control's site. That page stacks a name/visibility editor above a
 * location editor, both bound to the control.
 */
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class PageBreakWizard
    {
        static PageBreakWizard()
        {
            // Being in the static constructor, this runs once, before CreateWizard first reads the
            // resource titles and icon below.
            EmbeddedResourceManager.InjectTo(new[] { typeof(PageBreakSmartPanel), typeof(CommonSmartPanel) });
        }

        public static IWizardNavigator CreateWizard(ReportPageBreakDesigner designer)
        {
            // The site comes from the designed control cast to IComponent, and it is the only
            // context the wizard group receives.
            var site = ((System.ComponentModel.IComponent)designer.Control).Site;
            var wizard = new WizardGroup(null, null, site);
            wizard.Steps.Add(new WizardStep(wizard, new GeneralPage(designer), PageBreakSmartPanel.PageBreakGeneralPageTitle, PageBreakSmartPanel.PageBreakGeneralTitle, PageBreakSmartPanel.General_16));
            return wizard;
        }

        private sealed class GeneralPage : ReportControlPageBase
        {
            public GeneralPage(ReportControlDesigner aDesigner) : base(aDesigner, "General_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, true, false));
                    // The property is named with nameof, so renaming Location on the control keeps
                    // this binding in step at compile time.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Location, ARControl, nameof(ARControl.Location)));
                }
            }
            /// <summary>
            /// Fixed context GUID reported for this page.
            /// </summary>
            public override Guid UserContext => SmartPanelContexts.SRPageBreakSPGeneralContext;
        }
    }
}

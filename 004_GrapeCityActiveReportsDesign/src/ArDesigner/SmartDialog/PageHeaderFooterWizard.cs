/*
 * Builds a two-step smart-dialog wizard for a page header or footer section designer. It creates a
 * general step and an appearance step, choosing header or footer titles by whether the designer's
 * component is a PageHeader. Each step is a private page class that adds one editor for the
 * section while layout is suspended. Each page also returns a header or footer context Guid, again
 * chosen by the section's type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class PageHeaderFooterWizard
    {
        /// <summary>
        /// The static constructor runs once, before the first CreateWizard call, so the resource
        /// injection is done before any PageHeaderFooter or Common strings and images are read
        /// below.
        /// </summary>
        static PageHeaderFooterWizard()
        {
            EmbeddedResourceManager.InjectTo(typeof(PageHeaderFooter), typeof(Common));
        }

        public static IWizardNavigator CreateWizard(ReportSectionDesigner designer)
        {
            var serviceProvider = designer.Component.Site;
            var wizard = new WizardGroup(null!, null!, serviceProvider!);
            // Any component that is not a PageHeader gets the footer titles and contexts, so this
            // one check decides all four title choices below.
            var isPageHeader = designer.Component is PageHeader;

            var generalPageTitle = isPageHeader ? PageHeaderFooter.PageHeaderGeneralPageTitle : PageHeaderFooter.PageFooterGeneralPageTitle;
            var appearancePageTitle = isPageHeader ? PageHeaderFooter.PageHeaderAppearancePageTitle : PageHeaderFooter.PageFooterAppearancePageTitle;

            var generalTitle = isPageHeader ? PageHeaderFooter.PageHeaderGeneralTitle : PageHeaderFooter.PageFooterGeneralTitle;
            var appearanceTitle = isPageHeader ? PageHeaderFooter.PageHeaderAppearanceTitle : PageHeaderFooter.PageFooterAppearanceTitle;

            // Steps are added in this order, so General comes before Appearance in the wizard's
            // Steps list.
            wizard.Steps.Add(new WizardStep(wizard, new GeneralPage(designer), generalPageTitle, generalTitle, PageHeaderFooter.General_16));
            wizard.Steps.Add(new WizardStep(wizard, new AppearancePage(designer), appearancePageTitle, appearanceTitle, Common.Appearance_16));
            return wizard;
        }

        private sealed class GeneralPage : ReportSectionPageBase
        {
            public GeneralPage(ReportSectionDesigner designer) : base(designer)
            {
                // The controls are added inside the using block so the layout suspension ends when
                // the block exits.
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
                }
            }

            public override Guid UserContext => Section is PageHeader ? Win.Internal.SmartPanelContexts.SRPageHeaderSPGeneralContext : Win.Internal.SmartPanelContexts.SRPageFooterSPGeneralContext;
        }

        private sealed class AppearancePage : ReportSectionPageBase
        {
            public AppearancePage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The editor is given the section and the property name as the string
                    // "BackColor", so renaming that property would not be caught at compile time.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.SectionBasedBackgroundColorLabel,
                        Section, "BackColor"));
                }
            }

            /// <summary>
            /// Like GeneralPage, this tests the Section property rather than the designer, and
            /// anything that is not a PageHeader gets the footer context.
            /// </summary>
            public override Guid UserContext => Section is PageHeader ? Win.Internal.SmartPanelContexts.SRPageHeaderSPAppearanceContext : Win.Internal.SmartPanelContexts.SRPageFooterSPAppearanceContext;
        }
    }
}

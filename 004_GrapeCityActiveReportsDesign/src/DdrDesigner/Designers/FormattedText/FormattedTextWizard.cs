/*
 * Builds the smart-panel wizard groups for a formatted-text report item. One group holds six
 * property pages and the other holds only the mail-merge fields page. Each page is a nested
 * private class derived from a shared base, which supplies the smart-panel context and a panel
 * name. Each page constructor adds its editor controls to itself inside a SuspendLayoutTransaction
 * scope. The static constructor runs the resource injection before either factory method can read
 * resource titles and icons.
 */
using System;
using GrapeCity.ActiveReports.Design.DataOutput;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using FormattedTextSmartPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.FormattedText;
using CommonPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    /// <summary>
    /// Stateless factory class: nothing is cached, so every call to a Create method builds new
    /// pages and editors for the designer it is given.
    /// </summary>
    internal static class FormattedTextWizard
    {
        /// <summary>
        /// C# runs a static constructor once, before any static member is first used, so the
        /// InjectTo call always happens before the resource lookups in the Create methods.
        /// </summary>
        static FormattedTextWizard()
        {
            EmbeddedResourceManager.InjectTo(typeof(FormattedTextSmartPanelResources),
                typeof(CommonResources));
        }

        /// <summary>
        /// Appends six steps in a fixed order: General, Visibility, Navigation, Appearance, Data
        /// Output and Mail Merge. Each step gets its owning group, a new page bound to the
        /// designer, a page title, a step title and a 16-pixel icon from the smart-panel resources.
        /// </summary>
        public static WizardGroup CreatePropertiesListWizardGroup(IServiceProvider serviceProvider, CustomReportItemDesigner designer)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, serviceProvider);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                                new GeneralPage(designer),
                                FormattedTextSmartPanelResources.FormattedTextSmartPanelGeneralPageTitle,
                                FormattedTextSmartPanelResources.FormattedTextSmartPanelGeneralTitle,
                                CommonPanelResources.General_16));

            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                               new VisibilityPage(designer),
                               FormattedTextSmartPanelResources.FormattedTextSmartPanelVisibilityPageTitle,
                               FormattedTextSmartPanelResources.FormattedTextSmartPanelVisibilityTitle,
                               FormattedTextSmartPanelResources.Visibility_16));

            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                              new NavigationPage(designer),
                              FormattedTextSmartPanelResources.FormattedTextSmartPanelNavigationPageTitle,
                              FormattedTextSmartPanelResources.FormattedTextSmartPanelNavigationTitle,
                              FormattedTextSmartPanelResources.Navigation_16));

            // The Appearance step uses the same CommonPanelResources.General_16 icon as the
            // General step, so these two steps look alike by icon.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                             new AppearancePage(designer),
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelAppearancePageTitle,
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelAppearanceTitle,
                             CommonPanelResources.General_16));

            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                             new DataOutputPage(designer),
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelDataOutputPageTitle,
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelDataOutputTitle,
                             CommonPanelResources.Data_Output_16));

            // This MailMergeFieldsListPage is a separate instance from the one CreateMailMergePage
            // builds, so the two groups never share a page.
            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                             new MailMergeFieldsListPage(designer),
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelMailMergePageTitle,
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelMailMergeTitle,
                             CommonPanelResources.ReportSmartPanelParametersIconSmall));

            return wizardGroup;
        }

        /// <summary>
        /// Builds a group with a single step, using the same page type, titles and icon as the last
        /// step of CreatePropertiesListWizardGroup.
        /// </summary>
        public static WizardGroup CreateMailMergePage(IServiceProvider serviceProvider, CustomReportItemDesigner designer)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, serviceProvider);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup,
                             new MailMergeFieldsListPage(designer),
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelMailMergePageTitle,
                             FormattedTextSmartPanelResources.FormattedTextSmartPanelMailMergeTitle,
                             CommonPanelResources.ReportSmartPanelParametersIconSmall));

            return wizardGroup;
        }

        /// <summary>
        /// Common base for every page below. It forwards the designer and the panel name to
        /// ReportItemPageBase along with a fixed true flag.
        /// </summary>
        private class FormattedTextPageBase : ReportItemPageBase
        {
            protected FormattedTextPageBase(ReportItemDesigner designer, string panelName) : base(designer, true, panelName)
            {
            }


            /// <summary>
            /// Because this override sits in the base, all five nested page types report the same
            /// FormattedTextSPContext GUID.
            /// </summary>
            public override Guid UserContext
            {
                get { return SmartPanelContexts.FormattedTextSPContext; }
            }
        }

        private sealed class GeneralPage : FormattedTextPageBase
        {
            public GeneralPage(ReportItemDesigner designer) : base(designer, "General_Panel")
            {
                // The using block disposes the transaction at its end, even if an editor
                // constructor throws, so control addition is always enclosed by the transaction's
                // lifetime.
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Gets the service provider and report item from the inherited base
                    // properties, not from the designer argument directly.
                    Controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem));
                }
            }
        }

        private sealed class VisibilityPage : FormattedTextPageBase
        {
            public VisibilityPage(ReportItemDesigner designer) : base(designer, "Visibility_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The editor gets a VisibilityWrapper built from the item's Visibility
                    // together with the item itself, not the raw Visibility value.
                    Controls.Add(new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem)));
                }
            }
        }

        private sealed class NavigationPage : FormattedTextPageBase
        {
            public NavigationPage(ReportItemDesigner designer) : base(designer, "Navigation_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem));
                }
            }
        }
        private sealed class AppearancePage : FormattedTextPageBase
        {
            public AppearancePage(ReportItemDesigner designer) : base(designer, "Appearance_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Unlike the other pages, this page reads StyleDesigner and ReportItem
                    // straight from the designer parameter. The background editor is added before
                    // the border editor, and both share the same style designer.
                    Controls.Add(new StyleBackgroundEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem));
                    Controls.Add(new StyleBorderEditor(ServiceProvider, designer.StyleDesigner, designer.ReportItem));
                }
            }
        }

        private sealed class DataOutputPage : FormattedTextPageBase
        {
            public DataOutputPage(ReportItemDesigner designer) : base(designer, "DataOutput_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Passes the inherited ReportItem together with two fixed true flags to the
                    // element-name and output editor.
                    Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
                }
            }
        }
    }

}

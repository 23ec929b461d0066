/*
 * Builds the smart-panel wizard groups for the formatted text report item. One group has six
 * steps: general, visibility, navigation, appearance, data output and mail merge fields. The other
 * has only the mail merge fields step. Five of the pages derive from a shared base that gives
 * ReportItemPageBase a per-page settings key and the formatted-text smart panel context. Each of
 * those constructors adds one or two editor controls bound to the designer's report item while
 * layout is suspended. The mail merge step uses MailMergeFieldsListPage, which runs its own child
 * panel for the selected field.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    /// <summary>
    /// Holds no state. Both factory methods construct new page instances on every call, so each
    /// returned group owns pages bound only to the designer passed in.
    /// </summary>
    internal static class FormattedTextWizard
    {
        /// <summary>
        /// The first five pages are given the designer as a ReportItemDesigner, which is all their
        /// base needs. The mail merge page takes the CustomReportItemDesigner itself, because it
        /// reads the designer's MailMergeFields shadow property to get its field collection.
        /// </summary>
        public static WizardGroup CreatePropertiesListWizardGroup(
          IServiceProvider serviceProvider,
          CustomReportItemDesigner designer)
        {
            // The group is created with no first step and no fixed page; each page instead
            // reaches the item through the designer it is given.
            WizardGroup wizardGroup = new WizardGroup(null, null, serviceProvider);
            // Each WizardStep receives the group as its navigator, together with two resource
            // strings and an icon. Steps appear in the order they are added here.
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new FormattedTextWizard.GeneralPage((ReportItemDesigner)designer), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelGeneralPageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelGeneralTitle, Resources.FormattedTextSmartPanel.General_16));
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new FormattedTextWizard.VisibilityPage((ReportItemDesigner)designer), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelVisibilityPageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelVisibilityTitle, Resources.FormattedTextSmartPanel.Visibility_16));
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new FormattedTextWizard.NavigationPage((ReportItemDesigner)designer), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelNavigationPageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelNavigationTitle, Resources.FormattedTextSmartPanel.Navigation_16));
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new FormattedTextWizard.AppearancePage((ReportItemDesigner)designer), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelAppearancePageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelAppearanceTitle, Resources.FormattedTextSmartPanel.General_16));
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new FormattedTextWizard.DataOutputPage((ReportItemDesigner)designer), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelDataOutputPageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelDataOutputTitle, Resources.FormattedTextSmartPanel.DataOutput_16));
            // This step is the same as the one CreateMailMergePage builds, but here it shares the
            // group with the other five pages.
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new MailMergeFieldsListPage(designer), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelMailMergePageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelMailMergeTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
            return wizardGroup;
        }

        /// <summary>
        /// Returns a group that contains only the mail merge fields step. Its page is a new
        /// MailMergeFieldsListPage for the given designer, separate from any page in a group built
        /// by CreatePropertiesListWizardGroup.
        /// </summary>
        public static WizardGroup CreateMailMergePage(
            IServiceProvider serviceProvider, CustomReportItemDesigner designer)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, serviceProvider);
            wizardGroup.Steps.Add(new WizardStep((IWizardNavigator)wizardGroup, (DesignerActionPage)new MailMergeFieldsListPage((designer)), Resources.FormattedTextSmartPanel.FormattedTextSmartPanelMailMergePageTitle, Resources.FormattedTextSmartPanel.FormattedTextSmartPanelMailMergeTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
            return wizardGroup;
        }

        /// <summary>
        /// Shared base for the five property pages. It passes true and the page's key to
        /// ReportItemPageBase, and each subclass supplies a different key string.
        /// </summary>
        private class FormattedTextPageBase : ReportItemPageBase
        {
            protected FormattedTextPageBase(ReportItemDesigner designer, string SettingsKey)
              : base(designer, true, SettingsKey)
            {
            }

            /// <summary>
            /// Every page built on this base reports the same formatted-text context.
            /// MailMergeFieldsListPage does not derive from this class, so this override does not
            /// apply to it.
            /// </summary>
            public override Guid UserContext => SmartPanelContexts.FormattedTextSPContext;
        }

        private sealed class GeneralPage : FormattedTextWizard.FormattedTextPageBase
        {
            public GeneralPage(ReportItemDesigner designer)
              : base(designer, "General_Panel")
            {
                // The editor is added inside the SuspendLayoutTransaction's using block, so the
                // page's layout stays suspended until the block ends. The other pages follow the
                // same pattern.
                using (new Design.Controls.SuspendLayoutTransaction((System.Windows.Forms.Control)this, true))
                    this.Controls.Add((System.Windows.Forms.Control)new Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ReportItemNameAndToolTipEditor(this.ServiceProvider, this.ReportItem));
            }
        }

        private sealed class VisibilityPage : FormattedTextWizard.FormattedTextPageBase
        {
            public VisibilityPage(ReportItemDesigner designer)
              : base(designer, "Visibility_Panel")
            {
                using (new Design.Controls.SuspendLayoutTransaction((System.Windows.Forms.Control)this, true))
                    this.Controls.Add((System.Windows.Forms.Control)new Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.VisibilityEditor(this.ServiceProvider, new Design.DdrDesigner.Tools.VisibilityWrapper(this.ReportItem.Visibility, this.ReportItem)));
            }
        }

        private sealed class NavigationPage : FormattedTextWizard.FormattedTextPageBase
        {
            public NavigationPage(ReportItemDesigner designer)
              : base(designer, "Navigation_Panel")
            {
                using (new Design.Controls.SuspendLayoutTransaction((System.Windows.Forms.Control)this, true))
                    this.Controls.Add((System.Windows.Forms.Control)new Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DocumentMapLabelAndBookmarkId(this.ServiceProvider, this.ReportItem));
            }
        }

        private sealed class AppearancePage : FormattedTextWizard.FormattedTextPageBase
        {
            public AppearancePage(ReportItemDesigner designer)
              : base(designer, "Appearance_Panel")
            {
                using (new Design.Controls.SuspendLayoutTransaction((System.Windows.Forms.Control)this, true))
                {
                    // The background and border editors share the designer's StyleDesigner. They
                    // read the item through designer.ReportItem rather than this.ReportItem.
                    this.Controls.Add((System.Windows.Forms.Control)new Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleBackgroundEditor(this.ServiceProvider, designer.StyleDesigner, designer.ReportItem));
                    this.Controls.Add((System.Windows.Forms.Control)new Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleBorderEditor(this.ServiceProvider, designer.StyleDesigner, designer.ReportItem));
                }
            }
        }

        private sealed class DataOutputPage : FormattedTextWizard.FormattedTextPageBase
        {
            public DataOutputPage(ReportItemDesigner designer)
              : base(designer, "DataOutput_Panel")
            {
                using (new Design.Controls.SuspendLayoutTransaction((System.Windows.Forms.Control)this, true))
                    this.Controls.Add((System.Windows.Forms.Control)new Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ElementNameAndOutputEditor(this.ServiceProvider, (object)this.ReportItem, true, true));
            }
        }
    }
}

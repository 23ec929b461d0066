/*
 * Builds the three-step smart-dialog wizard for a report header or report footer section.
 * CreateWizard checks once whether the designer's component is a ReportHeader, uses that to pick
 * header or footer titles for every step, then adds a General, an Appearance and a Layout page,
 * each built from the same designer. Every page gets the section and its service provider through
 * ReportSectionPageBase and fills itself with property editors inside a layout-suspending
 * transaction. Each page also reports a context GUID that, like the titles, differs between header
 * and footer.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design;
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
    using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    static class ReportHeaderFooterWizard
    {
        /// <summary>
        /// Runs once, before CreateWizard is first used, and passes the two smart-panel resource
        /// types whose strings and icons the pages below read.
        /// </summary>
        static ReportHeaderFooterWizard()
        {
            EmbeddedResourceManager.InjectTo(typeof(ReportHeaderFooterSmartPanel), typeof(CommonSmartPanel));
        }

        /// <summary>
        /// Returns the group as the navigator with all steps already added. The section's Site is
        /// handed to the group as its service provider.
        /// </summary>
        public static DesignerActionUI.IWizardNavigator CreateWizard(ReportSectionDesigner designer)
        {
            var provider = designer.Component.Site;
            var group = new DesignerActionUI.WizardGroup(null, null, provider);
            // Any component other than a ReportHeader, such as a ReportFooter, selects the footer
            // string in each of the six choices below.
            bool isHeader = designer.Component is ReportHeader;
            string generalPageTitle = isHeader ? ReportHeaderFooterSmartPanel.ReportHeaderGeneralPageTitle :
                ReportHeaderFooterSmartPanel.ReportFooterGeneralPageTitle;
            string appearancePageTitle = isHeader ? ReportHeaderFooterSmartPanel.ReportHeaderAppearancePageTitle :
                ReportHeaderFooterSmartPanel.ReportFooterAppearancePageTitle;
            string layoutPageTitle = isHeader ? ReportHeaderFooterSmartPanel.ReportHeaderLayoutPageTitle :
                ReportHeaderFooterSmartPanel.ReportFooterLayoutPageTitle;
            string generalTitle = isHeader ? ReportHeaderFooterSmartPanel.ReportHeaderGeneralTitle :
                ReportHeaderFooterSmartPanel.ReportFooterGeneralTitle;
            string appearanceTitle = isHeader ? ReportHeaderFooterSmartPanel.ReportHeaderAppearanceTitle :
                ReportHeaderFooterSmartPanel.ReportFooterAppearanceTitle;
            string layoutTitle = isHeader ? ReportHeaderFooterSmartPanel.ReportHeaderLayoutTitle :
                ReportHeaderFooterSmartPanel.ReportFooterLayoutTitle;
            // Steps are added in the order General, Appearance, Layout, and each pairs a page with
            // a page title, a heading and an icon resource.
            group.Steps.Add(new WizardStep(group, new GeneralPage(designer), generalPageTitle, generalTitle, ReportHeaderFooterSmartPanel.General_16));
            group.Steps.Add(new WizardStep(group, new AppearancePage(designer), appearancePageTitle, appearanceTitle, ReportHeaderFooterSmartPanel.Appearance_16));
            group.Steps.Add(new WizardStep(group, new LayoutPage(designer), layoutPageTitle, layoutTitle, ReportHeaderFooterSmartPanel.Layout_16));

            return group;
        }

        #region nested types

        private sealed class GeneralPage : ReportSectionPageBase
        {
            public GeneralPage(ReportSectionDesigner designer) : base(designer)
            {
                // The using block disposes the transaction when the block ends, even if adding the
                // editor throws.
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The section from the base class is the object this editor is built on.
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
                }
            }

            /// <summary>
            /// Re-checks the section type on every read, so a null Section (a component that is not
            /// a Section) falls through to the footer context.
            /// </summary>
            public override Guid UserContext
            {
                get
                {
                    return Section is ReportHeader ?
                        SmartPanelContexts.SRReportHeaderSPGeneralContext : SmartPanelContexts.SRReportFooterSPGeneralContext;
                }
            }
        }

        private sealed class AppearancePage : ReportSectionPageBase
        {
            public AppearancePage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Binds the section's BackColor with its label shown above the value, and
                    // nameof keeps the property name in step with Section.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, nameof(Section.BackColor)));
                }
            }

            public override Guid UserContext
            {
                get
                {
                    return Section is ReportHeader ?
                        SmartPanelContexts.SRReportHeaderSPAppearanceContext : SmartPanelContexts.SRReportFooterSPAppearanceContext;
                }
            }
        }

        private sealed class LayoutPage : ReportSectionPageBase
        {
            /// <summary>
            /// Cached in the constructor so that UserContext does not repeat the type test.
            /// </summary>
            private readonly bool _isReportHeader;

            public LayoutPage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    _isReportHeader = Section is ReportHeader;
                    // A header exposes only NewPage, while a footer gets NewPage plus KeepTogether
                    // and PrintAtBottom, grouped in a SmartPanelControlWithColumn.
                    if (_isReportHeader)
                    {
                        Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.NewPage,
                            Section, nameof(ReportHeader.NewPage)));
                    }
                    else
                    {
                        // The panel is created for the section and receives all three editors
                        // before the panel itself is added to the page.
                        var layoutPanel = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
                        layoutPanel.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.NewPage,
                            Section, nameof(ReportFooter.NewPage)));
                        // KeepTogether is named by a string literal rather than nameof, so a
                        // rename of that property is not caught at compile time. This editor and
                        // the next one show no separate label.
                        layoutPanel.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                            CommonSmartPanel.SectionKeepTogether, Section, "KeepTogether"));
                        layoutPanel.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                            ReportHeaderFooterSmartPanel.PrintAtBottomText, Section, nameof(ReportFooter.PrintAtBottom)));
                        Controls.Add(layoutPanel);
                    }
                }
            }

            public override Guid UserContext
            {
                get
                {
                    // Uses the flag cached at construction rather than testing Section again.
                    return _isReportHeader ? SmartPanelContexts.SRReportHeaderSPLayoutContext : SmartPanelContexts.SRReportFooterSPLayoutContext;
                }
            }
        }

        #endregion nested types
    }
}

/*
 * Builds a three-step smart-panel wizard for editing a report group footer section. CreateWizard
 * takes the section's designer and uses its component's Site as the service provider for a
 * WizardGroup. It then appends General, Appearance and Layout steps, each pairing a page with
 * titles and an icon from GroupFooterSmartPanel. Each page gets the same designer, and its
 * constructor adds property editors bound by property name to Section inside a
 * SuspendLayoutTransaction block.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

#pragma warning disable LseHelpWriter

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class GroupFooterWizard
    {
        /// <summary>
        /// A static constructor runs once, before CreateWizard first executes, so both resource
        /// types are passed to InjectTo before any title, icon or label below is read from them.
        /// </summary>
        static GroupFooterWizard() => EmbeddedResourceManager.InjectTo(typeof(GroupFooterSmartPanel), typeof(CommonSmartPanel));

        public static IWizardNavigator CreateWizard(ReportSectionDesigner designer)
        {
            // The designed component's Site is the wizard's service provider; an unsited component
            // yields null here.
            var serviceProvider = designer.Component.Site;
            var window = new WizardGroup(null, null, serviceProvider);

            // Steps are appended in the order General, Appearance, Layout, and each WizardStep
            // gets its page, a page title, a heading and an icon.
            window.Steps.Add(new WizardStep(window, new GeneralPage(designer), 
               GroupFooterSmartPanel.GroupFooterGeneralPageTitle,
               GroupFooterSmartPanel.GroupFooterGeneralTitle,
               GroupFooterSmartPanel.General_16));

            window.Steps.Add(new WizardStep(window, new AppearancePage(designer),
               GroupFooterSmartPanel.GroupFooterAppearancePageTitle,
               GroupFooterSmartPanel.GroupFooterAppearanceTitle,
               GroupFooterSmartPanel.Appearance_16));

            window.Steps.Add(new WizardStep(window, new LayoutPage(designer),
               GroupFooterSmartPanel.GroupFooterLayoutPageTitle,
               GroupFooterSmartPanel.GroupFooterLayoutTitle,
               GroupFooterSmartPanel.Layout_16));

            return window;
        }

        private sealed class GeneralPage : ReportSectionPageBase
        {
            public GeneralPage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRGroupFooterSPGeneralContext;
        }

        private sealed class AppearancePage : ReportSectionPageBase
        {
            public AppearancePage(ReportSectionDesigner designer) : base(designer)
            {
                //BackColor
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The last argument names the Section property this editor is bound to; it is
                    // a plain string the compiler does not check, so renaming the property means
                    // changing this literal too.
                    this.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, "BackColor"));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRGroupFooterSPAppearanceContext;
        }

        private sealed class LayoutPage : ReportSectionPageBase
        {
            public LayoutPage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The third argument equals the number of editors placed in this container,
                    // NewPage and NewColumn; the group header version passes 3 for its three.
                    var flowLayout = new SmartPanelControlWithColumn(ServiceProvider, Section, 2);
                    flowLayout.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.NewPage, Section, "NewPage"));
                    flowLayout.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        GroupFooterSmartPanel.InsertNewColumn, Section, "NewColumn"));
                    this.Controls.Add(flowLayout);

                    // These three editors go straight onto the page after the two-editor
                    // container, with LayoutStyle.NoLabel instead of a label above.
                    this.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupFooterSmartPanel.KeepSectionOnSinglePage, Section, "KeepTogether"));
                    this.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupFooterSmartPanel.UseColumnLayout, Section, "ColumnLayout"));
                    this.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupFooterSmartPanel.PrintAtBottom, Section, "PrintAtBottom"));

                    // The height editor comes last on the page and gets its own label text.
                    this.Controls.Add(new CanGrowShrinkEditor(ServiceProvider, Section, GroupFooterSmartPanel.SectionHeightLabel));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRGroupFooterSPLayoutContext;
        }
    }
}

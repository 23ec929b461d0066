/*
 * Builds the smart-panel pages for a group footer section: general, appearance and layout. Each
 * page derives straight from ReportSectionPageBase through its single-argument constructor and
 * binds its editors to Section. The first two pages match the detail section's. The layout page
 * differs by offering ColumnLayout and PrintAtBottom instead of column count, spacing, direction
 * and RepeatToFill.
 */
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using SRC = GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class GroupFooterWizard
    {
        #region GeneralPage

        private sealed class GeneralPage : ReportSectionPageBase
        {
            public override Guid UserContext { get { return SRC.SRGroupFooterSPGeneralContext; } }

            #region Ctor and Init Methods

            public GeneralPage(ReportSectionDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Same NameVisibilityTagEnabledEditor setup as the detail general page, with
                    // false as the last argument.
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
                }
            }

            #endregion
        }

        #endregion

        #region AppearancePage

        private sealed class AppearancePage : ReportSectionPageBase
        {
            public override Guid UserContext { get { return SRC.SRGroupFooterSPAppearanceContext; } }

            #region Ctor and Init Methods

            public AppearancePage(ReportSectionDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // BackColor for the footer section, with the same label text that the detail
                    // and control pages use.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, "BackColor"));
                }
            }

            #endregion
        }

        #endregion

        #region LayoutPage

        private sealed class LayoutPage : ReportSectionPageBase
        {
            public override Guid UserContext { get { return SRC.SRGroupFooterSPLayoutContext; } }

            #region Ctor and Init Methods

            public LayoutPage(ReportSectionDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Only NewPage and NewColumn share a two-slot container; the remaining flags
                    // are stacked directly on the page.
                    SmartPanelControlWithColumn column = new SmartPanelControlWithColumn(ServiceProvider, Section, 2);
                    column.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.NewPage, Section, "NewPage"));
                    column.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GroupFooterSmartPanel.InsertNewColumn, Section, "NewColumn"));
                    Controls.Add(column);
                    // KeepTogether, ColumnLayout and PrintAtBottom use NoLabel and are added in
                    // that order, each as its own child of the page.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupFooterSmartPanel.KeepSectionOnSinglePage, Section, "KeepTogether"));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupFooterSmartPanel.UseColumnLayout, Section, "ColumnLayout"));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupFooterSmartPanel.PrintAtBottom, Section, "PrintAtBottom"));
                    // Grow-and-shrink editing comes last, labelled with the group footer's own
                    // section height text.
                    Controls.Add(new CanGrowShrinkEditor(ServiceProvider, Section, GroupFooterSmartPanel.SectionHeightLabel));
                }
            }

            #endregion
        }

        #endregion
    }
}

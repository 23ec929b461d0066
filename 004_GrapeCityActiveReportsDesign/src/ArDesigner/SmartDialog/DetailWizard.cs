/*
 * Builds the smart-panel pages for a report's detail section from a ReportSectionDesigner. The
 * pages share DetailPageBase, which passes a visibility flag to ReportSectionPageBase, and they
 * bind their editors to Section rather than to a control. The general page edits name, visibility,
 * tag and enabled state, and the appearance page edits BackColor. The layout page places column,
 * page-break and keep-together settings in three multi-slot containers, then adds a
 * grow-and-shrink editor for the section height.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using SRC = GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
using GrapeCity.ActiveReports.Design.Controls;
using DesignerActionUIControls = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class DetailWizard
    {
        #region DetailPageBase

        /// <summary>
        /// Lets the detail pages choose visibility; the one-argument constructor supplies true, and
        /// all three pages call that constructor.
        /// </summary>
        private class DetailPageBase : ReportSectionPageBase
        {
            protected DetailPageBase(ReportSectionDesigner designer)
                : this(designer, true)
            {
            }

            protected DetailPageBase(ReportSectionDesigner designer, bool visibility)
                : base(designer, visibility)
            {
            }
        }
        #endregion

        #region GeneralPage

        private sealed class GeneralPage : DetailPageBase
        {
            public override Guid UserContext { get { return SRC.SRDetailSPGeneralContext; } }

            #region Ctor and Init Methods

            public GeneralPage(ReportSectionDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Bound to Section, so name, visibility, tag and enabled apply to the detail
                    // section itself.
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
                }
            }

            #endregion
        }

        #endregion

        #region AppearancePage

        private sealed class AppearancePage : DetailPageBase
        {
            public override Guid UserContext { get { return SRC.SRDetailSPAppearanceContext; } }

            #region Ctor and Init Methods

            public AppearancePage(ReportSectionDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Uses the same BackColor editor and label as the control pages, but bound to
                    // the section.
                    Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, "BackColor"));
                }
            }

            #endregion
        }

        #endregion

        #region LayoutPage

        private sealed class LayoutPage : DetailPageBase
        {
            public override Guid UserContext { get { return SRC.SRDetailSPLayoutContext; } }

            #region Ctor and Init Methods

            public LayoutPage(ReportSectionDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Editors are grouped into SmartPanelControlWithColumn containers whose third
                    // argument equals the number of editors each one receives: 3 here, then 2 and
                    // 2.
                    SmartPanelControlWithColumn column = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
                    // Holds the ColumnCount, ColumnSpacing and ColumnDirection editors together.
                    column.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, DetailSmartPanel.ColumnCount, Section, "ColumnCount"));
                    column.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, DetailSmartPanel.ColumnSpacing, Section, "ColumnSpacing"));
                    column.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, DetailSmartPanel.ColumnDirection, Section, "ColumnDirection"));
                    Controls.Add(column);

                    SmartPanelControlWithColumn column2 = new SmartPanelControlWithColumn(ServiceProvider, Section, 2);
                    // NewPage and NewColumn share a container. The NewColumn label comes from
                    // DetailSmartPanel, while the group footer page uses its own InsertNewColumn
                    // text for the same property.
                    column2.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, CommonSmartPanel.NewPage, Section, "NewPage"));
                    column2.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, DetailSmartPanel.NewColumn, Section, "NewColumn"));
                    Controls.Add(column2);

                    SmartPanelControlWithColumn column3 = new SmartPanelControlWithColumn(ServiceProvider, Section, 2);
                    // Unlike the editors in the other two containers, KeepTogether and
                    // RepeatToFill use NoLabel instead of LabelAbove.
                    column3.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.NoLabel, CommonSmartPanel.SectionKeepTogether, Section, "KeepTogether"));
                    column3.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.NoLabel, DetailSmartPanel.RepeatToFill, Section, "RepeatToFill"));
                    Controls.Add(column3);
                    // Added last, directly on the page rather than in a container, with the detail
                    // section height label text.
                    Controls.Add(new CanGrowShrinkEditor(ServiceProvider, Section, DetailSmartPanel.SectionHeight));
                }
            }

            #endregion
        }

        #endregion
    }
}

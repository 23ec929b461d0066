/*
 * Builds the smart-panel pages for a cross-section box control from a CrossSectionBoxDesigner.
 * Both pages derive from CrossSectionBoxPageBase, which fixes the arguments passed on to
 * ReportControlPageBase. The general page holds a name, visibility, tag and enabled editor. The
 * appearance page groups line settings, background colour and, for some parent sections, a
 * close-border option, followed by corner rounding.
 */
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.SectionReportModel;
using SRC = GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
using GrapeCity.ActiveReports.Design.Controls;
using DesignerActionUIControls = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class CrossSectionBoxWizard
    {
        #region Page Bases

        #region CrossSectionBoxPageBase

        /// <summary>
        /// Shared base that forwards to ReportControlPageBase with an empty string as the last
        /// argument, where the check-box pages pass a panel name.
        /// </summary>
        private class CrossSectionBoxPageBase : ReportControlPageBase
        {
            /// <summary>
            /// Defaults visibility to true; both pages here call this constructor.
            /// </summary>
            protected CrossSectionBoxPageBase(CrossSectionBoxDesigner designer)
                : this(designer, true)
            {
            }

            protected CrossSectionBoxPageBase(CrossSectionBoxDesigner designer, bool visibility)
                : base(designer, visibility, string.Empty)
            {
            }
        }

        #endregion

        #region GeneralPage

        private class GeneralPage : CrossSectionBoxPageBase
        {
            public override Guid UserContext { get { return SRC.SRCrossSectionBoxSPGeneralContext; } }

            #region Ctor and Init Methods

            public GeneralPage(CrossSectionBoxDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The editor is stored in _nameVisibleTagEditor before it is added, so it
                    // stays reachable after construction.
                    _nameVisibleTagEditor = new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false);
                    Controls.Add(_nameVisibleTagEditor);
                }
            }

            #endregion
        }

        #endregion

        #region AppearancePage

        private class AppearancePage : CrossSectionBoxPageBase
        {
            public override Guid UserContext { get { return SRC.SRCrossSectionBoxSPAppearanceContext; } }

            #region Ctor and Init Methods

            public AppearancePage(CrossSectionBoxDesigner designer)
                : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    _lineSettingEditor = new LineSettingEditor(ServiceProvider, ARControl);
                    // The BackColor editor goes inside the line-setting editor rather than
                    // directly onto the page, so it sits within that group.
                    var backColorEditor = new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor");
                    _lineSettingEditor.Controls.Add(backColorEditor);
                    Controls.Add(_lineSettingEditor);
                    // CloseBorder is offered only when the box's parent section is neither a
                    // ReportHeader nor a PageHeader. It is added to the line-setting editor after
                    // BackColor, even though that editor is already on the page.
                    if (!(ARControl.Parent is ReportHeader || ARControl.Parent is PageHeader))
                    {
                        _lineSettingEditor.Controls.Add(new DesignerActionUIControls.TypedValueEditor(ServiceProvider, DesignerActionUIControls.LayoutStyle.LabelAbove, CrossSectionBoxSmartPanel.CrossSectionBoxSmartPanelAppearanceCloseBorder, ARControl, "CloseBorder"));
                    }
                    // Rounding is edited through the designer rather than through ARControl, and
                    // its editor comes after the line settings group.
                    var rectangleRoundingsEditor = new RectangleRoundingsEditor(ServiceProvider, designer);
                    Controls.Add(rectangleRoundingsEditor);
                }
            }

            #endregion
        }

        #endregion

        #endregion
    }
}

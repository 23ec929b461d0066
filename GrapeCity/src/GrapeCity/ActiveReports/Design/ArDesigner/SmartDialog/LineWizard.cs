/*
 * Builds a two-step smart-panel wizard shared by plain line controls and cross-section lines. The
 * two public CreateWizard overloads funnel into one private builder. It adds General and
 * Appearance steps and picks page titles by checking whether the designer is a ReportLineDesigner.
 * Both pages derive from LinePageBase, which records the same check once at construction. The
 * pages use it to choose their UserContext id, and the Appearance page uses it to decide whether
 * to add an AnchorBottom editor.
 */
using System;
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
    internal static class LineWizard
    {
        static LineWizard() => EmbeddedResourceManager.InjectTo(typeof(LineSmartPanel), typeof(CommonSmartPanel));

        /// <summary>
        /// The cast to ReportControlDesigner makes overload resolution pick the private builder;
        /// without it, the call would resolve to this same overload and recurse endlessly.
        /// </summary>
        public static IWizardNavigator CreateWizard(ReportLineDesigner designer) => CreateWizard((ReportControlDesigner)designer);

        /// <summary>
        /// The same cast routes cross-section designers to the shared private builder.
        /// </summary>
        public static IWizardNavigator CreateWizard(CrossSectionControlDesigner designer) => CreateWizard((ReportControlDesigner)designer);

        private static IWizardNavigator CreateWizard(ReportControlDesigner designer)
        {
            var serviceProvider = designer.Component.Site;
            var window = new WizardGroup(null, null, serviceProvider);

            // A designer that is not a ReportLineDesigner, such as one passed through the
            // CrossSectionControlDesigner overload, gets the cross-section page titles; headings
            // and icons are the same in both branches.
            if (designer is ReportLineDesigner)
            {
                window.Steps.Add(new WizardStep(window, new GeneralPage(designer), 
                    LineSmartPanel.LineSmartPanelGeneralPageTitle, 
                    LineSmartPanel.LineSmartPanelGeneralTitle, 
                    LineSmartPanel.General_16));
                window.Steps.Add(new WizardStep(window, new AppearancePage(designer),
                    LineSmartPanel.LineSmartPanelAppearancePageTitle,
                    LineSmartPanel.LineSmartPanelAppearanceTitle,
                    LineSmartPanel.Appearance_16));
            }
            else
            {
                window.Steps.Add(new WizardStep(window, new GeneralPage(designer),
                    LineSmartPanel.CrossSectionLineSmartPanelGeneralPageTitle,
                    LineSmartPanel.LineSmartPanelGeneralTitle,
                    LineSmartPanel.General_16));
                window.Steps.Add(new WizardStep(window, new AppearancePage(designer),
                    LineSmartPanel.CrossSectionLineSmartPanelAppearancePageTitle,
                    LineSmartPanel.LineSmartPanelAppearanceTitle,
                    LineSmartPanel.Appearance_16));
            }

            return window;
        }

        private class LinePageBase : ReportControlPageBase
        {
            private readonly bool _isForLineControl;

            protected LinePageBase(ReportControlDesigner designer) : this(designer, true)
            {
            }

            protected LinePageBase(ReportControlDesigner designer,bool visible) : base(designer, visible, "")
            {
                // The designer type is tested once here and kept for the page's lifetime; derived
                // pages read it through IsForLineControl.
                _isForLineControl = designer is ReportLineDesigner;
            }

            protected bool IsForLineControl => _isForLineControl;
        }

        private class GeneralPage : LinePageBase
        {
            private readonly NameVisibilityTagEnabledEditor _nameVisibleTagEditor;

            public GeneralPage(ReportControlDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    _nameVisibleTagEditor = new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false);
                    //NameVisible, Tag
                    Controls.Add(_nameVisibleTagEditor);
                }
            }

            /// <summary>
            /// One GeneralPage class serves both designer kinds, so its context id is chosen from
            /// the flag set at construction.
            /// </summary>
            public override Guid UserContext => IsForLineControl ?
                SmartPanelContexts.SRLineSPGeneralContext : SmartPanelContexts.SRCrossSectionLineSPGeneralContext;
        }

        private class AppearancePage : LinePageBase
        {
            private readonly LineSettingEditor _lineSettingEditor;

            public AppearancePage(ReportControlDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The line settings editor is created first so the AnchorBottom editor can be
                    // nested inside it before it is placed on the page.
                    _lineSettingEditor = new LineSettingEditor(ServiceProvider, ARControl);

                    if (IsForLineControl)
                    {
                        //AnchorBottom, general settings is common for CrossSectionLine and Line, so, add AnchorBottom in another place
                        var anchorBottomEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                           LineSmartPanel.AnchorBottom, ARControl, "AnchorBottom");
                        _lineSettingEditor.Controls.Add(anchorBottomEditor);
                    }

                    this.Controls.Add(_lineSettingEditor);
                }
            }

            /// <summary>
            /// Like GeneralPage, this page picks the line or cross-section context id from the same
            /// flag.
            /// </summary>
            public override Guid UserContext => IsForLineControl ?
                SmartPanelContexts.SRLineSPAppearanceContext : SmartPanelContexts.SRCrossSectionLineSPAppearanceContext;
        }
    }
}

/*
 * Builds the six-step smart-dialog wizard for a report info control, with General, Appearance,
 * Font, Format, Alignment and Summary pages. CreateWizard reaches the service provider through the
 * control's site, creates a wizard group, and adds one WizardStep per page, with titles and icons
 * taken from ReportInfoSmartPanel. Each page receives the same designer and builds its editors in
 * its constructor inside a layout-suspending transaction. The editors are bound to ARControl from
 * ReportControlPageBase, mostly by a property-name string, and each page reports its own fixed
 * context GUID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    static class ReportInfoWizard
    {
        static ReportInfoWizard()
        {
            // Runs once, before CreateWizard is first used, and passes the three resource types
            // whose strings and icons the pages below read.
            EmbeddedResourceManager.InjectTo(typeof(ReportInfoSmartPanel), typeof(TextEditSmartPanel), typeof(CommonSmartPanel));
        }

        /// <summary>
        /// Takes the font-capable designer because FontPage requires that type. The other pages
        /// accept it as a ReportControlDesigner.
        /// </summary>
        public static DesignerActionUI.IWizardNavigator CreateWizard(ReportControlDesignerWithFont designer)
        {
            // designer.Control is cast to IComponent to reach its Site, so a control that is not
            // an IComponent throws InvalidCastException here.
            var provider = ((System.ComponentModel.IComponent)designer.Control).Site;
            var group = new DesignerActionUI.WizardGroup(null, null, provider);

            // Step order is General, Appearance, Font, Format, Alignment, Summary, and each step
            // carries a page title, a heading and an icon.
            group.Steps.Add(new WizardStep(group, new GeneralPage(designer), ReportInfoSmartPanel.ReportInfoGeneralPageTitle,
                ReportInfoSmartPanel.ReportInfoGeneralTitle, ReportInfoSmartPanel.General_16));
            group.Steps.Add(new WizardStep(group, new AppearancePage(designer), ReportInfoSmartPanel.ReportInfoAppearancePageTitle,
                ReportInfoSmartPanel.ReportInfoAppearanceTitle, ReportInfoSmartPanel.Appearance_16));
            group.Steps.Add(new WizardStep(group, new FontPage(designer), ReportInfoSmartPanel.ReportInfoFontPageTitle,
                ReportInfoSmartPanel.ReportInfoFontTitle, ReportInfoSmartPanel.Font_16));
            group.Steps.Add(new WizardStep(group, new FormatPage(designer), ReportInfoSmartPanel.ReportInfoFormatPageTitle,
                ReportInfoSmartPanel.ReportInfoFormatTitle, ReportInfoSmartPanel.Format_16));
            group.Steps.Add(new WizardStep(group, new AlignmentPage(designer), ReportInfoSmartPanel.ReportInfoAlignmentPageTitle,
                ReportInfoSmartPanel.ReportInfoAlignmentTitle, ReportInfoSmartPanel.Alignment_16));
            group.Steps.Add(new WizardStep(group, new SummaryPage(designer), ReportInfoSmartPanel.ReportInfoSummaryPageTitle,
                ReportInfoSmartPanel.ReportInfoSummaryTitle, ReportInfoSmartPanel.Summary_16));

            return group;
        }

        #region nested types

        private sealed class GeneralPage : ReportControlPageBase
        {
            public GeneralPage(ReportControlDesigner designer) : base(designer, "General_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new Editor.NameVisibilityTagEnabledEditor(ServiceProvider, ARControl));
                }
            }

            /// <summary>
            /// A single fixed GUID per page, since this wizard has no header/footer variant to
            /// choose between.
            /// </summary>
            public override Guid UserContext
            {
                get { return SmartPanelContexts.SRReportInfoSPGeneralContext; }
            }
        }

        private sealed class AppearancePage : ReportControlPageBase
        {
            public AppearancePage(ReportControlDesigner designer) : base(designer, "Appearance_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // BackColor is named by a string, so the name is resolved at run time rather
                    // than checked by the compiler.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor"));
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.SRReportInfoSPAppearanceContext; }
            }
        }

        private sealed class FontPage : ReportControlPageBase
        {
            public FontPage(ReportControlDesignerWithFont designer) : base(designer, "Font_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Reads Font by name through ComponentProperty. The value can arrive either as
                    // a Document.Drawing.Font or as a FontWrapper.
                    var fontProperty = ComponentProperty.Create(ARControl, "Font");
#pragma warning disable BL0007
                    var value = fontProperty.GetValue();
#pragma warning restore BL0007
                    // With no font value the constructor returns early and leaves the page without
                    // an editor, and the using block still ends the layout transaction.
                    if (value == null)
                        return;
                    // The value is used directly if it is a Document.Drawing.Font. Otherwise it is
                    // taken as a FontWrapper and cast to that Font type. IsCodeDOM comes from the
                    // designer, and DockStyle.Fill makes the editor fill the page.
                    var fontEditor = new Editor.FontEditor(ServiceProvider, ARControl,
                        value as GrapeCity.ActiveReports.Document.Drawing.Font ??
                        (GrapeCity.ActiveReports.Document.Drawing.Font)(value as ReportControlDesignerWithFont.FontWrapper),
                        designer.IsCodeDOM, true) {Dock = DockStyle.Fill};
                    Controls.Add(fontEditor);
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.SRReportInfoSPFontContext; }
            }
        }

        private sealed class FormatPage : ReportControlPageBase
        {
            public FormatPage(ReportControlDesigner designer) : base(designer, "Format_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The Format page adds four editors in turn: the raw FormatString value, a
                    // FormatEditor, a CanGrowShrinkEditor headed by the text-height string, and a
                    // TextDirectionEditor.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ReportInfoSmartPanel.FormatStringLabel, ARControl, "FormatString"));
                    Controls.Add(new Editor.FormatEditor(ServiceProvider, ARControl, false));
                    Controls.Add(new Editor.CanGrowShrinkEditor(ServiceProvider, ARControl, ReportInfoSmartPanel.ReportInfoTextHeightGroupHeading));
                    Controls.Add(new Editor.TextDirectionEditor(ServiceProvider, ARControl, false));
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.SRReportInfoSPFormatContext; }
            }
        }

        private sealed class AlignmentPage : ReportControlPageBase
        {
            public AlignmentPage(ReportControlDesigner designer) : base(designer, "Alignment_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The heading label is added before the editor so that it comes first in
                    // Controls.
                    var alignmentHeadingLabel = new ControlGroupHeadingLabel(ServiceProvider);
                    alignmentHeadingLabel.Text = CommonSmartPanel.AlignmentGroupHeadingLabel;
                    Controls.Add(alignmentHeadingLabel);
                    // Horizontal and vertical alignment are bound through the property names
                    // Alignment and VerticalAlignment.
                    Controls.Add(new Editor.AlignmentEditor(ServiceProvider, ARControl, "Alignment",
                    "VerticalAlignment", true, false));
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.SRReportInfoSPAlignmentContext; }
            }
        }

        private sealed class SummaryPage : ReportControlPageBase
        {
            public SummaryPage(ReportControlDesigner designer) : base(designer, "Summary_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Binds SummaryGroup and SummaryRunning by name. Their labels come from
                    // TextEditSmartPanel, one of the types passed in the static constructor.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.SummaryGroupLabel,
                        ARControl, "SummaryGroup"));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.SummaryRunningLabel,
                        ARControl, "SummaryRunning"));
                }
            }

            public override Guid UserContext
            {
                get { return SmartPanelContexts.SRReportInfoSPSummaryContext; }
            }
        }

        #endregion nested types
    }
}

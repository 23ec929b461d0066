/*
 * Builds the smart-panel pages for a check-box report control: general, appearance, font and
 * alignment pages, each a ReportControlPageBase created from a TextEditDesigner. Every page
 * constructor adds its editors inside a SuspendLayoutTransaction using block and binds each editor
 * to the designer's ARControl together with a property name such as Text, CheckAlignment, Checked,
 * BackColor, Font or Padding. The only hand-written layout is the nested CheckEditor, which places
 * two editors side by side and recomputes their positions whenever it is resized.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document.Drawing;
using SRC = GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
using GrapeCity.ActiveReports.Design.Controls;
using FontWrapper = GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesignerWithFont.FontWrapper;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class CheckBoxWizard
    {
        #region GeneralPage

        private sealed class GeneralPage : ReportControlPageBase
        {
            /// <summary>
            /// Returns the check-box General context from SmartPanelContexts; each page class in
            /// this file returns its own named context.
            /// </summary>
            public override Guid UserContext { get { return SRC.SRCheckBoxSPGeneralContext; } }

            #region Ctor and Init Methods

            /// <summary>
            /// The second base argument is the panel name. The editors are added in this order:
            /// name, visibility, tag and data field first, then Text with its label above, then the
            /// paired check settings.
            /// </summary>
            public GeneralPage(TextEditDesigner designer)
                : base(designer, "General_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, ARControl));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.TextLabel, ARControl, "Text"));

                    Controls.Add(new CheckEditor(ServiceProvider, ARControl));
                }
            }

            /// <summary>
            /// Holds the CheckAlignment and Checked editors and lays them out as two columns of
            /// equal width.
            /// </summary>
            private sealed class CheckEditor : DesignerActionContainer
            {
                private readonly TypedValueEditor _checkAlignmentEditor;
                private readonly TypedValueEditor _checkedEditor;

                public CheckEditor(IServiceProvider serviceProvider, SectionReportModel.ARControl comp)
                    : base(serviceProvider, false)
                {
                    // CheckAlignment gets a label above it while Checked uses NoLabel, which is
                    // why ArrangeItems shifts Checked down instead of aligning the two tops.
                    _checkAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CheckBoxSmartPanel.CheckAlignmentLabel, comp, "CheckAlignment");
                    _checkedEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CheckBoxSmartPanel.CheckedText, comp, "Checked");
                    Controls.Add(_checkAlignmentEditor);
                    Controls.Add(_checkedEditor);
                    // Runs once with whatever width the container has at construction; OnResize
                    // repeats the layout whenever the size changes.
                    ArrangeItems();
                }

                /// <summary>
                /// Splits the width into two equal columns separated by the gutter that LayoutUtils
                /// returns for this pair. For Width 200 and gutter 10, each editor gets 100 - 5 =
                /// 95 pixels, and with the alignment editor at Left 0, Checked spans 105 to 200.
                /// Integer division can leave one pixel unused when Width is odd, for example 201.
                /// </summary>
                private void ArrangeItems()
                {
                    int gutter = LayoutUtils.GetGutter(ControlRendering, _checkAlignmentEditor, _checkedEditor);
                    int width = Width / 2 - gutter / 2;

                    _checkAlignmentEditor.Width = width;

                    _checkedEditor.Left = _checkAlignmentEditor.Right + gutter;
                    _checkedEditor.Width = width;
                    // Puts the Checked editor's top at the vertical midpoint of the alignment
                    // editor; Top 0 and Bottom 40 give 20.
                    _checkedEditor.Top = (_checkAlignmentEditor.Top + _checkAlignmentEditor.Bottom) / 2;

                    // Height covers whichever editor extends lower.
                    Height = Math.Max(_checkAlignmentEditor.Bottom, _checkedEditor.Bottom);
                }
                /// <summary>
                /// Recomputes the two columns from the new Width on every resize, after the base
                /// handler has run.
                /// </summary>
                protected override void OnResize(EventArgs e)
                {
                    base.OnResize(e);
                    ArrangeItems();
                }
            }

            #endregion
        }

        #endregion

        #region AppearancePage

        private sealed class AppearancePage : ReportControlPageBase
        {
            public override Guid UserContext { get { return SRC.SRCheckBoxSPAppearanceContext; } }

            #region Ctor and Init Methods

            public AppearancePage(TextEditDesigner designer)
                : base(designer, "Appearance_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The appearance page has a single editor, BackColor, labelled with the
                    // section-based background colour text.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor"));
                }
            }

            #endregion
        }

        #endregion

        #region FontPage

        private sealed class FontPage : ReportControlPageBase
        {
            public override Guid UserContext { get { return SRC.SRCheckBoxSPFontContext; } }

            #region Ctor Method

            public FontPage(TextEditDesigner designer)
                : base(designer, "Font_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Reads the current Font value through ComponentProperty. A null value returns
                    // from inside the using block, which still disposes the layout transaction,
                    // and leaves the page without a font editor.
                    object fontValue = ComponentProperty.Create(ARControl, "Font").GetValue();
                    if (fontValue == null)
                        return;

                    // The property may hold either a Font or a FontWrapper; the wrapper is turned
                    // into a Font by an explicit cast.
                    Font font = fontValue as Font ?? (Font)(fontValue as FontWrapper);

                    // designer.IsCodeDOM is passed on to the editor, and DockStyle.Fill makes the
                    // editor take the whole page.
                    FontEditor fontEditor = new FontEditor(ServiceProvider, ARControl, font, designer.IsCodeDOM, true);
                    fontEditor.Dock = DockStyle.Fill;
                    Controls.Add(fontEditor);
                }
            }

            #endregion
        }

        #endregion

        #region AlignmentPage

        private sealed class AlignmentPage : ReportControlPageBase
        {
            public override Guid UserContext { get { return SRC.SRCheckBoxSPAlignmentContext; } }

            #region Ctor and Init Methods

            public AlignmentPage(TextEditDesigner designer)
                : base(designer, "Alignment_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Reads the current Padding first and casts it straight to PaddingEx, so the
                    // property must hold that type; the value seeds the padding editor.
                    PaddingEx padding = (PaddingEx)ComponentProperty.Create(ARControl, "Padding").GetValue();
                    ControlGroupHeadingLabel alignmentLabel = new ControlGroupHeadingLabel(ServiceProvider);
                    alignmentLabel.Text = CommonSmartPanel.AlignmentGroupHeadingLabel;
                    _alignmentEditor = new AlignmentEditor(ServiceProvider, ARControl, null, null, false, false);
                    ControlGroupHeadingLabel paddingLabel = new ControlGroupHeadingLabel(ServiceProvider);
                    paddingLabel.Text = CommonSmartPanel.PaddingGroupHeadingLabel;
                    _paddingEditor = new PaddingEditor(ServiceProvider, ARControl, padding);
                    // Each group heading label is added just before its editor, so the order is
                    // alignment heading, alignment editor, padding heading, padding editor.
                    Controls.Add(alignmentLabel);
                    Controls.Add(_alignmentEditor);
                    Controls.Add(paddingLabel);
                    Controls.Add(_paddingEditor);
                }
            }

            #endregion
        }

        #endregion
    }
}

/*
 * Builds a two-step smart-panel wizard for a picture control. The General page stacks a
 * name/visibility editor, a row pairing a data-field editor with an image button, and hyperlink,
 * title and description editors. The Appearance page holds a border editor with a back-color
 * editor nested inside it, followed by a row pairing alignment and size-mode editors. Both row
 * containers split their width into two equal halves around a gutter and redo this on every
 * resize. The image button loads a chosen file into the control's Image property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class PictureWizard
    {
        static PictureWizard()
        {
            EmbeddedResourceManager.InjectTo(new[] { typeof(PictureSmartPanel), typeof(CommonSmartPanel) });
        }

        public static IWizardNavigator CreateWizard(ReportControlDesigner designer)
        {
            // The wizard group is tied to the designed control's site, cast through IComponent.
            var site = ((System.ComponentModel.IComponent)designer.Control).Site;
            var wizard = new WizardGroup(null, null, site);
            wizard.Steps.Add(new WizardStep(wizard, new GeneralPage(designer), PictureSmartPanel.PictureGeneralPageTitle, PictureSmartPanel.PictureGeneralTitle, PictureSmartPanel.General_16));
            wizard.Steps.Add(new WizardStep(wizard, new AppearancePage(designer), PictureSmartPanel.PictureAppearancePageTitle, PictureSmartPanel.PictureAppearanceTitle, PictureSmartPanel.Appearance_16));
            return wizard;
        }

        private sealed class GeneralPage : ReportControlPageBase
        {
            public GeneralPage(ReportControlDesigner aDesigner) : base(aDesigner, "General_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false));
                    Controls.Add(new DataFieldImageEditor(ServiceProvider, ARControl));
                    // These three properties are bound by string literal, so a misspelled or
                    // renamed property is not caught at compile time.
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.HyperLinkLabel, ARControl, "HyperLink"));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.TitleLabel, ARControl, "Title"));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PictureSmartPanel.DescriptionLabel, ARControl, "Description"));
                }
            }
            public override Guid UserContext => SmartPanelContexts.SRPictureSPGeneralContext;

            /// <summary>
            /// Editor for DataField and Image properties
            /// </summary>
            private sealed class DataFieldImageEditor : DesignerActionContainer
            {
                /// <summary>
                /// The data-field editor and the image button are kept as fields so ArrangeItems
                /// can reposition them on each resize.
                /// </summary>
                private readonly TypedValueEditor _dataFieldEditor;
                private readonly ButtonEx _imageBtn;
                private readonly ARControl _arControl;
                /// <summary>
                /// Created once for the control's Image property. The click handler writes through
                /// it instead of assigning the property directly.
                /// </summary>
                private readonly ComponentProperty _imageComponentProperty;

                public DataFieldImageEditor(IServiceProvider aServiceProvider, ARControl aArControl) : base(aServiceProvider, false)
                {
                    _arControl = aArControl;
                    _imageComponentProperty = ComponentProperty.Create(_arControl, "Image");

                    _dataFieldEditor = new TypedValueEditor(ServiceProvider,
                                                            LayoutStyle.LabelAbove,
                                                            CommonSmartPanel.DataFieldLabel,
                                                            aArControl,
                                                            "DataField"
                        );
                    // Padding addition adds side by side, so only the bottom padding grows, by
                    // one.
                    _dataFieldEditor.Padding += new System.Windows.Forms.Padding(0, 0, 0, 1);

                    _imageBtn = new ButtonEx(ServiceProvider, null) {Text = PictureSmartPanel.ImageButtonText};
                    _imageBtn.Click += ImageButtonClick;
                    _imageBtn.Height += 2; // visual adjust to better align with data field editor

                    Controls.Add(_dataFieldEditor);
                    Controls.Add(_imageBtn);
                    // Called only after both children are added, because it reads both their
                    // bounds. OnResize calls it again whenever the width changes.
                    ArrangeItems();
                }

                private void ImageButtonClick(object sender, EventArgs e)
                {
                    // The three filter strings are appended with no separator added, so any '|'
                    // between entries in the dialog's filter must come from the strings
                    // themselves.
                    var filter = new StringBuilder();
                    filter.Append(PictureSmartPanel.AllImageFilesFilter);
                    filter.Append(PictureSmartPanel.BitmapFilesFilter);
                    filter.Append(PictureSmartPanel.MetafilesFilter);

                    var openDialog = new System.Windows.Forms.OpenFileDialog { Filter = filter.ToString(), Multiselect = false };
                    // Cancelling or closing the dialog leaves the current image untouched.
                    if (openDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    // The file is opened read-only, and FileShare.Read lets other readers open it
                    // at the same time.
                    var fileStream = new FileStream(openDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    // The image is decoded with the Document.Drawing Image type rather than
                    // System.Drawing.Image, and the result is stored through the component
                    // property.
                    _imageComponentProperty.SetValue(Document.Drawing.Image.FromStream(fileStream));
                }

                private void ArrangeItems()
                {
                    var gutter = LayoutUtils.GetGutter(ControlRendering, _dataFieldEditor, _imageBtn);
                    // Integer division keeps both halves equal. For example, Width 201 and gutter
                    // 7 give 100 - 3 = 97 each, and 97 + 7 + 97 fills all 201.
                    var eachWidth = Width / 2 - gutter / 2;

                    _dataFieldEditor.Width = eachWidth;
                    _imageBtn.Width = eachWidth;

                    // Only the button's Left is set. The editor keeps its current Left, so the
                    // button sits exactly one gutter past the editor's right edge.
                    _imageBtn.Left = _dataFieldEditor.Right + gutter;
                    // The button starts at the editor's vertical midpoint. For example, an editor
                    // spanning 0 to 40 puts the button's Top at 20, beside the lower half of a
                    // label-above editor.
                    _imageBtn.Top = (_dataFieldEditor.Top + _dataFieldEditor.Bottom) / 2;

                    // The taller of the two bottoms wins. An editor ending at 40 and a 25-high
                    // button starting at 20 give a Height of 45.
                    Height = Math.Max(_dataFieldEditor.Bottom, _imageBtn.Bottom);
                }

                protected override void OnResize(EventArgs e)
                {
                    // The base handler runs first so Width is current before the halves are
                    // recomputed.
                    base.OnResize(e);
                    ArrangeItems();
                }
            }
        }

        private sealed class AppearancePage : ReportControlPageBase
        {
            public AppearancePage(ReportControlDesigner aDesigner) : base(aDesigner, "Appearance_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    var border = new LineSettingEditor(ServiceProvider, ARControl);
                    // The back-color editor is added to the border editor's own Controls, so it
                    // appears inside that editor rather than as a separate row of the page.
                    border.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor"));
                    Controls.Add(border);
                    // Alignment and size mode share one row, laid out side by side by the
                    // container below.
                    Controls.Add(new PictureAlignmentSizeModeEditor(ServiceProvider, ARControl));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRPictureSPAppearanceContext;

            /// <summary>
            /// Editor for PictureAlignment and SizeMode properties
            /// </summary>
            private sealed class PictureAlignmentSizeModeEditor : DesignerActionContainer
            {
                private readonly TypedValueEditor _pictureAlignmentEditor;
                private readonly TypedValueEditor _sizeModeEditor;

                public PictureAlignmentSizeModeEditor(IServiceProvider aServiceProvider, ARControl aArControl) : base(aServiceProvider, false)
                {
                    _pictureAlignmentEditor = new TypedValueEditor(ServiceProvider,
                                                                LayoutStyle.LabelAbove,
                                                                PictureSmartPanel.PictureAlignmentLabel,
                                                                aArControl,
                                                                "PictureAlignment"
                        );

                    _sizeModeEditor = new TypedValueEditor(ServiceProvider,
                                                        LayoutStyle.LabelAbove,
                                                        PictureSmartPanel.SizeModeLabel,
                                                        aArControl,
                                                        "SizeMode"
                        );

                    Controls.Add(_pictureAlignmentEditor);
                    Controls.Add(_sizeModeEditor);
                    ArrangeItems();
                }

                private void ArrangeItems()
                {
                    var gutter = LayoutUtils.GetGutter(ControlRendering, _pictureAlignmentEditor, _sizeModeEditor);
                    // The split works as in the data-field row: for example, Width 200 and gutter
                    // 8 give 96 per editor, with the size-mode editor starting at 104.
                    var eachWidth = Width / 2 - gutter / 2;

                    _pictureAlignmentEditor.Width = eachWidth;
                    _sizeModeEditor.Width = eachWidth;

                    // Only Left is adjusted. The size-mode editor's Top stays where it was added.
                    _sizeModeEditor.Left = _pictureAlignmentEditor.Right + gutter;

                    // The height follows only the alignment editor's bottom, so a taller size-mode
                    // editor is not taken into account.
                    Height = _pictureAlignmentEditor.Bottom;
                }

                protected override void OnResize(EventArgs e)
                {
                    base.OnResize(e);
                    // Re-splits the row whenever the container is resized.
                    ArrangeItems();
                }
            }
        }
    }
}

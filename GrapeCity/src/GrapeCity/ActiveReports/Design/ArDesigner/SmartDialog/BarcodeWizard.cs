/*
 * Builds a four-page wizard for editing a section-report barcode control in the designer, and
 * defines the private pages it shows. CreateWizard takes the control's site as the service
 * provider and adds the General, Symbology, Appearance and Font pages, in that order. Each page
 * adds property editors bound by name to the same barcode control. Small containers place two
 * editors side by side and recompute that layout on every resize. The Symbology page creates all
 * of its per-style option editors once, then adds or removes them whenever the Style value
 * changes.
 */
using System;
using System.Collections.Generic;
using BarCodeStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.BarCodeStyle;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class BarcodeWizard
    {
        /// <summary>
        /// Runs once, before the first use of BarcodeWizard, so InjectTo is called ahead of every
        /// read of the BarcodeSmartPanel titles, labels and icons in this class.
        /// </summary>
        static BarcodeWizard()
        {
            EmbeddedResourceManager.InjectTo(typeof(BarcodeSmartPanel), typeof(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel));
        }

        /// <summary>
        /// The site of the designer's control is the service provider for the wizard group. The
        /// four pages share the same designer, so they all edit the same control. Steps are added
        /// in the order they appear: General, Symbology, Appearance, Font.
        /// </summary>
        public static IWizardNavigator CreateWizard(ReportControlDesignerWithFont designer)
        {
            // The cast to IComponent exposes Site, which is not reached through the control's
            // declared type here.
            var serviceProvider = ((System.ComponentModel.IComponent)designer.Control).Site;
            var wizard = new WizardGroup(null, null, serviceProvider);

            // Each WizardStep gets the page, a page title, a step title and a 16-pixel icon, all
            // taken from BarcodeSmartPanel.
            wizard.Steps.Add(new WizardStep(wizard, new GeneralPage(designer),
                BarcodeSmartPanel.BarcodeGeneralPageTitle, BarcodeSmartPanel.BarcodeGeneralTitle, BarcodeSmartPanel.General_16));

            wizard.Steps.Add(new WizardStep(wizard, new SymbologyPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelSettingsPageTitle, BarcodeSmartPanel.BarcodeSmartPanelSettingsTitle, BarcodeSmartPanel.Settings_16));

            wizard.Steps.Add(new WizardStep(wizard, new AppearancePage(designer),
                BarcodeSmartPanel.BarcodeAppearancePageTitle, BarcodeSmartPanel.BarcodeAppearanceTitle, BarcodeSmartPanel.Appearance_16));

            wizard.Steps.Add(new WizardStep(wizard, new FontPage(designer),
                BarcodeSmartPanel.BarcodeFontPageTitle, BarcodeSmartPanel.BarcodeFontTitle, BarcodeSmartPanel.Font_16));

            return wizard;
        }

        /// <summary>
        /// The first page edits name, visibility, tag and data field, the Text value, AutoSize, and
        /// the caption's position and alignment.
        /// </summary>
        private sealed class GeneralPage : ReportControlPageBase
        {
            public GeneralPage(ReportControlDesigner designer)
                : base(designer, "General_Panel")
            {
                // The editors are added inside one SuspendLayoutTransaction scope, and that scope
                // is disposed when the using block ends.
                using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new Editor.NameVisibilityTagDataFieldEditor(this.ServiceProvider, this.ARControl));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        BarcodeSmartPanel.TextLabel, this.ARControl, "Text"));
                    // Passing false hides the checksum editor on this page. The Symbology page has
                    // its own editor for the same CheckSumEnabled property.
                    Controls.Add(new AutoSizeChecksumEditor(this.ServiceProvider, this.ARControl, false));
                    Controls.Add(new LocationTextAlignmentEditor(this.ServiceProvider, this.ARControl));
                }
            }

            /// <summary>
            /// Each page returns its own SmartPanelContexts GUID as its UserContext.
            /// </summary>
            public override Guid UserContext { get { return SmartPanelContexts.SRBarcodeSPGeneralContext; } }

            /// <summary>
            /// Holds the AutoSize and CheckSumEnabled toggles as two equal halves of one row.
            /// </summary>
            private sealed class AutoSizeChecksumEditor : DesignerActionContainer
            {
                private readonly TypedValueEditor _autosizeEditor;
                private readonly TypedValueEditor _checksumEditor;

                public AutoSizeChecksumEditor(IServiceProvider serviceProvider,
                    GrapeCity.ActiveReports.SectionReportModel.ARControl arControl,
                    bool checksumVisible)
                    : base(serviceProvider, false)
                {
                    _autosizeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                        BarcodeSmartPanel.AutosizeLabel,
                        arControl, "AutoSize");

                    _checksumEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                        BarcodeSmartPanel.ChecksumLabel,
                        arControl, "CheckSumEnabled");
                    // A hidden checksum editor still keeps its half of the row, because
                    // ArrangeItems sizes both editors whatever their visibility.
                    _checksumEditor.Visible = checksumVisible;

                    Controls.Add(_autosizeEditor);
                    Controls.Add(_checksumEditor);

                    ArrangeItems();
                }

                /// <summary>
                /// Splits the container width into two equal columns with a gutter between them.
                /// Example: Width 300 and gutter 8 give controlWidth 150 - 4 = 146. If the first
                /// editor's Left is 0, the second starts at 154 and ends at 300.
                /// </summary>
                private void ArrangeItems()
                {
                    // LayoutUtils.GetGutter works out the spacing from the rendering and the two
                    // editors being placed.
                    var gutter = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGutter(ControlRendering, _autosizeEditor, _checksumEditor);
                    int controlWidth = Width / 2 - gutter / 2;
                    _autosizeEditor.Width = controlWidth;
                    _checksumEditor.Width = controlWidth;
                    _checksumEditor.Left = _autosizeEditor.Right + gutter;
                    // Neither editor's Top is set here, so both keep their starting Top. The
                    // container's height follows the AutoSize editor's bottom.
                    Height = _autosizeEditor.Bottom;
                }

                /// <summary>
                /// Re-running the layout after the base resize keeps the two halves matched to the
                /// new Width. The constructor also calls ArrangeItems once, for the first width.
                /// </summary>
                protected override void OnResize(EventArgs e)
                {
                    base.OnResize(e);
                    ArrangeItems();
                }
            }
            
            /// <summary>
            /// Shows a full-width heading, then CaptionPosition and Alignment editors side by side
            /// below it.
            /// </summary>
            private sealed class LocationTextAlignmentEditor : DesignerActionContainer
            {
                private readonly ControlGroupHeadingLabel _captionLabel;
                private readonly TypedValueEditor _locationEditor;
                private readonly TypedValueEditor _textAlignmentEditor;

                public LocationTextAlignmentEditor(IServiceProvider serviceProvider,
                    GrapeCity.ActiveReports.SectionReportModel.ARControl arControl)
                    : base(serviceProvider, false)
                {
                    _captionLabel = new ControlGroupHeadingLabel(ServiceProvider);
                    _captionLabel.Text = BarcodeSmartPanel.CaptionLabel;

                    _locationEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        BarcodeSmartPanel.LocationLabel,
                        arControl, "CaptionPosition");

                    _textAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        BarcodeSmartPanel.TextAlignmentLabel,
                        arControl, "Alignment");
                    
                    Controls.Add(_captionLabel);
                    Controls.Add(_locationEditor);
                    Controls.Add(_textAlignmentEditor);

                    ArrangeItems();
                }

                /// <summary>
                /// Unlike the two-toggle container, this layout also sets Top and Height. The
                /// heading goes at row 0, and both editors sit directly under it at the same Top.
                /// </summary>
                private void ArrangeItems()
                {
                    var gutter = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGutter(ControlRendering, _locationEditor, _textAlignmentEditor);
                    // Same half-width rule as the other containers. For example, Width 260 and
                    // gutter 6 give 127 per editor, and the second editor starts 133 from the
                    // first editor's Left.
                    int controlWidth = Width / 2 - gutter / 2;

                    _captionLabel.Top = 0;
                    _captionLabel.Width = Width;

                    _locationEditor.Width = controlWidth;
                    _locationEditor.Top = _captionLabel.Bottom;
                    // The height is whatever the editor reports from GetDesiredSize for the
                    // container's current Size, so it can change when the container is resized.
                    _locationEditor.Height = _locationEditor.GetDesiredSize(Size).Height;

                    _textAlignmentEditor.Width = controlWidth;
                    _textAlignmentEditor.Left = _locationEditor.Right + gutter;
                    _textAlignmentEditor.Top = _locationEditor.Top;
                    _textAlignmentEditor.Height = _textAlignmentEditor.GetDesiredSize(Size).Height;

                    // Only the location editor's bottom sets the container height. The alignment
                    // editor's desired height is not taken into account here.
                    Height = _locationEditor.Bottom;
                }

                protected override void OnResize(EventArgs e)
                {
                    base.OnResize(e);
                    ArrangeItems();
                }
            }
        }

        /// <summary>
        /// The Appearance page edits ForeColor and BackColor side by side, with a Rotation editor
        /// below them.
        /// </summary>
        private sealed class AppearancePage : ReportControlPageBase
        {
            public AppearancePage(ReportControlDesigner designer)
                : base(designer, "Appearance_Panel")
            {
                using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ForeBackColorEditor(this.ServiceProvider, this.ARControl));
                    Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        BarcodeSmartPanel.RotationLabel,
                        this.ARControl, "Rotation"));
                }
            }

            public override Guid UserContext { get { return SmartPanelContexts.SRBarcodeSPAppearanceContext; } }

            private sealed class ForeBackColorEditor : DesignerActionContainer
            {
                private readonly TypedValueEditor _foreColorEditor;
                private readonly TypedValueEditor _backColorEditor;

                public ForeBackColorEditor(IServiceProvider serviceProvider,
                    GrapeCity.ActiveReports.SectionReportModel.ARControl arControl)
                    : base(serviceProvider, false)
                {
                    _foreColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        BarcodeSmartPanel.ForeColorLable,
                        arControl, "ForeColor");

                    // The background label comes from CommonSmartPanel rather than
                    // BarcodeSmartPanel.
                    _backColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        CommonSmartPanel.SectionBasedBackgroundColorLabel,
                        arControl, "BackColor");

                    Controls.Add(_foreColorEditor);
                    Controls.Add(_backColorEditor);

                    ArrangeItems();
                }

                /// <summary>
                /// Same two-column split as the other containers. The back color editor also copies
                /// the fore color editor's Top, so the two line up even if the first one's Top
                /// changes.
                /// </summary>
                private void ArrangeItems()
                {
                    var gutter = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGutter(ControlRendering, _foreColorEditor, _backColorEditor);
                    int controlWidth = Width / 2 - gutter / 2;
                    _foreColorEditor.Width = controlWidth;
                    _backColorEditor.Width = controlWidth;
                    _backColorEditor.Left = _foreColorEditor.Right + gutter;
                    _backColorEditor.Top = _foreColorEditor.Top;
                    Height = _foreColorEditor.Bottom;
                }

                protected override void OnResize(EventArgs e)
                {
                    base.OnResize(e);
                    ArrangeItems();
                }
            }
        }

        /// <summary>
        /// The Font page holds a single FontEditor that fills the whole page.
        /// </summary>
        private sealed class FontPage : ReportControlPageBase
        {
            public FontPage(ReportControlDesignerWithFont designer)
                : base(designer, "Font_Panel")
            {
                using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
                {
                    // The Font value is read by property name through ComponentProperty. If it is
                    // null, the early return leaves the page with no editor, and the using block
                    // still disposes the transaction.
                    var fontProperty = ComponentProperty.Create(ARControl, "Font").GetValue();
                    if (fontProperty == null)
                        return;
                    // The value is used as is if it is already a Font. Otherwise it is read as a
                    // ReportControlDesignerWithFont.FontWrapper and cast to Font. The designer's
                    // IsCodeDOM flag is passed on to the editor.
                    var fontEditor = new FontEditor(ServiceProvider, ARControl, 
                        (fontProperty as GrapeCity.ActiveReports.Document.Drawing.Font) ?? (GrapeCity.ActiveReports.Document.Drawing.Font)(fontProperty as ReportControlDesignerWithFont.FontWrapper), 
                        designer.IsCodeDOM, false);
                    // DockStyle.Fill makes the font editor take up the whole client area of the
                    // page.
                    fontEditor.Dock = System.Windows.Forms.DockStyle.Fill;
                    Controls.Add(fontEditor);
                }
            }

            public override Guid UserContext { get { return SmartPanelContexts.SRBarcodeSPFontContext; } }
        }

        /// <summary>
        /// The Symbology page always shows the style, settings, quiet zone and checksum editors.
        /// Below them it shows only the option editors that match the current Style, and it
        /// re-evaluates them whenever Style changes.
        /// </summary>
        private sealed class SymbologyPage : ReportControlPageBase
        {
            /// <summary>
            /// These option editors are built once in InitializeComponent and kept for the life of
            /// the page. UpdateUI only adds them to Controls or removes them, so their state
            /// survives when the user switches style and back.
            /// </summary>
            private SupplementOptionsEditor _supplementOptionsEditor;
            private Pdf417OptionsEditor _pdf417OptionsEditor;
            private MicroPdf417OptionsEditor _microPDF417OptionsEditor;
            private GS1CompositeOptionsEditor _gs1CompositeOptionsEditor;
            private ControlGroupHeadingLabel _rssExpandedStackedOptionsLabel;
            private TypedValueEditor _rssExpandedStackedRowCount;
            private QRCodeOptionsEditor _qrCodeOptionsEditor;
            private GS1QRCodeOptionsEditor _gs1QrCodeOptionsEditor;
            private MicroQRCodeOptionsEditor _microQRCodeOptionsEditor;
            private DataMatrixOptionsEditor _dataMatrixOptionsEditor;
            private GS1DataMatrixOptionsEditor _gs1DataMatrixOptionsEditor;
            private Ean128Fnc1OptionsEditor _ean128Fnc1OptionsEditor;
            private MaxiCodeOptionsEditor _maxiCodeOptionsEditor;
            private AztecOptionsEditor _aztecOptionsEditor;

            /// <summary>
            /// The Code49 heading, Grouping toggle and Group number editor are always added and
            /// removed as one set.
            /// </summary>
            private ControlGroupHeadingLabel _code49OptionsLabel;
            private TypedValueEditor _code49Grouping;
            private TypedValueEditor _code49GroupNumber;
            /// <summary>
            /// Stays false until ShowCode49Options has finished adding the Code49 editors. It is
            /// also cleared again during each later re-add, so OnCode49GroupingValueChanged ignores
            /// Grouping changes raised while that set is being added.
            /// </summary>
            private bool _initialized;

            /// <summary>
            /// This editor is created up front but is placed in Controls only by
            /// ShowCaptionGrouping, and only when the current style supports caption grouping.
            /// </summary>
            private BarcodeCaptionGroupingEditor _captionGroupingEditor;

            public SymbologyPage(ReportControlDesigner designer)
                : base(designer, "BarcodeSettings_Panel")
            {
                using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
                {
                    // All controls are created and the first visibility pass runs inside one
                    // SuspendLayoutTransaction scope.
                    InitializeComponent();
                }
            }

            /// <summary>
            /// The four always-present editors are added at once. The option editors are only
            /// created here and left out of Controls. Most of them bind to sub-objects taken from
            /// the BarcodeDesigner that the IDesignerHost returns for this Barcode. The RSS
            /// Expanded Stacked, MaxiCode and Code49 editors bind directly to the Barcode's own
            /// properties. QR and GS1 QR share the designer's QRCode object, and DataMatrix and GS1
            /// DataMatrix share DataMatrix. The method ends with UpdateUI, which adds the editors
            /// that match the starting Style.
            /// </summary>
            private void InitializeComponent()
            {
                var barcodeStyleEditor = new BarcodeSymbologyEditor(ServiceProvider, ARControl, BarcodeSmartPanel.StyleLabel, "Style");
                barcodeStyleEditor.SymbologyEditor.ValueChanged += OnSymbologyEditorValueChanged;
                Controls.Add(barcodeStyleEditor);

                var barcodeSettingsEditor = new BarcodeSettingsEditor(ServiceProvider, ARControl);
                var quietZoneEditor = new QuietZoneEditor(ServiceProvider, ARControl);
                var barcodechecksumEditor = new BarcodeChecksumEditor(ServiceProvider, ARControl, BarcodeSmartPanel.ChecksumLabel, "CheckSumEnabled");

                _captionGroupingEditor = new BarcodeCaptionGroupingEditor(ServiceProvider, ARControl, 
                    BarcodeSmartPanel.CaptionGroupingLabel, "CaptionGrouping");

                Controls.Add(barcodeSettingsEditor);
                Controls.Add(quietZoneEditor);
                Controls.Add(barcodechecksumEditor);

                _supplementOptionsEditor = new SupplementOptionsEditor(ServiceProvider, 
                    ARControl, 
                    "SupplementText", 
                    "SupplementCaptionPosition", 
                    true);

                _pdf417OptionsEditor = new Pdf417OptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).PDF417, false);

                _microPDF417OptionsEditor = new MicroPdf417OptionsEditor(ServiceProvider, 
                    ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).MicroPDF417, false);

                _gs1CompositeOptionsEditor = new GS1CompositeOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).GS1Composite, false);

                _rssExpandedStackedOptionsLabel = new ControlGroupHeadingLabel(ServiceProvider);
                _rssExpandedStackedOptionsLabel.Text = BarcodeSmartPanel.RssExpandedStackedOptions;
                _rssExpandedStackedRowCount = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                    BarcodeSmartPanel.RssExpandedStackedOptionsRowCount, Barcode.RssExpandedStacked, "RowCount", "RssExpandedStacked");
                _rssExpandedStackedRowCount.Indentions = 1;

                _qrCodeOptionsEditor = new QRCodeOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).QRCode, false);

                _gs1QrCodeOptionsEditor = new GS1QRCodeOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).QRCode, false);

                _microQRCodeOptionsEditor = new MicroQRCodeOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).MicroQRCode, false);

                _dataMatrixOptionsEditor = new DataMatrixOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).DataMatrix, false);

                _gs1DataMatrixOptionsEditor = new GS1DataMatrixOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).DataMatrix, false);

                _ean128Fnc1OptionsEditor = new Ean128Fnc1OptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).Code128, false);

                _maxiCodeOptionsEditor = new MaxiCodeOptionsEditor(ServiceProvider, Barcode.MaxiCode, false);
                _aztecOptionsEditor = new AztecOptionsEditor(ServiceProvider, ((BarcodeDesigner)((IDesignerHost)((System.ComponentModel.IComponent)Barcode).Site.GetService(typeof(IDesignerHost))).GetDesigner(Barcode)).Aztec, false);
                _code49OptionsLabel = new ControlGroupHeadingLabel(ServiceProvider);
                _code49OptionsLabel.Text = BarcodeSmartPanel.Code49Options;
                _code49Grouping = new TypedValueEditor(
                    ServiceProvider,
                    LayoutStyle.NoLabel,
                    BarcodeSmartPanel.Code49OptionsGrouping,
                    Barcode.Code49,
                    "Grouping",
                    "Code49");
                _code49Grouping.Indentions = 1;
                _code49Grouping.ValueChanged += OnCode49GroupingValueChanged;
                _code49GroupNumber = new TypedValueEditor(
                    ServiceProvider,
                    LayoutStyle.LabelAbove,
                    BarcodeSmartPanel.Code49OptionsGroupNumber,
                    Barcode.Code49,
                    "Group",
                    "Code49");
                _code49GroupNumber.Indentions = 2;
                UpdateUI();
            }

            /// <summary>
            /// Every member below reads Style or sub-options through this property without a null
            /// check. So this page needs ARControl to be a SectionReportModel.Barcode.
            /// </summary>
            GrapeCity.ActiveReports.SectionReportModel.Barcode Barcode { get { return ARControl as GrapeCity.ActiveReports.SectionReportModel.Barcode; } }

            public override Guid UserContext { get { return SmartPanelContexts.SRBarcodeSPSymbologyContext; } }

            /// <summary>
            /// Hooked to the style editor's ValueChanged, so every new symbology rebuilds the set
            /// of visible option editors.
            /// </summary>
            private void OnSymbologyEditorValueChanged(object sender, EventArgs e)
            {
                UpdateUI();
            }

            /// <summary>
            /// Each group is checked on its own against the current Style. The style sets of the
            /// option predicates do not overlap, so at most one style-specific group is shown at a
            /// time, plus the caption grouping editor when the style allows it. Example: going from
            /// QRCode to EAN_13 removes the QR editor and adds the supplement editor with its EAN
            /// label.
            /// </summary>
            private void UpdateUI()
            {
                // Whether caption grouping applies is decided by the static HasCaptionGrouping on
                // BarcodeCaptionGroupingEditor, not by a predicate in this class.
                if (BarcodeCaptionGroupingEditor.HasCaptionGrouping((GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.BarCodeStyle)Barcode.Style))
                {
                    ShowCaptionGrouping();
                }
                else
                {
                    HideCaptionGrouping();
                }

                if (HasSupplementOptions)
                    ShowSupplementOptions();
                else
                    HideSupplementOptions();

                if (HasRssExpandedStackedOptions)
                    ShowRssExpandedStackedOptions();
                else
                    HideRssExpandedStackedOptions();

                if (HasPDF417Options)
                    ShowPDF417Options();
                else
                    HidePDF417Options();

                if (HasMicroPDF417Options)
                    ShowMicroPDF417Options();
                else
                    HideMicroPDF417Options();

                if (HasGS1CompositeOptions)
                    ShowGS1CompositeOptions();
                else
                    HideGS1CompositeOptions();

                if (HasEan128Fnc1Options)
                    ShowEan128Fnc1Options();
                else
                    HideEan128Fnc1Options();

                if (HasCode49Options)
                    ShowCode49Options();
                else
                    HideCode49Options();

                if (HasQRCodeOptions)
                    ShowQRCodeOptions();
                else
                    HideQRCodeOptions();

                if (HasGS1QRCodeOptions)
                    ShowGS1QRCodeOptions();
                else
                    HideGS1QRCodeOptions();

                if (HasMicroQRCodeOptions)
                    ShowMicroQRCodeOptions();
                else
                    HideMicroQRCodeOptions();

                if (HasDataMatrixOptions)
                    ShowDataMatrixOptions();
                else
                    HideDataMatrixOptions();

                if (HasGS1DataMatrixOptions)
                    ShowGS1DataMatrixOptions();
                else
                    HideGS1DataMatrixOptions();

                if (HasMaxiCodeOptions)
                    ShowMaxiCodeOptions();
                else
                    HideMaxiCodeOptions();

                if (HasAztecOptions)
                    ShowAztecOptions();
                else
                    HideAztecOptions();
            }

            private void ShowSupplementOptions()
            {
                // The label is refreshed on every call, even when the editor is already shown.
                // This retitles it when Style moves between an EAN and a UPC style.
                _supplementOptionsEditor.LabelText = SupplementOptionsLabelText;
                // The Contains check keeps repeated calls from adding the same control twice.
                // Every Show and Hide method here follows the same guard.
                if (!Controls.Contains(_supplementOptionsEditor))
                {
                    Controls.Add(_supplementOptionsEditor);
                }
            }

            private void HideSupplementOptions()
            {
                if (Controls.Contains(_supplementOptionsEditor))
                {
                    Controls.Remove(_supplementOptionsEditor);
                }
            }

            /// <summary>
            /// True only for EAN_8, EAN_13, UPC_A, UPC_E1 and UPC_E0. Every other style returns
            /// false.
            /// </summary>
            private bool HasSupplementOptions
            {
                get
                {
                    var look = Barcode.Style;
                    switch (look)
                    {
                        case BarCodeStyle.EAN_8:
                        case BarCodeStyle.EAN_13:
                        case BarCodeStyle.UPC_A:
                        case BarCodeStyle.UPC_E1:
                        case BarCodeStyle.UPC_E0:
                            return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Only read when HasSupplementOptions is true, so the UPC label covers UPC_A, UPC_E1
            /// and UPC_E0.
            /// </summary>
            private string SupplementOptionsLabelText
            {
                get
                {
                    var look = Barcode.Style;
                    if (look == BarCodeStyle.EAN_8 || look == BarCodeStyle.EAN_13)
                        return BarcodeSmartPanel.EanSupplementOptions;
                    return BarcodeSmartPanel.UpcSupplementOptions;
                }
            }

            private void ShowRssExpandedStackedOptions()
            {
                // The heading label stands for the whole pair. The label and the row count editor
                // are always added and removed together, so checking one is enough.
                if (Controls.Contains(_rssExpandedStackedOptionsLabel))
                    return;
                Controls.Add(_rssExpandedStackedOptionsLabel);
                Controls.Add(_rssExpandedStackedRowCount);
            }

            private void HideRssExpandedStackedOptions()
            {
                if (!Controls.Contains(_rssExpandedStackedOptionsLabel))
                    return;
                Controls.Remove(_rssExpandedStackedOptionsLabel);
                Controls.Remove(_rssExpandedStackedRowCount);
            }

            private bool HasRssExpandedStackedOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.RSSExpandedStacked;
                }
            }

            private void ShowPDF417Options()
            {
                if (!Controls.Contains(_pdf417OptionsEditor))
                {
                    Controls.Add(_pdf417OptionsEditor);
                }
            }

            private void HidePDF417Options()
            {
                if (Controls.Contains(_pdf417OptionsEditor))
                {
                    Controls.Remove(_pdf417OptionsEditor);
                }
            }

            private bool HasPDF417Options
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.Pdf417;
                }
            }

            private void ShowMicroPDF417Options()
            {
                if (!Controls.Contains(_microPDF417OptionsEditor))
                {
                    Controls.Add(_microPDF417OptionsEditor);
                }
            }

            private void HideMicroPDF417Options()
            {
                if (Controls.Contains(_microPDF417OptionsEditor))
                {
                    Controls.Remove(_microPDF417OptionsEditor);
                }
            }

            private bool HasMicroPDF417Options
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.MicroPDF417;
                }
            }

            private void ShowGS1CompositeOptions()
            {
                if (!Controls.Contains(_gs1CompositeOptionsEditor))
                {
                    Controls.Add(_gs1CompositeOptionsEditor);
                }
            }

            private void HideGS1CompositeOptions()
            {
                if (Controls.Contains(_gs1CompositeOptionsEditor))
                {
                    Controls.Remove(_gs1CompositeOptionsEditor);
                }
            }

            /// <summary>
            /// Both RSS14Stacked and RSSLimited show the GS1 Composite editor.
            /// </summary>
            private bool HasGS1CompositeOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.RSS14Stacked || look == BarCodeStyle.RSSLimited;
                }
            }

            private void ShowQRCodeOptions()
            {
                if (!Controls.Contains(_qrCodeOptionsEditor))
                {
                    Controls.Add(_qrCodeOptionsEditor);
                }
            }

            private void HideQRCodeOptions()
            {
                if (Controls.Contains(_qrCodeOptionsEditor))
                {
                    Controls.Remove(_qrCodeOptionsEditor);
                }
            }

            private bool HasQRCodeOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.QRCode;
                }
            }

            private void ShowGS1QRCodeOptions()
            {
                if (!Controls.Contains(_gs1QrCodeOptionsEditor))
                {
                    Controls.Add(_gs1QrCodeOptionsEditor);
                }
            }

            private void HideGS1QRCodeOptions()
            {
                if (Controls.Contains(_gs1QrCodeOptionsEditor))
                {
                    Controls.Remove(_gs1QrCodeOptionsEditor);
                }
            }

            private bool HasGS1QRCodeOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.GS1QRCode;
                }
            }

            private void ShowMicroQRCodeOptions()
            {
                if (!Controls.Contains(_microQRCodeOptionsEditor))
                {
                    Controls.Add(_microQRCodeOptionsEditor);
                }
            }

            private void HideMicroQRCodeOptions()
            {
                if (Controls.Contains(_microQRCodeOptionsEditor))
                {
                    Controls.Remove(_microQRCodeOptionsEditor);
                }
            }

            private bool HasMicroQRCodeOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.MicroQRCode;
                }
            }

            private void ShowDataMatrixOptions()
            {
                if (!Controls.Contains(_dataMatrixOptionsEditor))
                {
                    Controls.Add(_dataMatrixOptionsEditor);
                }
            }

            private void HideDataMatrixOptions()
            {
                if (Controls.Contains(_dataMatrixOptionsEditor))
                {
                    Controls.Remove(_dataMatrixOptionsEditor);
                }
            }

            private bool HasDataMatrixOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.DataMatrix;
                }
            }

            private void ShowGS1DataMatrixOptions()
            {
                if (!Controls.Contains(_gs1DataMatrixOptionsEditor))
                {
                    Controls.Add(_gs1DataMatrixOptionsEditor);
                }
            }

            private void HideGS1DataMatrixOptions()
            {
                if (Controls.Contains(_gs1DataMatrixOptionsEditor))
                {
                    Controls.Remove(_gs1DataMatrixOptionsEditor);
                }
            }

            private bool HasGS1DataMatrixOptions
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.GS1DataMatrix;
                }
            }

            private void ShowEan128Fnc1Options()
            {
                if (!Controls.Contains(_ean128Fnc1OptionsEditor))
                {
                    Controls.Add(_ean128Fnc1OptionsEditor);
                }
            }

            private void HideEan128Fnc1Options()
            {
                if (Controls.Contains(_ean128Fnc1OptionsEditor))
                {
                    Controls.Remove(_ean128Fnc1OptionsEditor);
                }
            }

            private bool HasEan128Fnc1Options
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.EAN128FNC1;
                }
            }

            /// <summary>
            /// Returns early if the set is already shown, so _initialized is not reset on repeated
            /// UpdateUI calls.
            /// </summary>
            private void ShowCode49Options()
            {
                if (Controls.Contains(_code49OptionsLabel))
                    return;
                // Clearing the flag while the three controls are added makes the Grouping handler
                // ignore any change raised during the add. SetGroupingEnabled is then called
                // explicitly instead.
                _initialized = false;
                try
                {
                    Controls.Add(_code49OptionsLabel);
                    Controls.Add(_code49Grouping);
                    Controls.Add(_code49GroupNumber);
                    SetGroupingEnabled();
                }
                finally
                {
                    // The finally block restores the flag even if adding fails, so later Grouping
                    // changes still update the Group editor.
                    _initialized = true;
                }
            }

            private void HideCode49Options()
            {
                if (!Controls.Contains(_code49OptionsLabel))
                    return;
                Controls.Remove(_code49OptionsLabel);
                Controls.Remove(_code49Grouping);
                Controls.Remove(_code49GroupNumber);
            }

            private bool HasCode49Options
            {
                get
                {
                    var look = Barcode.Style;
                    return look == BarCodeStyle.Code49;
                }
            }

            /// <summary>
            /// The Group number editor is enabled only while Code49 Grouping is true. Example:
            /// Grouping false leaves Group disabled until the toggle is switched on.
            /// </summary>
            private void SetGroupingEnabled()
            {
                _code49GroupNumber.Enabled = Barcode.Code49.Grouping;
            }

            /// <summary>
            /// Before the first ShowCode49Options, and while the set is being added, this does
            /// nothing.
            /// </summary>
            private void OnCode49GroupingValueChanged(object sender, EventArgs e)
            {
                if (_initialized)
                    SetGroupingEnabled();
            }

            /// <summary>
            /// Adds the control only if it is missing and removes it only if it is present. Only
            /// the caption grouping editor uses this pair of helpers.
            /// </summary>
            private void AddControl(System.Windows.Forms.Control contol)
            {
                if (!Controls.Contains(contol))
                {
                    Controls.Add(contol);
                }
            }

            private void RemoveControl(System.Windows.Forms.Control contol)
            {
                if (Controls.Contains(contol))
                {
                    Controls.Remove(contol);
                }
            }

            private void ShowCaptionGrouping()
            {
                AddControl(_captionGroupingEditor);
            }

            private void HideCaptionGrouping()
            {
                RemoveControl(_captionGroupingEditor);
            }

            private void ShowMaxiCodeOptions()
            {
                if (!Controls.Contains(_maxiCodeOptionsEditor))
                {
                    Controls.Add(_maxiCodeOptionsEditor);
                }
            }

            private void HideMaxiCodeOptions()
            {
                if (Controls.Contains(_maxiCodeOptionsEditor))
                {
                    Controls.Remove(_maxiCodeOptionsEditor);
                }
            }

            /// <summary>
            /// Only the MaxiCode style shows this editor. Its options come straight from
            /// Barcode.MaxiCode rather than from the designer.
            /// </summary>
            private bool HasMaxiCodeOptions
            {
                get { return Barcode.Style == BarCodeStyle.MaxiCode; }
            }

            private void ShowAztecOptions()
            {
                if (!Controls.Contains(_aztecOptionsEditor))
                {
                    Controls.Add(_aztecOptionsEditor);
                }
            }

            private void HideAztecOptions()
            {
                if (Controls.Contains(_aztecOptionsEditor))
                {
                    Controls.Remove(_aztecOptionsEditor);
                }
            }

            /// <summary>
            /// Only the Aztec style shows the Aztec options editor.
            /// </summary>
            private bool HasAztecOptions
            {
                get { return Barcode.Style == BarCodeStyle.Aztec; }
            }
        }
    }
}

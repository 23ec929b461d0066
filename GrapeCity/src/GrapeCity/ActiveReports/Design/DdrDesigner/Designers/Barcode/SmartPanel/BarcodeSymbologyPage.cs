/*
 * Builds the barcode settings page of the smart panel. It has a fixed stack of symbology,
 * settings, quiet zone and checksum editors, plus a set of option editors for particular
 * symbologies that are created once and then added to or removed from that stack. When the
 * symbology editor's value changes, UpdateUI works out which option editors fit
 * Designer.Symbology, and UpdateLayout then resizes the stack to its preferred height. The
 * _initialized flag is shared by these paths: it stays false until the first UpdateCode49Options
 * call finishes, it blocks UpdateLayout and the Code 49 grouping handler while false, and both
 * update methods clear it while they run.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    sealed class BarcodeSymbologyPage : BarcodePageBase
    {
        #region Control declaration
        // Symbology section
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
        private AztecOptionsEditor _aztecOptionsEditor;
        private Ean128Fnc1OptionsEditor _ean128Fnc1OptionsEditor;
        private MaxiCodeOptionsEditor _maxiCodeOptionsEditor;
        private ControlGroupHeadingLabel _code49OptionsLabel;
        private TypedValueEditor _code49Grouping;
        private TypedValueEditor _code49GroupNumber;

        // Barcode section
        private bool _initialized;
        /// <summary>
        /// Created in InitializeComponent but left out of the initial stack, so UpdateUI alone
        /// decides whether it appears, according to the current symbology.
        /// </summary>
        private BarcodeCaptionGroupingEditor _captionGroupingEditor;

        // common
        private Control _layout = null;
        #endregion

        public override Guid UserContext
        {
            get { return SmartPanelContexts.BarcodeSPSettingsContext; }
        }

        #region Initialization

        /// <summary>
        /// Every control is built here, so a later symbology change only shows or hides existing
        /// instances and never creates new ones.
        /// </summary>
        internal BarcodeSymbologyPage(BarcodeDesigner designer) : base(designer, false, "BarcodeSettings_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// AutoScroll lets the page scroll once the stack grows taller than the panel. The option
        /// editors get true for their page-barcode flag, so each binds to flat prefixed properties
        /// directly on BarcodeComponent. The group number editor is indented one level deeper than
        /// the grouping checkbox that enables it. The closing UpdateUI call shows the editors for
        /// the starting symbology and, through UpdateCode49Options, sets _initialized to true for
        /// the first time.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScroll = true;
            var symbologyEditor = new BarcodeSymbologyEditor(ServiceProvider, Designer.BarcodeComponent, BarcodeSmartPanel.Symbology, "Symbology");
            symbologyEditor.SymbologyEditor.ValueChanged += OnSymbologyEditorValueChanged;
            var barcodeSettingsEditor = new BarcodeSettingsEditor(ServiceProvider, Designer.BarcodeComponent);
            var quietZoneEditor = new QuietZoneEditor(ServiceProvider, Designer.BarcodeComponent);
            var barcodeChecksumEditor = new BarcodeChecksumEditor(ServiceProvider, Designer.BarcodeComponent, BarcodeSmartPanel.ComputeChecksum, "CheckSum");
            _captionGroupingEditor = new BarcodeCaptionGroupingEditor(ServiceProvider, Designer.BarcodeComponent, BarcodeSmartPanel.CaptionGroupingLabel, "CaptionGrouping");
            _layout = Stack(symbologyEditor, barcodeSettingsEditor, quietZoneEditor, barcodeChecksumEditor);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(_layout);
            }

            // Symbology Options
            _supplementOptionsEditor = new SupplementOptionsEditor(ServiceProvider, Designer.BarcodeComponent, "SupplementValue", "SupplementCaptionLocation", false);
            _pdf417OptionsEditor = new Pdf417OptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _microPDF417OptionsEditor = new MicroPdf417OptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _gs1CompositeOptionsEditor = new GS1CompositeOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);

            #region RSS_Expanded_Stacked_Editor

            _rssExpandedStackedOptionsLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = BarcodeSmartPanel.RssExpandedStackedOptions,
                Dock = DockStyle.Top
            };
            _rssExpandedStackedRowCount = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                BarcodeSmartPanel.RssExpandedStackedOptionsRowCount, Designer.BarcodeComponent,
                "RssExpandedStackedRowCount")
                { Indentions = 1, Dock = DockStyle.Top };
            #endregion // end of RSS_Expanded_Stacked_Editor

            _qrCodeOptionsEditor = new QRCodeOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _gs1QrCodeOptionsEditor = new GS1QRCodeOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _microQRCodeOptionsEditor = new MicroQRCodeOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _dataMatrixOptionsEditor = new DataMatrixOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _gs1DataMatrixOptionsEditor = new GS1DataMatrixOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _ean128Fnc1OptionsEditor = new Ean128Fnc1OptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _maxiCodeOptionsEditor = new MaxiCodeOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);
            _aztecOptionsEditor = new AztecOptionsEditor(ServiceProvider, Designer.BarcodeComponent, true);

            #region Code49_Editor

            _code49OptionsLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = BarcodeSmartPanel.Code49Options,
                Dock = DockStyle.Top
            };
            _code49Grouping = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                BarcodeSmartPanel.Code49OptionsGrouping, Designer.BarcodeComponent,
                "Code49Grouping") { Dock = DockStyle.Top, Indentions = 1 };
            _code49Grouping.ValueChanged += OnCode49GroupingValueChanged;
            _code49GroupNumber = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                BarcodeSmartPanel.Code49OptionsGroupNumber, Designer.BarcodeComponent,
                "Code49GroupNumber") { Dock = DockStyle.Top, Indentions = 2 };

            #endregion // end of Code49_Editor  

            UpdateUI();
        }

        void UpdateLayout()
        {
            // Returns early before the first UpdateCode49Options has finished, and while
            // UpdateLayout or UpdateCode49Options is already running.
            if (!_initialized)
            {
                return;
            }

            // Cleared while resizing so any re-entry into UpdateLayout or the grouping handler
            // returns early; the finally block restores it even if layout throws.
            _initialized = false;

            try
            {
                Size actualSize = _layout.GetPreferredSize(_layout.Size);

                if (actualSize.Height != _layout.Height)
                {
                    // BoundsSpecified.Height applies only the height, so location and width stay
                    // as they are; for example, a stack 320 high with a preferred height of 480
                    // becomes 480 high.
                    _layout.SetBounds(0, 0, actualSize.Width, actualSize.Height, BoundsSpecified.Height);
                    Refresh();
                }

                // With the stack 480 high, a scrollbar Maximum of 479 already matches and nothing
                // happens, but a Maximum of 319 left from the old height forces PerformLayout. A
                // Maximum of 100 or less never triggers it.
                if (VerticalScroll.Visible && VerticalScroll.Maximum > 100 && VerticalScroll.Maximum != _layout.Height - 1)
                {
                    PerformLayout();
                }
            }
            finally
            {
                _initialized = true;
            }
        }

        #endregion

        #region Logic

        /// <summary>
        /// Every rule is re-run on each call rather than comparing old and new symbology, so only
        /// editors that match the current symbology stay in _layout. AddControl appends and skips
        /// controls already present, so this call order is the order in which newly shown editors
        /// reach the end of the stack.
        /// </summary>
        private void UpdateUI()
        {
            UpdateBarcodeOptionsEditor(
                BarcodeCaptionGroupingEditor.HasCaptionGrouping(Designer.Symbology),
                _captionGroupingEditor);

            UpdateSupplementOptions();
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.RSSExpandedStacked), _rssExpandedStackedOptionsLabel, _rssExpandedStackedRowCount);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.Pdf417), _pdf417OptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.MicroPDF417), _microPDF417OptionsEditor);
            // GS1 composite options apply to two symbologies, so this check uses a property
            // instead of a single HasBarcodeOptions comparison.
            UpdateBarcodeOptionsEditor(HasGS1CompositeOptions, _gs1CompositeOptionsEditor);
            UpdateCode49Options();
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.EAN128FNC1), _ean128Fnc1OptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.GS1QRCode), _gs1QrCodeOptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.QRCode), _qrCodeOptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.MicroQRCode), _microQRCodeOptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.DataMatrix), _dataMatrixOptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.GS1DataMatrix), _gs1DataMatrixOptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.MaxiCode), _maxiCodeOptionsEditor);
            UpdateBarcodeOptionsEditor(HasBarcodeOptions(BarCodeStyle.Aztec), _aztecOptionsEditor);
        }

        private void UpdateSupplementOptions()
        {
            // The heading is set before the editor is shown so it names the current EAN or UPC
            // family; when the editor is hidden, its old text is left unchanged.
            if (HasSupplementOptions)
            {
                _supplementOptionsEditor.LabelText = SupplementOptionsLabelText;
            }

            UpdateBarcodeOptionsEditor(HasSupplementOptions, _supplementOptionsEditor);
        }

        private bool HasSupplementOptions
        {
            get
            {
                BarCodeStyle style = Designer.Symbology;
                // Five styles take supplement options: EAN-13, EAN-8, UPC-A, UPC-E1 and PostNet.
                return style == BarCodeStyle.EAN_13 || style == BarCodeStyle.EAN_8 ||
                       style == BarCodeStyle.UPC_A || style == BarCodeStyle.UPC_E1 || style == BarCodeStyle.PostNet;
            }
        }

        private string SupplementOptionsLabelText
        {
            get
            {
                BarCodeStyle style = Designer.Symbology;
                // EAN-13 and EAN-8 get the EAN heading, and the other three supplement styles,
                // PostNet included, get the UPC heading.
                return style == BarCodeStyle.EAN_13 || style == BarCodeStyle.EAN_8
                    ? BarcodeSmartPanel.EanSupplementOptions
                    : BarcodeSmartPanel.UpcSupplementOptions;
            }
        }

        private bool HasGS1CompositeOptions
        {
            get
            {
                BarCodeStyle style = Designer.Symbology;
                return style == BarCodeStyle.RSS14Stacked || style == BarCodeStyle.RSSLimited;
            }
        }

        private void UpdateCode49Options()
        {
            // Cleared so that grouping ValueChanged events are ignored while the editors are added
            // or removed; enabling is then set once, explicitly, and the finally block sets the
            // flag to true.
            _initialized = false;

            try
            {
                UpdateBarcodeOptionsEditor(
                    HasBarcodeOptions(BarCodeStyle.Code49),
                    _code49OptionsLabel, _code49Grouping, _code49GroupNumber);

                if (HasBarcodeOptions(BarCodeStyle.Code49))
                {
                    SetGroupingEnabled();
                }
            }
            finally
            {
                _initialized = true;
            }
        }

        private void SetGroupingEnabled()
        {
            // The group number editor can be edited only while the component's Code49Grouping is
            // on.
            _code49GroupNumber.Enabled = Designer.BarcodeComponent.Code49Grouping;
        }

        private void OnCode49GroupingValueChanged(object sender, EventArgs e)
        {
            // Skipped before the first UI update and during UpdateCode49Options or UpdateLayout.
            if (_initialized)
                SetGroupingEnabled();
        }

        private bool HasBarcodeOptions(BarCodeStyle value)
        {
            return Designer.Symbology == value;
        }

        /// <summary>
        /// The params array lets one call toggle a heading together with its editors. Because of
        /// the Contains checks, repeated calls with the same flag change nothing.
        /// </summary>
        private void UpdateBarcodeOptionsEditor(bool show, params Control[] controls)
        {
            foreach (var c in controls)
            {
                if (show)
                {
                    AddControl(c);
                }
                else
                {
                    RemoveControl(c);
                }
            }
        }

        private void AddControl(Control control)
        {
            // The Contains check keeps an editor that is already visible in place and never adds
            // it twice.
            if (!_layout.Controls.Contains(control))
                _layout.Controls.Add(control);
        }

        private void RemoveControl(Control control)
        {
            if (_layout.Controls.Contains(control))
                _layout.Controls.Remove(control);
        }

        void OnSymbologyEditorValueChanged(object sender, EventArgs e)
        {
            // UpdateUI runs first so that UpdateLayout measures the stack with the new editors
            // already in it.
            UpdateUI();
            UpdateLayout();
        }

        #endregion
    }
}

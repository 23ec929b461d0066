/*
 * Shows a smart panel page for the chart's color palette: a heading, a picker bound to the chart's
 * Palette property and an editor for its CustomPalette colors. The colors editor is visible only
 * while Palette is Custom, which is rechecked each time the picker's value changes. OnLayout sizes
 * that editor to fill the space below the picker.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Data Visualization chart item Color Palettes designer action page in the smart panel
    /// </summary>
    internal class ChartPalettePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _typedValuePalette;
        private CustomPaletteColorsCollectionEditor _colorEditor;
        /// <summary>
        /// Stays false until every control is created, so OnLayout skips sizing while the fields
        /// are still unset.
        /// </summary>
        private bool _isInitialized;

        /// <param name="designer"> A designer </param>
        public ChartPalettePage(DvChartDesigner designer)
            : base(designer, "Palette_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _isInitialized = false;
            var paletteProperty = ComponentProperty.Create(Chart, "Palette");

            _typedValuePalette = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, string.Empty, paletteProperty);

            _colorEditor = new CustomPaletteColorsCollectionEditor(this.ServiceProvider, this.Chart.CustomPalette, this.Chart, "CustomPalette");
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = DvChartSmartPanel.PalettePageHeading;

                _typedValuePalette.ValueChanged += OnChangedPalette;
                _colorEditor.Visible = Chart.Palette == PageReportModel.ChartPalette.Custom;

                Controls.Add(_headingLabel);
                Controls.Add(_typedValuePalette);
                Controls.Add(_colorEditor);
            }

            _isInitialized = true;
        }

        protected override void OnLayout(LayoutEventArgs args)
        {
            base.OnLayout(args);
            if (_isInitialized)
            {
                _colorEditor.Top = _typedValuePalette.Bottom;
                // With a client height of 300, a 40-pixel picker and a 25-pixel heading, the
                // colors editor gets 300 - 40 - 25 = 235.
                _colorEditor.Height = ClientSize.Height - _typedValuePalette.Height - _headingLabel.Height;
            }
        }

        private void OnChangedPalette(object sender, EventArgs args)
        {
            _colorEditor.Visible = Chart.Palette == PageReportModel.ChartPalette.Custom;
        }

        /// <inheritdoc />
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPaletteContext;
            }
        }
    }
}

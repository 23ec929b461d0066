/*
 * Builds a wizard page where the user picks a report color theme and style, or turns both off,
 * beside a preview image. The constructor creates the controls first and binds them afterwards,
 * because BindToModel fills and wires the combo boxes, checkbox and picture box that CreateLayout
 * creates. The combo boxes and the checkbox stay in sync with the view model in both directions.
 * The preview image flows only from the model to the picture box, and BindToModel ends by asking
 * the model to refresh it so an image shows before any change.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportColorsPanel : BindingPanel
    {
        public ReportColorsPanel(ReportColorsViewModel viewModel, ControlFactory container)
            : base(container)
        {
            // The model is checked before InitializeComponent runs, because BindToModel reads its
            // lists and properties right after.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponent();
            BindToModel();
        }


        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);

            var layout = CreateLayout();
            Controls.Add(ControlFactory.VStack(ControlFactory.Header(DataBindingWizardResources.ChooseReportColors), layout));

            ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            var themeSelectorLabel = ControlFactory.Label(DataBindingWizardResources.ReportColorsThemeTitle);
            // The bottom margin is set to the default value so the label sits at the standard
            // spacing above its combo box.
            themeSelectorLabel.Margin = new Padding(themeSelectorLabel.Margin.Left, themeSelectorLabel.Margin.Top, themeSelectorLabel.Margin.Right, ControlFactory.DefaultMarginValue);

            _themeSelector = ControlFactory.ComboBox(false, false);
            _themeSelector.Name = "DefaultFocus";
            _themeSelector.DisplayMember = "Name";
            // The bottom margin of 6 here plus the style label's top margin of 6 leaves a 12-pixel
            // gap between the theme pair and the style pair.
            _themeSelector.Margin = new Padding(_themeSelector.Margin.Left, ControlFactory.DefaultMarginValue, _themeSelector.Margin.Right, 6);

            var styleSelectorLabel = ControlFactory.Label(DataBindingWizardResources.ReportColorsStyleTitle);
            styleSelectorLabel.Margin = new Padding(styleSelectorLabel.Margin.Left, 6, styleSelectorLabel.Margin.Right, ControlFactory.DefaultMarginValue);

            _styleSelector = ControlFactory.ComboBox(false, false);
            _styleSelector.DisplayMember = "Name";
            _styleSelector.Margin = new Padding(_styleSelector.Margin.Left, ControlFactory.DefaultMarginValue, _styleSelector.Margin.Right, ControlFactory.DefaultMarginValue);

            _ignoreAll = Ui.CheckBox(DataBindingWizardResources.WithoutStyleAndTheme);
            // A top margin of 16 sets the checkbox apart from the selectors above it.
            _ignoreAll.Margin = new Padding(_ignoreAll.Margin.Left, 16, _ignoreAll.Margin.Right, ControlFactory.DefaultMarginValue);

            _preview = ControlFactory.PictureBox();
            _preview.BackColor = ColumnWidth.DefaultPreviewBackgroundColor;
            _preview.SizeMode = PictureBoxSizeMode.CenterImage;

            var previewGroup = ControlFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, _preview);
            previewGroup.Dock = DockStyle.Top;
            previewGroup.Margin = new Padding(previewGroup.Margin.Left, previewGroup.Margin.Top, previewGroup.Margin.Right, ControlFactory.DefaultMarginValue);

            var fonts = ControlFactory.VStack(themeSelectorLabel, _themeSelector, styleSelectorLabel, _styleSelector, _ignoreAll);
            fonts.Margin = new Padding(fonts.Margin.Left, fonts.Margin.Top, ControlFactory.DefaultMargin.Bottom, fonts.Margin.Bottom);
            fonts.Dock = DockStyle.Top;
            // Every row except the last gets a new RowStyle, which is auto-sized by default, so
            // the stacked controls keep their natural heights.
            for(var i = 0; i < fonts.RowStyles.Count - 1; i++)
            {
                fonts.RowStyles[i] = new RowStyle();
            }

            // Two equal 50% columns put the options on the left and the preview on the right.
            var layout = ControlFactory.DefaultTableLayout(2, () => ControlFactory.DefaultRowStyle, a =>
            {
                a.Add(ControlFactory.ColumnPercent(50));
                a.Add(ControlFactory.ColumnPercent(50));
            },
            (fonts, 0, 0),
            (previewGroup, 1, 0));

            layout.Controls.Add(fonts, 0, 0);
            layout.Controls.Add(previewGroup, 1, 0);
            return layout;
        }

        private void BindToModel()
        {
            ClearBindings();

            // The lists are filled before the bindings are added, so the adapters can select the
            // model's current theme and style among these items.
            _themeSelector.Items.AddRange(_viewModel.Themes.ToArray());
            _styleSelector.Items.AddRange(_viewModel.Styles.ToArray());

            // Besides setting IgnoreAll, the checkbox callback disables both selectors when it is
            // checked and enables them again when it is cleared.
            AddBindings(
                _viewModel.Bind(vm => vm.PreviewImage, _preview, (a, b) => a.Image = b),
                _viewModel.TwoWayBind(_themeSelector, m => m.SelectedTheme, (vm, i) => vm.SelectedTheme = i, new ComboBoxValueAdapter<ColorTheme2>(_themeSelector)),
                _viewModel.TwoWayBind(_styleSelector, m => m.SelectedStyle, (vm, i) => vm.SelectedStyle = i, new ComboBoxValueAdapter<ColorStyle>(_styleSelector)),
                _viewModel.TwoWayBind(_ignoreAll, vm => vm.IgnoreAll, (vm, c) => { vm.IgnoreAll = c; if (c) { _themeSelector.Enabled = false; _styleSelector.Enabled = false; } else { _themeSelector.Enabled = true; _styleSelector.Enabled = true; } }, new CheckBoxAdapter(_ignoreAll)));

            _viewModel.UpdatePreview();
        }
    }
}

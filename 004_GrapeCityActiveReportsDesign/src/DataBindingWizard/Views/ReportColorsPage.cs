/*
 * Builds a wizard page where the user picks a report theme and a style sheet, or opts out of both,
 * while a preview image shows the result. The constructor builds the controls first and then binds
 * them to the view model; binding fills both combo boxes and wires each control. The theme, style
 * and opt-out controls are bound two-way through adapters, and the preview is bound one way from
 * the model's image. The opt-out setter also enables or disables both selectors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    class ReportColorsPage :
        DataWizardPanel
    {
        #region fields

        private ReportColorsViewModel _viewModel;

        // VS2015 WinForms Designer poorly handles nested TableLayoutPanel.
        // It's easier to create controls in code that to design UI by dragging controls on the surface.

        private ComboBox _themeSelector;
        private ComboBox _styleSelector;
        private PictureBox _preview;
        private CheckBox _ignoreAll;

        #endregion fields

        public ReportColorsPage(ReportColorsViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            // A null view model throws here, before any control is built, because binding reads
            // from it.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponent();
            // BindToModel uses the control fields that InitializeComponent assigns, so this call
            // must come second or it would meet null controls.
            BindToModel();
        }

        #region initialization

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var layout = CreateLayout();
            Controls.Add(
                DataWizardUiFactory.VStack(
                    DataWizardUiFactory.Header(DataBindingWizardResources.ChooseReportColors),
                    layout));
            ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            var themeSelectorLabel = DataWizardUiFactory.Label(DataBindingWizardResources.ReportColorsThemeTitle);
            themeSelectorLabel.Margin = new Padding(themeSelectorLabel.Margin.Left,
                themeSelectorLabel.Margin.Top,
                themeSelectorLabel.Margin.Right,
                DataWizardUiFactory.DefaultMarginValue);

            _themeSelector = DataWizardUiFactory.ComboBox(false, false);
            _themeSelector.Name = "DefaultFocus";
            // The items are ThemeDescriptor objects, so the list shows each one's Name property
            // instead of its ToString text.
            _themeSelector.DisplayMember = nameof(ThemeDescriptor.Name);
            // The bottom margin of 6 pairs with the style label's top margin of 6, leaving a gap
            // of 12 between the theme group and the style group.
            _themeSelector.Margin = new Padding(_themeSelector.Margin.Left,
                DataWizardUiFactory.DefaultMarginValue,
                _themeSelector.Margin.Right,
                6);

            var styleSelectorLabel = DataWizardUiFactory.Label(DataBindingWizardResources.ReportColorsStyleTitle);
            styleSelectorLabel.Margin = new Padding(styleSelectorLabel.Margin.Left,
                6,
                styleSelectorLabel.Margin.Right,
                DataWizardUiFactory.DefaultMarginValue);

            _styleSelector = DataWizardUiFactory.ComboBox(false, false);
            _styleSelector.DisplayMember = nameof(StyleSheetDescriptor.Name);
            _styleSelector.Margin = new Padding(_styleSelector.Margin.Left,
                DataWizardUiFactory.DefaultMarginValue,
                _styleSelector.Margin.Right,
                DataWizardUiFactory.DefaultMarginValue);

            // This uses the instance factory from the base class, the one passed to the
            // constructor, not a static helper like the other controls.
            _ignoreAll = Ui.CheckBox(DataBindingWizardResources.WithoutStyleAndTheme);
            _ignoreAll.Margin = new Padding(_ignoreAll.Margin.Left,
                16,
                _ignoreAll.Margin.Right,
                DataWizardUiFactory.DefaultMarginValue);

            _preview = DataWizardUiFactory.PictureBox();
            _preview.BackColor = ViewSettings.DefaultPreviewBackgroundColor;
            _preview.SizeMode = PictureBoxSizeMode.CenterImage;
            var previewHolder = DataWizardUiFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings,
                _preview);
            previewHolder.Dock = DockStyle.Fill;
            previewHolder.Margin = new Padding(previewHolder.Margin.Left,
                previewHolder.Margin.Top,
                previewHolder.Margin.Right,
                DataWizardUiFactory.DefaultMarginValue);

            var leftHolder = DataWizardUiFactory.VStack(
                themeSelectorLabel,
                _themeSelector,
                styleSelectorLabel,
                _styleSelector,
                _ignoreAll);
            // The right margin takes the factory's default bottom value, which separates the left
            // column from the preview group.
            leftHolder.Margin = new Padding(leftHolder.Margin.Left, leftHolder.Margin.Top,
                DataWizardUiFactory.DefaultMargin.Bottom, leftHolder.Margin.Bottom);
            leftHolder.Dock = DockStyle.Fill;
            // Every row except the last gets a plain RowStyle, which sizes to its content. With
            // five stacked controls, rows 0 to 3 are auto-sized, and the last row keeps the style
            // VStack gave it.
            for (int i = 0; i < leftHolder.RowStyles.Count - 1; i++)//except last Fill row
            {
                leftHolder.RowStyles[i] = new RowStyle();
            }

            // Two columns of 50 percent each split the page evenly: the selectors go in column 0
            // and the preview in column 1, both in row 0.
            var layout = DataWizardUiFactory.DefaultTableLayout(2,
                _ => DataWizardUiFactory.DefaultRowStyle,
                columnStyles =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(50));
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(50));
                },
                (leftHolder, 0, 0), (previewHolder, 1, 0));
            layout.Controls.Add(leftHolder, 0, 0);
            layout.Controls.Add(previewHolder, 1, 0);

            return layout;
        }

        #region binding

        private void BindToModel()
        {
            // Clearing first keeps bindings from an earlier call from staying active next to the
            // new ones.
            ClearBindings();

            // The items are added before the bindings are created, so both lists already hold
            // every choice when the bound values are applied.
            _themeSelector.Items.AddRange(_viewModel.Themes.ToArray());
            _styleSelector.Items.AddRange(_viewModel.Styles.ToArray());


            AddBindings(
                _viewModel.Bind(vm => vm.PreviewImage, _preview, (p, image) => { p.Image = image; }),
                _viewModel.TwoWayBind(_themeSelector, m => m.SelectedTheme, (m, p) => { m.SelectedTheme = p; },
                    new ComboBoxValueAdapter<ThemeDescriptor>(_themeSelector)),
                _viewModel.TwoWayBind(_styleSelector, m => m.SelectedStyle, (m, p) => { m.SelectedStyle = p; },
                    new ComboBoxValueAdapter<StyleSheetDescriptor>(_styleSelector)),
                _viewModel.TwoWayBind(_ignoreAll, vm => vm.IgnoreAll,
                    (m, ignoreAll) =>
                    {
                        m.IgnoreAll = ignoreAll;
                        // The model value is stored first, then both selectors follow the
                        // checkbox. Checking it disables theme and style selection, and unchecking
                        // it enables them again.
                        if (ignoreAll)
                        {
                            _themeSelector.Enabled = false;
                            _styleSelector.Enabled = false;
                        }
                        else
                        {
                            _themeSelector.Enabled = true;
                            _styleSelector.Enabled = true;
                        }
                    },
                    new CheckBoxAdapter(_ignoreAll)));
        }
        #endregion bindings
        #endregion initialization
    }
}

/*
 * Builds and drives the page-settings step of the data binding wizard: a left column with paper
 * and header/footer options sits beside the preview returned by CreatePreviewLayout. The
 * constructor builds the controls, hooks their change events, binds them two-way to the shared
 * PageSettingsViewModel, and then decides which header and footer boxes may be used. The control
 * fields are only assigned inside InitializeComponent, so every later step depends on it running
 * first. Paper, size, orientation and margin edits are written to the view model and then call
 * UpdatePreview. Choosing a custom paper type unlocks width and height and locks orientation.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using TextBox = System.Windows.Forms.TextBox;
    using CheckBox = System.Windows.Forms.CheckBox;
    class CommonPageSettingsPage : PageSettingsPageBase
    {
        /// <summary>
        /// The control fields stay null until CreatePaperGroup and CreateHeaderAndFooterGroup run
        /// from InitializeComponent. SetTabIndexes, the event handlers and the bindings all read
        /// them after that point.
        /// </summary>
        private ComboBox sizeSourceComboBox;
        private ComboBox paperSizeComboBox;
        private TextBox widthTextBox;
        private TextBox heightTextBox;
        private ComboBox marginsComboBox;
        private RadioButton portraitOrientationRadioButton;
        private RadioButton landscapeOrientationRadioButton;
        private CheckBox includePageHeader;
        private CheckBox showPageNumbers;
        private CheckBox showReportName;
        private CheckBox includePageFooter;
        private CheckBox showCurrentDate;

        /// <summary>
        /// This is the same view model instance that is handed to the base page. The bindings and
        /// handlers below read it and write to it directly.
        /// </summary>
        private PageSettingsViewModel ViewModel { get; }

        /// <summary>
        /// The order matters. Controls must exist before events are hooked and bindings attached.
        /// The header/footer enabling runs last, once the checkboxes and their bindings are in
        /// place.
        /// </summary>
        public CommonPageSettingsPage(PageSettingsViewModel viewModel, DataWizardUiFactory ui) : base(viewModel, ui)
        {
            this.ViewModel = viewModel;
            this.InitializeComponent();
            this.SubscribeOnModelChanges();
            this.BindToModel();
            this.UpdatedFooterHeaderCheckboxes(viewModel.IsPageReport);
        }

        /// <summary>
        /// Tab order goes down the paper editors first and then through the header/footer
        /// checkboxes. It is called from InitializeComponent after all controls have been created.
        /// </summary>
        protected override void SetTabIndexes()
        {
            this.paperSizeComboBox.TabIndex = 1;
            this.portraitOrientationRadioButton.TabIndex = 2;
            this.landscapeOrientationRadioButton.TabIndex = 3;
            this.widthTextBox.TabIndex = 4;
            this.heightTextBox.TabIndex = 5;
            this.includePageHeader.TabIndex = 6;
            this.showPageNumbers.TabIndex = 7;
            this.showReportName.TabIndex = 8;
            this.includePageFooter.TabIndex = 9;
            this.showCurrentDate.TabIndex = 10;
        }

        /// <summary>
        /// The form scales by DPI from a 96-DPI design base. Layout is suspended while the header
        /// and the two-column body are stacked and tab indexes are set, then resumed with a forced
        /// layout pass.
        /// </summary>
        protected override void InitializeComponent()
        {
            SuspendLayout();

            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var layout = CreateLayout();

            Controls.Add(DataWizardUiFactory.VStack(
                DataWizardUiFactory.Header(DataBindingWizardResources.PageSettingsTitle),
                layout));

            SetTabIndexes();

            ResumeLayout(true);
        }

        /// <summary>
        /// Stacks the paper group above the header/footer group and fills the left cell of the
        /// outer table. Its margin is derived from the layout itself through CreateInternalMargin.
        /// </summary>
        private TableLayoutPanel CreateSettingsLayout()
        {
            var layout = DataWizardUiFactory.VStack(CreatePaperGroup(),
                CreateHeaderAndFooterGroup()
                );
            layout.Dock = DockStyle.Fill;

            layout.Margin = CreateInternalMargin(layout);

            return layout;
        }

        /// <summary>
        /// Lays out a two-column grid at 50% each. Tuples are read as (control, column, row),
        /// matching the Controls.Add calls in CreateLayout. Column 0 holds header, page numbers and
        /// report name in rows 0 to 2, and column 1 holds footer and current date in rows 0 and 1.
        /// </summary>
        private GroupBox CreateHeaderAndFooterGroup()
        {
            includePageHeader = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.IncludePageHeaderLabelPageSettings, DockStyle.Fill);
            showPageNumbers = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.ShowPageNumbersLabelPageSettings, DockStyle.Fill);
            // Unlike its siblings, this box docks to the top rather than filling its cell.
            showReportName = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.ShowReportNameLabelPageSettings, DockStyle.Top);
            includePageFooter = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.IncludePageFooterLabelPageSettings, DockStyle.Fill);
            showCurrentDate = DataWizardUiFactory.DefaultCheckBox(DataBindingWizardResources.ShowCurrentDateLabelPageSettings, DockStyle.Fill);

            var tableLayout = DataWizardUiFactory.DefaultTableLayout(2,
                (_) => DataWizardUiFactory.DefaultRowStyle,
                (columnStyles) =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(50));
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(50));
                },
                (includePageHeader, 0, 0),
                (showPageNumbers, 0, 1),
                (showReportName, 0, 2),
                (includePageFooter, 1, 0),
                (showCurrentDate, 1, 1));
            var groupBox = DataWizardUiFactory.Group(
                DataBindingWizardResources.HeaderAndFooterTiitlePageSettings,
                tableLayout
            );

            groupBox.Dock = DockStyle.Fill;
            groupBox.Margin = DataWizardUiFactory.DefaultInternalMargin;

            return groupBox;
        }

        /// <summary>
        /// Builds the paper editor grid with two auto-sized columns and one column that takes the
        /// remaining width. Each row is a label followed by its editor or editors.
        /// </summary>
        private GroupBox CreatePaperGroup()
        {
            sizeSourceComboBox = DataWizardUiFactory.ComboBox(false, true);
            paperSizeComboBox = DataWizardUiFactory.ComboBox();
            widthTextBox = DataWizardUiFactory.TextBox("PageSettingsWidth");
            heightTextBox = DataWizardUiFactory.TextBox("PageSettingsHeight");
            marginsComboBox = DataWizardUiFactory.ComboBox();
            portraitOrientationRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.PortraitOrientationPageSettings);
            landscapeOrientationRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.LandscapeOrientationPageSettings);

            var paperLayout = DataWizardUiFactory.TableLayoutEditors(
                new[]
                {
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnPercent(100),
                },
                new[]
                {
                    new Control[]{DataWizardUiFactory.Label(DataBindingWizardResources.SizeSourceLabel), sizeSourceComboBox },
                    new Control[]{DataWizardUiFactory.Label(DataBindingWizardResources.SizeLabelPageSettings), paperSizeComboBox },
                    new Control[]{ DataWizardUiFactory.Label(DataBindingWizardResources.OrientationLabelPageSettings), portraitOrientationRadioButton, landscapeOrientationRadioButton },
                    new Control[]{ DataWizardUiFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), widthTextBox },
                    new Control[]{ DataWizardUiFactory.Label(DataBindingWizardResources.HeightLabelPageSettings),heightTextBox },
                    new Control[]{DataWizardUiFactory.Label(DataBindingWizardResources.MarginsLabelPageSettings), marginsComboBox }
                });

            // Docking right pushes the landscape button to the far edge of the stretching third
            // column, away from the portrait button.
            landscapeOrientationRadioButton.Dock = DockStyle.Right;

            // Single-editor rows span both remaining columns so their editors reach the full width
            // that the orientation row uses.
            paperLayout.SetColumnSpan(sizeSourceComboBox, 2);
            paperLayout.SetColumnSpan(paperSizeComboBox, 2);
            paperLayout.SetColumnSpan(widthTextBox, 2);
            paperLayout.SetColumnSpan(heightTextBox, 2);
            paperLayout.SetColumnSpan(marginsComboBox, 2);

            return DataWizardUiFactory.Group(DataBindingWizardResources.PaperTilePageSettings, paperLayout);
        }

        /// <summary>
        /// Splits the page into settings on the left at 52% and preview on the right at 48%, both
        /// in row 0.
        /// </summary>
        private TableLayoutPanel CreateLayout()
        {
            var settingsLayout = this.CreateSettingsLayout();


            // Only the right side of the margin is replaced, taking its value from the default
            // margin's Bottom. Left, top and bottom keep what CreateSettingsLayout set.
            settingsLayout.Margin = new Padding(
                settingsLayout.Margin.Left,
                settingsLayout.Margin.Top,
                DataWizardUiFactory.DefaultMargin.Bottom,
                settingsLayout.Margin.Bottom);

            var previewGroup = this.CreatePreviewLayout();

            var tableLayout = DataWizardUiFactory.DefaultTableLayout(2,
                (_) => DataWizardUiFactory.DefaultRowStyle,
                (columnStyles) =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(52));
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(48));
                },
                (settingsLayout, 0, 0),
                (previewGroup, 1, 0));

            tableLayout.Controls.Add(settingsLayout, 0, 0);
            tableLayout.Controls.Add(previewGroup, 1, 0);

            return tableLayout;
        }

        /// <summary>
        /// Both header and footer checkboxes share one handler, because either one changing can
        /// enable or disable the three show options. The base subscriptions are added after these.
        /// </summary>
        protected override void SubscribeOnModelChanges()
        {
            sizeSourceComboBox.SelectedValueChanged += this.SizeSourceComboBoxSelectedValueChanged;
            paperSizeComboBox.SelectedValueChanged += PaperSizeComboBoxSelectedValueChanged;
            includePageFooter.CheckedChanged += CheckedChanged;
            includePageHeader.CheckedChanged += CheckedChanged;

            base.SubscribeOnModelChanges();
        }

        /// <summary>
        /// A selection cleared to nothing is ignored, so the model keeps its last size source.
        /// Otherwise the item's text is written to SelectedSizeSource.
        /// </summary>
        private void SizeSourceComboBoxSelectedValueChanged(object sender, EventArgs e)
        {

            if (sender is ComboBox comboBox && comboBox.SelectedItem != null)
            {
                ViewModel.SelectedSizeSource = comboBox.SelectedItem.ToString();
            }
        }

        private void CheckedChanged(object sender, EventArgs e)
        {
            UpdatedFooterHeaderCheckboxes(this.ViewModel.IsPageReport);
        }

        /// <summary>
        /// When IsPageReport is true, the ForPage rules apply; otherwise the ForRdlx rules run. The
        /// view model flag is read at call time and is not cached.
        /// </summary>
        private void UpdatedFooterHeaderCheckboxes(bool isPageReport)
        {
            if (!isPageReport)
            {
                UpdatedFooterHeaderCheckboxesForRdlx();
                return;
            }

            UpdatedFooterHeaderCheckboxesForPage();
        }

        /// <summary>
        /// Header and footer are forced off and locked, and the three show options stay usable on
        /// their own. Setting Checked to false can raise CheckedChanged again, but the second pass
        /// finds them already false and changes nothing more.
        /// </summary>
        private void UpdatedFooterHeaderCheckboxesForPage()
        {
            includePageFooter.Enabled = false;
            includePageFooter.Checked = false;

            includePageHeader.Enabled = false;
            includePageHeader.Checked = false;

            showPageNumbers.Enabled = true;
            showCurrentDate.Enabled = true;
            showReportName.Enabled = true;
        }

        /// <summary>
        /// The three show options only make sense when a header or footer exists. For example, with
        /// both unchecked, enable is false, so page numbers, date and report name are unchecked and
        /// locked. Checking the footer makes enable true and unlocks them, leaving them unchecked
        /// until the user picks them.
        /// </summary>
        private void UpdatedFooterHeaderCheckboxesForRdlx()
        {
            var enable = includePageFooter.Checked || includePageHeader.Checked;

            if (!enable)
            {
                showPageNumbers.Checked = enable;
                showCurrentDate.Checked = enable;
                showReportName.Checked = enable;
            }

            showPageNumbers.Enabled = enable;
            showCurrentDate.Enabled = enable;
            showReportName.Enabled = enable;
        }

        private void PaperSizeComboBoxSelectedValueChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox comboBox && comboBox.SelectedItem != null)
            {
                // As in the size-source handler, a change that leaves no paper selected is
                // skipped. A custom paper type makes width and height editable and disables the
                // orientation buttons; any named paper reverses both.
                var isEnable = this.ViewModel.IsCustomPaperType(comboBox.SelectedItem.ToString());
                widthTextBox.ReadOnly = !isEnable;
                heightTextBox.ReadOnly = !isEnable;
                this.portraitOrientationRadioButton.Enabled = !isEnable;
                this.landscapeOrientationRadioButton.Enabled = !isEnable;
            }
        }

        /// <summary>
        /// Items are filled before the bindings are attached. A ComboBox can only select a value
        /// that is already in its Items, so the value adapters need these lists present to show the
        /// model's current choice.
        /// </summary>
        protected override void BindToModel()
        {
            this.ClearBindings();
            sizeSourceComboBox.Items.AddRange(ViewModel.SizeSourceNames);
            paperSizeComboBox.Items.AddRange(ViewModel.PaperNames);
            marginsComboBox.Items.AddRange(ViewModel.MarginTypeNames);

            this.AddBindings(
                ViewModel.TwoWayBind(
                    sizeSourceComboBox,
                    m => m.SelectedSizeSource,
                    (m, cb) => m.SelectedSizeSource = cb,
                    new ComboBoxValueAdapter<string>(sizeSourceComboBox)),
                ViewModel.Bind(
                    vm => vm.IsBusy,
                    this,
                    (page, isBusy) =>
                    {
                        // The chained assignment sets both the size-source and paper combo boxes
                        // to the same state. Both are locked while the model is busy, which is
                        // when the paper list may be replaced.
                        page.Cursor = isBusy ? Cursors.WaitCursor : Cursors.Default;
                        sizeSourceComboBox.Enabled =
                        paperSizeComboBox.Enabled = !isBusy;

                    }),
                ViewModel.Bind(
                    vm => vm.PaperNames,
                    paperSizeComboBox,
                    (comboBox, paperNames) =>
                    {
                        // The selection text is captured before Clear, because clearing the items
                        // also clears the selection.
                        var selectedItem = comboBox.SelectedItem?.ToString();
                        comboBox.Items.Clear();
                        comboBox.Items.AddRange(paperNames);

                        // If previous selected item present in updated list, select it
                        if (!string.IsNullOrEmpty(selectedItem) && paperNames.Contains(selectedItem))
                        {
                            comboBox.SelectedItem = selectedItem;
                        }
                    }),
                ViewModel.TwoWayBind(
                    widthTextBox,
                    m => m.Width,
                    (t, v) =>
                    {
                        // After a width change, SetOrientation lets the model settle orientation
                        // from the new dimensions before the preview is redrawn.
                        t.Width = v;
                        ViewModel.SetOrientation();
                        this.UpdatePreview();
                    },
                    new TextBoxConverterAdapter<Length>(
                        widthTextBox,
                        (arg) => arg.IsValid
                            ? this.CreateLengthRepresents(arg)
                            : widthTextBox.Text,
                        (arg) => PageSettingsHelper.GetValidLength(arg),
                        (str, lenght) => PageSettingsHelper.IsEqualLength(str, lenght),
                        true)),
                ViewModel.TwoWayBind(
                    heightTextBox,
                    m => m.Height,
                    (t, v) =>
                    {
                        // This mirrors the width binding. The model height is set, orientation is
                        // re-evaluated, and then the preview is refreshed.
                        t.Height = v;
                        ViewModel.SetOrientation();
                        this.UpdatePreview();
                    },
                    new TextBoxConverterAdapter<Length>(
                        heightTextBox,
                        (arg) => arg.IsValid
                            ? this.CreateLengthRepresents(arg)
                            : heightTextBox.Text,
                        (arg) => PageSettingsHelper.GetValidLength(arg),
                        (str, lenght) => PageSettingsHelper.IsEqualLength(str, lenght),
                        true)),
                ViewModel.TwoWayBind(
                    landscapeOrientationRadioButton,
                    m => m.Orientation,
                    (m, rb) =>
                    {
                        // Selecting landscape stores the orientation and then asks the model to
                        // update its measurements for it, before the preview is redrawn with the
                        // new size.
                        m.Orientation = PaperOrientation.Landscape;
                        ViewModel.UpdateMeasurements(PaperOrientation.Landscape);
                        this.UpdatePreview();
                    },
                    new RadioConditionAdapter<PaperOrientation>(landscapeOrientationRadioButton,
                        (value) => ViewModel.Orientation == PaperOrientation.Landscape,
                        (value) => value ? PaperOrientation.Landscape : PaperOrientation.Portrait)),
            ViewModel.TwoWayBind(
                    portraitOrientationRadioButton,
                    m => m.Orientation,
                    (m, rb) =>
                    {
                        // This mirrors the landscape binding with Portrait, so the two buttons
                        // always reflect the one Orientation value in the model.
                        m.Orientation = PaperOrientation.Portrait;
                        ViewModel.UpdateMeasurements(PaperOrientation.Portrait);
                        this.UpdatePreview();
                    },
                    new RadioConditionAdapter<PaperOrientation>(this.portraitOrientationRadioButton,
                        (value) => ViewModel.Orientation == PaperOrientation.Portrait,
                        (value) => value ? PaperOrientation.Portrait : PaperOrientation.Landscape)),
                ViewModel.TwoWayBind(
                    includePageFooter,
                    m => m.IncludePageFooter,
                    (m, c) => m.IncludePageFooter = c,
                    new CheckBoxAdapter(includePageFooter)),
                    ViewModel.TwoWayBind(
                    includePageHeader,
                    m => m.IncludePageHeader,
                    (m, c) => m.IncludePageHeader = c,
                    new CheckBoxAdapter(includePageHeader)),
                    ViewModel.TwoWayBind(
                    showCurrentDate,
                    m => m.ShowCurrentDate,
                    (m, c) => m.ShowCurrentDate = c,
                    new CheckBoxAdapter(showCurrentDate)),
                    ViewModel.TwoWayBind(
                    showPageNumbers,
                    m => m.ShowPageNumbers,
                    (m, c) => m.ShowPageNumbers = c,
                    new CheckBoxAdapter(showPageNumbers)),
                    ViewModel.TwoWayBind(
                    showReportName,
                    m => m.ShowReportName,
                    (m, c) => m.ShowReportName = c,
                    new CheckBoxAdapter(showReportName)),
                ViewModel.TwoWayBind(
                    paperSizeComboBox,
                    m => m.PaperName,
                    (m, cb) =>
                    {
                        // Changing the paper updates PaperName and redraws the preview. Whether
                        // width and height become editable is handled separately by
                        // PaperSizeComboBoxSelectedValueChanged.
                        m.PaperName = cb;
                        this.UpdatePreview();
                    },
                    new ComboBoxValueAdapter<string>(paperSizeComboBox)),
                ViewModel.TwoWayBind(
                    marginsComboBox,
                    m => m.MarginType,
                    (m, cb) =>
                    {
                        // Margin choices are stored by name from MarginTypeNames, and each change
                        // redraws the preview.
                        m.MarginType = cb;
                        this.UpdatePreview();
                    },
                    new ComboBoxValueAdapter<string>(marginsComboBox))
                    );

        }
    }
}

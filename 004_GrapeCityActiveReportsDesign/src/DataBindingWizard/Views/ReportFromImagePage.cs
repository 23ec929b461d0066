/*
 * Builds a wizard page where the user picks an image and sets report type, size source, paper
 * size, orientation, width, height, margins and a single-row table option, with a preview panel
 * beside the editors. The constructor creates the controls first, then wires the event handlers,
 * then binds the controls to the view model. Changes in the editors reach the view model through
 * two-way bindings, and most of them then redraw the preview. While image recognition is running,
 * the editor panel is swapped for a loader panel. It is swapped back on any status other than
 * success.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.Loader;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using TextBox = System.Windows.Forms.TextBox;
    using CheckBox = System.Windows.Forms.CheckBox;
    internal class ReportFromImagePage : PageSettingsPageBase
    {
        private TableLayoutPanel _layout;
        private TableLayoutPanel _reportFromImageLayout;
        /// <summary>
        /// Created in the constructor before the layouts. It takes the place of the editors panel
        /// inside _layout while recognition is in progress.
        /// </summary>
        private LoaderBasedDataWizardPanel _loaderPanel;
        private TextBox _widthTextBox;
        private TextBox _heightTextBox;
        private ComboBox _marginsComboBox;
        private ComboBox _paperSizeComboBox;
        private ComboBox _sizeSourceComboBox;
        private ComboBox _reportTypeComboBox;
        private ComboBox _orientationComboBox;
        private CheckBox _tableAsSingleRowCheckBox;
        private Button _selectImageButton;

        public ReportFromImageViewModel ViewModel { get; }

        public ReportFromImagePage(ReportFromImageViewModel viewModel, DataWizardUiFactory ui) : base(viewModel, ui)
        {
            // Throws on a null view model, because every subscription and binding below reads
            // ViewModel.
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _loaderPanel = new LoaderBasedDataWizardPanel(ui);
            _loaderPanel.LoaderText = DataBindingWizardResources.ReportFromImageLoaderCaption;
            // InitializeComponent creates the combo boxes, text boxes and button. It must run
            // before the next two calls, which attach handlers and bindings to those controls.
            InitializeComponent();
            SubscribeOnModelChanges();
            BindToModel();
        }

        /// <summary>
        /// The editors panel goes into cell (0,0) of the outer single-row layout.
        /// OnGenerationStatusChanged later removes it from that cell and puts it back there.
        /// </summary>
        protected override void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _layout = CreateLayout();
            _reportFromImageLayout = CreateReportFromImageLayout();
            
            _layout.Controls.Add(_reportFromImageLayout, 0, 0);
            Controls.Add(_layout);

            ResumeLayout();
        }

        private TableLayoutPanel CreateReportFromImageLayout() =>  DataWizardUiFactory.VStack(
            DataWizardUiFactory.Header(DataBindingWizardResources.ChooseImageFile),
            CreateReportFromImageControlsLayout());

        /// <summary>
        /// The default row styles are replaced with one 100% row, so whichever child occupies the
        /// layout (the editors or the loader) fills the page.
        /// </summary>
        private TableLayoutPanel CreateLayout()
        {
            var layout = DataWizardUiFactory.VStack();
            layout.RowStyles.Clear();
            layout.RowStyles.Add(DataWizardUiFactory.RowPercent(100));
            return layout;
        }

        /// <summary>
        /// Paper size and size source selection are also handled through plain events, besides the
        /// bindings. The recognizer's status event drives the swap between the editors and the
        /// loader.
        /// </summary>
        protected override void SubscribeOnModelChanges()
        {
            _paperSizeComboBox.SelectedValueChanged += PaperSizeComboBoxSelectedValueChanged;
            _sizeSourceComboBox.SelectedValueChanged += SizeSourceComboBoxSelectedValueChanged;
            ViewModel.ReportFromImageRecognizer.RecognitionStatusChanged += OnGenerationStatusChanged;
            base.SubscribeOnModelChanges();
        }

        private void SizeSourceComboBoxSelectedValueChanged(object sender, EventArgs e)
        {
            // A null selection, such as after the item list is cleared, is ignored, so
            // SelectedSizeSource keeps its last value.
            if (sender is ComboBox comboBox && comboBox.SelectedItem != null)
            {
                ViewModel.SelectedSizeSource = comboBox.SelectedItem.ToString();
            }
        }

        private void OnGenerationStatusChanged(RecognitionStatus status)
        {
            // When recognition starts, the editors are detached and the loader is shown in their
            // place.
            if (status == RecognitionStatus.InProgress)
            {
                _layout.Controls.Remove(_reportFromImageLayout);
                _loaderPanel.AddLoaderToLayout(_layout);
            }
            else if (status != RecognitionStatus.Success)
            {
                _loaderPanel.RemoveLoaderFromLayout(_layout);
                _layout.Controls.Add(_reportFromImageLayout, 0, 0);
            }
        }

        protected override void BindToModel()
        {
            // Existing bindings are cleared first. The item lists are filled before the bindings
            // are added, so the items exist when a binding selects one.
            ClearBindings();
            _reportTypeComboBox.Items.AddRange(ViewModel.ReportTypeNames);
            _sizeSourceComboBox.Items.AddRange(ViewModel.SizeSourceNames);
            _paperSizeComboBox.Items.AddRange(ViewModel.PaperNames);
            _orientationComboBox.Items.AddRange(ViewModel.PaperOrientationNames);
            _marginsComboBox.Items.AddRange(ViewModel.MarginTypeNames);

            AddBindings(
                ViewModel.TwoWayBind(_sizeSourceComboBox, m => m.SelectedSizeSource, (m, cb) => m.SelectedSizeSource = cb,
                        new ComboBoxValueAdapter<string>(_sizeSourceComboBox)),

               ViewModel.Bind(vm => vm.IsBusy, this, (page, isBusy) =>
                {
                    // While busy, the page shows a wait cursor and the size source can't be
                    // changed.
                    page.Cursor = isBusy ? Cursors.WaitCursor : Cursors.Default;
                    _sizeSourceComboBox.Enabled = !isBusy;
                }),

                ViewModel.Bind(vm => vm.PaperNames, _paperSizeComboBox, (comboBox, paperNames) =>
                {
                    // The current choice is saved as text before the list is rebuilt. It is
                    // reselected only if the new names still contain it. Example: with "A4"
                    // selected and a new list lacking "A4", the combo box is left with no
                    // selection.
                    var selectedValue = comboBox.SelectedItem?.ToString();
                    comboBox.Items.Clear();
                    comboBox.Items.AddRange(paperNames);
                    if (!string.IsNullOrEmpty(selectedValue) && paperNames.Contains(selectedValue))
                    {
                        comboBox.SelectedItem = selectedValue;
                    }
                }),

                ViewModel.TwoWayBind(_widthTextBox, m => m.Width, (t, v) =>
                {
                    // After the width is stored, the view model updates its orientation before the
                    // preview is redrawn, so the preview uses the updated orientation.
                    t.Width = v;
                    ViewModel.UpdateOrientation();
                    UpdatePreview();
                }, new TextBoxConverterAdapter<Length>(
                    _widthTextBox,
                    arg => arg.IsValid ? CreateLengthRepresents(arg) : _widthTextBox.Text,
                    arg => PageSettingsHelper.GetValidLength(arg),
                    (str, length) => PageSettingsHelper.IsEqualLength(str, length),
                    true)),

                ViewModel.TwoWayBind(_heightTextBox, m => m.Height, (t, v) =>
                {
                    t.Height = v;
                    // The same sequence as for width: store the height, update the orientation,
                    // redraw the preview.
                    ViewModel.UpdateOrientation();
                    UpdatePreview();
                }, new TextBoxConverterAdapter<Length>(
                    _heightTextBox,
                    arg => arg.IsValid ? CreateLengthRepresents(arg) : _heightTextBox.Text,
                    arg => PageSettingsHelper.GetValidLength(arg),
                    (str, length) => PageSettingsHelper.IsEqualLength(str, length),
                    true)),

                ViewModel.TwoWayBind(_orientationComboBox, m => m.Orientation, (m, orientation) =>
                {
                    m.Orientation = orientation;
                    // Setting the orientation makes the view model recompute the measurements for
                    // the new orientation, which can change the width and height bound above.
                    ViewModel.UpdateMeasurements(ViewModel.Orientation);
                    UpdatePreview();
                }, new ComboBoxConverterAdapter<PaperOrientation>(_orientationComboBox,
                    orientation => PaperOrientationMapper.GetPaperOrientationName(orientation),
                    item => PaperOrientationMapper.TryGetPaperOrientationType(item?.ToString(), out var result)
                        ? (result, false)
                        : (default, true))),

                ViewModel.TwoWayBind(_paperSizeComboBox, m => m.PaperName, (m, cb) =>
                {
                    m.PaperName = cb;
                    UpdatePreview();
                }, new ComboBoxValueAdapter<string>(_paperSizeComboBox)),

                ViewModel.TwoWayBind(_marginsComboBox, m => m.MarginType, (m, cb) =>
                {
                    m.MarginType = cb;
                    UpdatePreview();
                }, new ComboBoxValueAdapter<string>(_marginsComboBox)),

                ViewModel.TwoWayBind(_reportTypeComboBox, m => m.ReportTypeName, (m, cb) =>
                {
                    m.ReportTypeName = cb;
                    UpdatePreview();
                }, new ComboBoxValueAdapter<string>(_reportTypeComboBox)),

                ViewModel.TwoWayBind(_tableAsSingleRowCheckBox, m => m.TableAsSingleRow, (m, value) =>
                    {
                        // This is the only editor binding that doesn't redraw the preview.
                        m.TableAsSingleRow = value;
                    }, new CheckBoxAdapter(_tableAsSingleRowCheckBox)),

                _selectImageButton.Bind(ViewModel.SelectImageCommand),

                ViewModel.Bind(vm => vm.SelectedImage, PreviewRenderer, (previewRenderer, image) =>
                {
                    // Any exception while assigning the image clears the background instead of
                    // propagating. The preview is updated in both cases.
                    try
                    {
                        previewRenderer.BackgroundImage = image == null ? null : image;
                    }
                    catch (Exception)
                    {
                        previewRenderer.BackgroundImage = null; 
                    }
                    UpdatePreview();
                })
            );
        }

        protected override void SetTabIndexes()
        {
        }

        private void PaperSizeComboBoxSelectedValueChanged(object sender, EventArgs e)
        {
            // A null selection is ignored, so the editability of the fields stays as it was.
            if (sender is ComboBox comboBox && comboBox.SelectedItem != null)
            {
                // A custom paper type unlocks width and height and disables orientation. A
                // standard paper type does the reverse: width and height become read-only and
                // orientation can be changed.
                var isEditable = ViewModel.IsCustomPaperType(comboBox.SelectedItem.ToString());
                _widthTextBox.ReadOnly = !isEditable;
                _heightTextBox.ReadOnly = !isEditable;
                _orientationComboBox.Enabled = !isEditable;
            }
        }

        private TableLayoutPanel CreateReportFromImageControlsLayout()
        {
            _selectImageButton = DataWizardUiFactory.Button(DataBindingWizardResources.ChooseFile);
            _reportTypeComboBox = DataWizardUiFactory.ComboBox();
            _sizeSourceComboBox = DataWizardUiFactory.ComboBox();
            _paperSizeComboBox = DataWizardUiFactory.ComboBox();
            _orientationComboBox = DataWizardUiFactory.ComboBox();
            _widthTextBox = DataWizardUiFactory.TextBox("ReportFromImageWidth");
            _heightTextBox = DataWizardUiFactory.TextBox("ReportFromImageHeight");
            _marginsComboBox = DataWizardUiFactory.ComboBox();
            _tableAsSingleRowCheckBox = Ui.CheckBox(DataBindingWizardResources.TableAsSingleRowSettings);

            // Each row pairs a label with its editor. The label column sizes to its content and
            // the editor column takes the rest.
            var layout = DataWizardUiFactory.TableLayoutEditors(
                new[]
                {
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnPercent(100)
                },
                new Control[][]
                {
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.Image),
                        _selectImageButton},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.ReportType),
                        _reportTypeComboBox},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.SizeSourceLabel),
                        _sizeSourceComboBox},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.PaperSize),
                        _paperSizeComboBox},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.OrientationLabelPageSettings),
                        _orientationComboBox},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.WidthLabelPageSettings),
                        _widthTextBox},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.HeightLabelPageSettings),
                        _heightTextBox},
                    new Control[] {
                        DataWizardUiFactory.Label(DataBindingWizardResources.MarginsLabelPageSettings),
                        _marginsComboBox },
                    new Control[] {
                        null,
                        _tableAsSingleRowCheckBox }
                });

            _selectImageButton.Margin = Padding.Empty;
            // Undocked, anchored top-left and auto-sized, the check box keeps its natural size
            // instead of stretching across its cell.
            _tableAsSingleRowCheckBox.Dock = DockStyle.None;
            _tableAsSingleRowCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _tableAsSingleRowCheckBox.AutoSize = true;
            layout.Dock = DockStyle.Fill;
            // Left and bottom margins are kept, and the top and right margins are both set to the
            // factory's default bottom margin.
            layout.Margin = new Padding(layout.Margin.Left, DataWizardUiFactory.DefaultMargin.Bottom, DataWizardUiFactory.DefaultMargin.Bottom, layout.Margin.Bottom);

            // Two equal 50% columns: the editors in the first cell and the preview in the second.
            return DataWizardUiFactory.DefaultTableLayout(2, _ => DataWizardUiFactory.DefaultRowStyle,
                columnStyles =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(50));
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(50));
                },
                (layout, 0, 0),
                (CreatePreviewLayout(), 1, 0));
        }
    }
}

/*
 * Provides the wizard page that turns a chosen image into a report. The user picks the image,
 * report type, size source, paper, orientation, width, height, margins and a table option, and a
 * preview combines the image with these page settings. The constructor builds the controls, then
 * attaches event handlers, then creates the view-model bindings; both later steps use controls
 * made during layout. While image recognition runs, the editor layout is swapped for a loader
 * panel, and it is swapped back when recognition ends in a status other than success. Each size,
 * paper, orientation, margin or report-type edit writes to the model and then redraws the preview.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using Cursors = System.Windows.Forms.Cursors;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using TextBox = global::System.Windows.Forms.TextBox;
	using CheckBox = global::System.Windows.Forms.CheckBox;
	internal class ReportFromImagePage : PageSettingsPanelBase
	{
		/// <summary>
		/// One-cell host whose single cell holds either the editor layout or the loader panel.
		/// </summary>
		private TableLayoutPanel _layout;
		/// <summary>
		/// Kept in a field so it can be taken out of and put back into _layout as the recognition
		/// status changes.
		/// </summary>
		private TableLayoutPanel _reportFromImageLayout;
		private LoaderControl _loaderPanel;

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

		public ReportFromImagePage(ReportFromImageViewModel viewModel, DesignControlFactory ui) : base(viewModel, ui)
		{
			ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			// Created before the layout, but placed on screen only when recognition starts.
			_loaderPanel = new LoaderControl(ui);
			_loaderPanel.LoaderText = DataBindingWizardResources.ReportFromImageLoaderCaption;

			InitializeComponent();
			SubscribeOnModelChanges();
			BindToModel();
		}

		protected override void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F); ;

			_layout = CreateLayout();
			_reportFromImageLayout = CreateReportFromImageLayout();

			_layout.Controls.Add(_reportFromImageLayout, 0, 0);
			Controls.Add(_layout);

			ResumeLayout();
		}

		private TableLayoutPanel CreateReportFromImageLayout() =>
			DesignControlFactory.VStack(
				DesignControlFactory.Header(DataBindingWizardResources.ChooseImageFile),
				CreateReportFromImageControlsLayout());

		private TableLayoutPanel CreateLayout()
		{
			// Starts as an empty stack and gets a single 100% row, so whatever occupies cell (0,0)
			// fills the page height.
			var tableLayout = DesignControlFactory.VStack(Array.Empty<Control>());
			tableLayout.RowStyles.Clear();
			tableLayout.RowStyles.Add(DesignControlFactory.RowPercent(100));

			return tableLayout;
		}

		protected override void SubscribeOnModelChanges()
		{
			// Needs the combo boxes built during InitializeComponent, so this method runs after
			// it.
			_paperSizeComboBox.SelectedValueChanged += PaperSizeComboBoxSelectedValueChanged;
			_sizeSourceComboBox.SelectedValueChanged += SizeSourceComboBoxSelectedValueChanged;

			ViewModel.ReportFromImageRecognizer.RecognitionStatusChanged += OnGenerationStatusChanged;
			base.SubscribeOnModelChanges();
		}

		private void SizeSourceComboBoxSelectedValueChanged(object sender, EventArgs e)
		{
			// Events with no selected item are ignored, so a cleared list writes no size source.
			if (sender is ComboBox comboBoxPaperSize && comboBoxPaperSize.SelectedItem != null)
			{
				ViewModel.SelectedSizeSource = comboBoxPaperSize.SelectedItem.ToString();
			}
		}

		private void OnGenerationStatusChanged(RecognitionStatus status)
		{
			// InProgress hides the editors and shows the loader. Any other status except Success
			// restores the editors. On Success neither branch runs, so the layout is left as it
			// is.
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
			ClearBindings();

			_reportTypeComboBox.Items.AddRange(ViewModel.ReportTypeNames);
			_sizeSourceComboBox.Items.AddRange(ViewModel.SizeSourceNames);
			_paperSizeComboBox.Items.AddRange(ViewModel.PaperNames);
			_orientationComboBox.Items.AddRange(ViewModel.PaperOrientationNames);
			_marginsComboBox.Items.AddRange(ViewModel.MarginTypeNames);

			AddBindings(
				BindingExtensions.TwoWayBind(ViewModel, _sizeSourceComboBox, m => m.SelectedSizeSource, (m, cb) => m.SelectedSizeSource = cb, new ComboBoxValueAdapter<string>(_sizeSourceComboBox)),
				BindingExtensions.Bind(ViewModel, vm => vm.IsBusy, this, (page, isBusy) =>
				{
					// While the model is busy the page shows a wait cursor and the size source
					// can't be changed.
					page.Cursor = isBusy ? Cursors.WaitCursor : Cursors.Default;
					_sizeSourceComboBox.Enabled = !isBusy;
				}),

				BindingExtensions.Bind(ViewModel, vm => vm.PaperNames, _paperSizeComboBox, (comboBox, paperNames) =>
				{
					// Rebuilding the list drops the selection, so the previous paper name is saved
					// first. It is reselected only if the new list still contains it: a selected
					// A4 survives a refresh that keeps A4, and otherwise nothing is selected.
					var selectedPaperName = comboBox.SelectedItem?.ToString();

					comboBox.Items.Clear();
					comboBox.Items.AddRange(paperNames);

					if (!string.IsNullOrEmpty(selectedPaperName) && paperNames.Contains(selectedPaperName))
					{
						comboBox.SelectedItem = selectedPaperName;
					}
				}),

				BindingExtensions.TwoWayBind(ViewModel, _widthTextBox, m => m.Width,
					(t, v) =>
					{
						// The adapter shows a valid Length through CreateLengthRepresents and
						// leaves invalid input in the box as typed. It parses text with
						// PaperSizeHelper.GetValidLength and compares with IsEqualLength.
						// Orientation is recomputed from the new width before the preview redraws.
						t.Width = v;
						ViewModel.UpdateOrientation();
						UpdatePreview();
					},
					new TextBoxConverterAdapter<Length>(_widthTextBox,
						arg => arg.IsValid ? CreateLengthRepresents(arg) : _widthTextBox.Text,
						(arg) => PaperSizeHelper.GetValidLength(arg),
						(str, length) => PaperSizeHelper.IsEqualLength(str, length),
						true)),

				BindingExtensions.TwoWayBind(ViewModel, _heightTextBox, m => m.Height,
					(t, v) =>
					{
						// Same order as for width: store the value, recompute orientation, then
						// redraw.
						t.Height = v;
						ViewModel.UpdateOrientation();
						UpdatePreview();
					},
					new TextBoxConverterAdapter<Length>(_heightTextBox,
						arg => arg.IsValid ? CreateLengthRepresents(arg) : _heightTextBox.Text,
						(arg) => PaperSizeHelper.GetValidLength(arg),
						(str, length) => PaperSizeHelper.IsEqualLength(str, length),
						true)),

				BindingExtensions.TwoWayBind(ViewModel, _orientationComboBox, m => m.Orientation,
					(m, orientation) =>
					{
						// The model recalculates its measurements for the new orientation before
						// the preview redraws. The adapter maps orientations to display names and
						// back; the tuple's second item is true only when the item text is not a
						// known orientation name.
						m.Orientation = orientation;
						ViewModel.UpdateMeasurements(ViewModel.Orientation);
						UpdatePreview();
					},
					new ComboBoxConverterAdapter<PaperOrientation>(_orientationComboBox,
						orientation => PaperOrientationHelper.GetPaperOrientationName(orientation),
						item => PaperOrientationHelper.TryGetPaperOrientationType(item?.ToString(), out var orientation)
							? (orientation, false)
							: (default, true)
					)
				),

				BindingExtensions.TwoWayBind(ViewModel, _paperSizeComboBox, m => m.PaperName, (m, cb) =>
				{
					// Paper name, margin type and report type each write to the model and then
					// redraw the preview.
					m.PaperName = cb;
					UpdatePreview();

				}, new ComboBoxValueAdapter<string>(_paperSizeComboBox)),

				BindingExtensions.TwoWayBind(ViewModel, _marginsComboBox, m => m.MarginType, (m, cb) =>
				{
					m.MarginType = cb;
					UpdatePreview();

				}, new ComboBoxValueAdapter<string>(_marginsComboBox)),

				BindingExtensions.TwoWayBind(ViewModel, _reportTypeComboBox, m => m.ReportTypeName, (m, cb) =>
				{
					m.ReportTypeName = cb;
					UpdatePreview();

				}, new ComboBoxValueAdapter<string>(_reportTypeComboBox)),

				BindingExtensions.TwoWayBind(ViewModel, _tableAsSingleRowCheckBox, m => m.TableAsSingleRow,
					(m, value) => m.TableAsSingleRow = value, new CheckBoxAdapter(_tableAsSingleRowCheckBox)),

				BindingExtensions.Bind(_selectImageButton, ViewModel.SelectImageCommand),

				BindingExtensions.Bind(ViewModel, vm => vm.SelectedImage, PreviewRenderer, (previewRenderer, image) =>
				{
					try
					{
						// A null image clears the background. If assigning the image throws, the
						// background is cleared instead, and the preview is redrawn either way.
						previewRenderer.BackgroundImage = image == default ? null : image;
					}
					catch (Exception)
					{
						previewRenderer.BackgroundImage = null;
					}

					UpdatePreview();
				})
			);
		}

		/// <summary>
		/// The empty body replaces the base method, so this page assigns no tab indexes.
		/// </summary>
		protected override void SetTabIndexes() { }

		private void PaperSizeComboBoxSelectedValueChanged(object sender, EventArgs e)
		{
			if (sender is ComboBox comboBoxPaperSize && comboBoxPaperSize.SelectedItem != null)
			{
				// Custom paper unlocks width and height and disables orientation. A standard paper
				// makes the size fields read-only and enables orientation.
				var isCustomPaperType = ViewModel.IsCustomPaperType(comboBoxPaperSize.SelectedItem.ToString());
				_widthTextBox.ReadOnly = !isCustomPaperType;
				_heightTextBox.ReadOnly = !isCustomPaperType;
				_orientationComboBox.Enabled = !isCustomPaperType;
			}
		}

		private TableLayoutPanel CreateReportFromImageControlsLayout()
		{
			_selectImageButton = DesignControlFactory.Button(DataBindingWizardResources.ChooseFile);
			_reportTypeComboBox = DesignControlFactory.ComboBox(false, false);
			_sizeSourceComboBox = DesignControlFactory.ComboBox(false, false);
			_paperSizeComboBox = DesignControlFactory.ComboBox(false, false);
			_orientationComboBox = DesignControlFactory.ComboBox(false, false);
			_widthTextBox = DesignControlFactory.TextBox("ReportFromImageWidth", false);
			_heightTextBox = DesignControlFactory.TextBox("ReportFromImageHeight", false);
			_marginsComboBox = DesignControlFactory.ComboBox(false, false);
			_tableAsSingleRowCheckBox = Ui.CheckBox(DataBindingWizardResources.TableAsSingleRowSettings);

			// Two-column editor grid with auto-width labels and editors filling the rest. The last
			// row has no label, so the check box lines up under the editors.
			var reportControlsLayout = DesignControlFactory.TableLayoutEditors(
				new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
				new Control[][] {
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.Image), _selectImageButton },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ReportType), _reportTypeComboBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.SizeSourceLabel), _sizeSourceComboBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.PaperSize), _paperSizeComboBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.OrientationLabelPageSettings), _orientationComboBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), _widthTextBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), _heightTextBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.MarginsLabelPageSettings), _marginsComboBox },
					new Control[] { null, _tableAsSingleRowCheckBox }
				});

			_selectImageButton.Margin = Padding.Empty;
			// Undocked, anchored top-left and auto-sized, the check box keeps its natural size
			// instead of stretching across the cell.
			_tableAsSingleRowCheckBox.Dock = DockStyle.None;
			_tableAsSingleRowCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			_tableAsSingleRowCheckBox.AutoSize = true;

			reportControlsLayout.Dock = DockStyle.Fill;

			reportControlsLayout.Margin = new Padding(
				reportControlsLayout.Margin.Left,
				DesignControlFactory.DefaultMargin.Bottom,
				DesignControlFactory.DefaultMargin.Bottom,
				reportControlsLayout.Margin.Bottom);

			// Splits the page into two 50% columns, with the editors on the left and the layout
			// from CreatePreviewLayout on the right.
			var tableLayout = DesignControlFactory.DefaultTableLayout(
				2,
				_ => DesignControlFactory.DefaultRowStyle,
				columnStyles =>
				{
					columnStyles.Add(DesignControlFactory.ColumnPercent(50));
					columnStyles.Add(DesignControlFactory.ColumnPercent(50));
				},
				(reportControlsLayout, 0, 0),
				(CreatePreviewLayout(), 1, 0)
			);

			return tableLayout;
		}
	}
}

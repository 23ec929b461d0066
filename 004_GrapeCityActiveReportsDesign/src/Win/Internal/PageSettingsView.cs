/*
 * Builds the page-settings panel of the data binding wizard. On the left are a paper group (size
 * source, paper size, orientation, width, height, margins) and a header/footer checkbox group; on
 * the right is the preview from CreatePreviewLayout. Most controls are tied to the view model
 * through two-way bindings, and the setters of the paper-affecting bindings call UpdatePreview. A
 * few plain event handlers keep dependent controls consistent: read-only width and height for
 * non-custom paper, and the show-options following the include-header/footer boxes. The
 * constructor must build the controls before subscribing and binding, because both of those
 * dereference the control fields.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ReportSettingsModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsViewModel;

	using TextBox = global::System.Windows.Forms.TextBox;
	using CheckBox = global::System.Windows.Forms.CheckBox;
	using GrapeCity.ActiveReports.Design.DataBindingWizard;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	internal class PageSettingsView : PageSettingsPanelBase
	{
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
		/// Kept with its concrete type so the handlers and bindings can reach page-specific members
		/// such as IsPageReport, SetOrientation and UpdateMeasurements.
		/// </summary>
		private ReportSettingsModel ViewModel { get; }

		public PageSettingsView(ReportSettingsModel viewModel, DesignControlFactory ui) : base(viewModel, ui)
		{
			// InitializeComponent creates every control field, so calling SubscribeOnModelChanges
			// or BindToModel before it would dereference nulls.
			ViewModel = viewModel;
			InitializeComponent();
			SubscribeOnModelChanges();
			BindToModel();
			// Runs last so the enablement rules see the checkbox values the bindings have just
			// loaded.
			UpdatedFooterHeaderCheckboxes(viewModel.IsPageReport);
		}

		/// <summary>
		/// The size source and margins combo boxes get no index here. The header/footer boxes are
		/// ordered by column: header column first, then footer column.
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
		/// Layout is suspended while the tree is built, and ResumeLayout(true) performs the pending
		/// layout once.
		/// </summary>
		protected override void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);
			var mainLayout = CreateLayout();
			this.Controls.Add(DesignControlFactory.VStack(new Control[] { DesignControlFactory.Header(DataBindingWizardResources.PageSettingsTitle), mainLayout }));
			SetTabIndexes();
			ResumeLayout(true);
		}

		private TableLayoutPanel CreateSettingsLayout()
		{
			var settings = DesignControlFactory.VStack(new Control[]
			{
				CreatePaperGroup(),
				CreateHeaderAndFooterGroup()
			});
			settings.Dock = DockStyle.Fill;
			settings.Margin = CreateInternalMargin(settings);
			return settings;
		}

		private GroupBox CreateHeaderAndFooterGroup()
		{
			includePageHeader = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.IncludePageHeaderLabelPageSettings, DockStyle.Fill);
			showPageNumbers = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.ShowPageNumbersLabelPageSettings, DockStyle.Fill);
			showReportName = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.ShowReportNameLabelPageSettings, DockStyle.Top);
			includePageFooter = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.IncludePageFooterLabelPageSettings, DockStyle.Fill);
			showCurrentDate = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.ShowCurrentDateLabelPageSettings, DockStyle.Fill);
			// The tuples are (control, column, row). The header column holds include header, page
			// numbers and report name, and the footer column holds include footer and current
			// date.
			var layout = DesignControlFactory.DefaultTableLayout(2,
				_ => DesignControlFactory.DefaultRowStyle,
				columnStyles =>
				{
					columnStyles.Add(DesignControlFactory.ColumnPercent(50));
					columnStyles.Add(DesignControlFactory.ColumnPercent(50));
				},
				(includePageHeader, 0, 0), (showPageNumbers, 0, 1), (showReportName, 0, 2),
				(includePageFooter, 1, 0), (showCurrentDate, 1, 1));
			var footerAndHeaderGroup = DesignControlFactory.Group(DataBindingWizardResources.HeaderAndFooterTiitlePageSettings, layout);
			footerAndHeaderGroup.Dock = DockStyle.Fill;
			footerAndHeaderGroup.Margin = DesignControlFactory.DefaultInternalMargin;
			return footerAndHeaderGroup;
		}

		private GroupBox CreatePaperGroup()
		{
			sizeSourceComboBox = DesignControlFactory.ComboBox(false, true);
			paperSizeComboBox = DesignControlFactory.ComboBox(false, false);
			widthTextBox = DesignControlFactory.TextBox("PageSettingsWidth", false);
			heightTextBox = DesignControlFactory.TextBox("PageSettingsHeight", false);
			marginsComboBox = DesignControlFactory.ComboBox(false, false);
			portraitOrientationRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.PortraitOrientationPageSettings);
			landscapeOrientationRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.LandscapeOrientationPageSettings);
			// The grid has three columns: an auto-sized label column, an auto-sized column and a
			// fill column. Only the orientation row uses all three, one cell per radio button.
			var layout = DesignControlFactory.TableLayoutEditors(
				new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
				new[]
				{
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.SizeSourceLabel), sizeSourceComboBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.SizeLabelPageSettings), paperSizeComboBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.OrientationLabelPageSettings), portraitOrientationRadioButton, landscapeOrientationRadioButton },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), widthTextBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), heightTextBox },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.MarginsLabelPageSettings), marginsComboBox }
				});
			// Pushes the landscape button to the right edge of the fill column, away from the
			// portrait button.
			landscapeOrientationRadioButton.Dock = DockStyle.Right;
			// Single editors span both editor columns so they line up with the full width of the
			// orientation row.
			layout.SetColumnSpan(sizeSourceComboBox, 2);
			layout.SetColumnSpan(paperSizeComboBox, 2);
			layout.SetColumnSpan(widthTextBox, 2);
			layout.SetColumnSpan(heightTextBox, 2);
			layout.SetColumnSpan(marginsComboBox, 2);
			return DesignControlFactory.Group(DataBindingWizardResources.PaperTilePageSettings, layout);
		}

		private TableLayoutPanel CreateLayout()
		{
			var settings = CreateSettingsLayout();
			settings.Margin = new Padding(settings.Margin.Left, settings.Margin.Top, DesignControlFactory.DefaultMargin.Bottom, settings.Margin.Bottom);
			var preview = CreatePreviewLayout();
			// The settings column takes 52% of the width and the preview column takes 48%.
			var layout = DesignControlFactory.DefaultTableLayout(2,
				_ => DesignControlFactory.DefaultRowStyle,
				columnStyles =>
				{
					columnStyles.Add(DesignControlFactory.ColumnPercent(52));
					columnStyles.Add(DesignControlFactory.ColumnPercent(48));
				},
				(settings, 0, 0), (preview, 1, 0));
			layout.Controls.Add(settings, 0, 0);
			layout.Controls.Add(preview, 1, 0);
			return layout;
		}

		/// <summary>
		/// These are direct control events, separate from the bindings set up in BindToModel.
		/// </summary>
		protected override void SubscribeOnModelChanges()
		{
			this.sizeSourceComboBox.SelectedValueChanged += SizeSourceComboBoxSelectedValueChanged;
			this.paperSizeComboBox.SelectedValueChanged += PaperSizeComboBoxSelectedValueChanged;
			this.includePageFooter.CheckedChanged += CheckedChanged;
			this.includePageHeader.CheckedChanged += CheckedChanged;
			base.SubscribeOnModelChanges();
		}

		private void SizeSourceComboBoxSelectedValueChanged(object sender, EventArgs e)
		{
			if (sender is ComboBox comboBox)
			{
				// A null selection is ignored, so clearing the item list does not overwrite the
				// model's size source.
				if (comboBox.SelectedItem != null)
				{
					ViewModel.SelectedSizeSource = comboBox.SelectedItem.ToString() ?? default!;
				}
			}
		}

		/// <summary>
		/// Shared by both include checkboxes. Each toggle recomputes the enablement rules from
		/// IsPageReport.
		/// </summary>
		private void CheckedChanged(object? sender, EventArgs e)
		{
			UpdatedFooterHeaderCheckboxes(ViewModel.IsPageReport);
		}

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
		/// For page reports, the include-header and include-footer boxes are forced unchecked and
		/// disabled. The three show-options stay enabled whatever their state.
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
		/// For RDLX reports, the show-options are usable only while a header or footer is included.
		/// Example: with header unchecked, unchecking footer gives enabled = false, so page
		/// numbers, date and name are cleared and then disabled, leaving none checked while greyed
		/// out.
		/// </summary>
		private void UpdatedFooterHeaderCheckboxesForRdlx()
		{
			var enabled = includePageFooter.Checked || includePageHeader.Checked;
			if (!enabled)
			{
				showPageNumbers.Checked = enabled;
				showCurrentDate.Checked = enabled;
				showReportName.Checked = enabled;
			}

			showPageNumbers.Enabled = enabled;
			showCurrentDate.Enabled = enabled;
			showReportName.Enabled = enabled;
		}

		/// <summary>
		/// Custom paper makes width and height editable and disables the orientation buttons.
		/// Standard paper makes the dimensions read-only and lets orientation be chosen instead.
		/// </summary>
		private void PaperSizeComboBoxSelectedValueChanged(object sender, EventArgs e)
		{
			if (sender is ComboBox comboBox)
			{
				var isReadOnly = !ViewModel.IsCustomPaperType(comboBox.SelectedItem.ToString()!);
				widthTextBox.ReadOnly = isReadOnly;
				heightTextBox.ReadOnly = isReadOnly;
				portraitOrientationRadioButton.Enabled = isReadOnly;
				landscapeOrientationRadioButton.Enabled = isReadOnly;
			}
		}

		protected override void BindToModel()
		{
			// Drops earlier bindings before registering the new set.
			ClearBindings();
			sizeSourceComboBox.Items.AddRange(ViewModel.SizeSourceNames);
			paperSizeComboBox.Items.AddRange(ViewModel.PaperNames);
			marginsComboBox.Items.AddRange(ViewModel.MarginTypeNames);

			AddBindings(

				ViewModel.TwoWayBind(sizeSourceComboBox, m => m.SelectedSizeSource, (m, cb) =>
				{
					m.SelectedSizeSource = cb!;
				}, new ComboBoxValueAdapter<string>(sizeSourceComboBox)),
				ViewModel.Bind(vm => vm.IsBusy, this, (page, isBusy) =>
				{
					page.Cursor = isBusy ? Cursors.WaitCursor : Cursors.Default;
					this.sizeSourceComboBox.Enabled = !isBusy;
					this.paperSizeComboBox.Enabled = !isBusy;
				}),
				ViewModel.Bind(vm => vm.PaperNames, this.paperSizeComboBox, (comboBox, paperNames) =>
				{
					var indexCopy = comboBox.SelectedItem?.ToString();
					comboBox.Items.Clear();
					comboBox.Items.AddRange(paperNames);

					if (!string.IsNullOrEmpty(indexCopy) && paperNames.Contains(indexCopy))
					{
						comboBox.SelectedItem = indexCopy;
					}
				}),

				ViewModel.TwoWayBind(widthTextBox, m => m.Width, (ReportSettingsModel t, Length v) =>
				{
					t.Width = v;
					ViewModel.SetOrientation();
					UpdatePreview();
				}, new DataBindingWizard.Views.TextBoxConverterAdapter<Length>(widthTextBox, arg =>
				{
					// A valid length is shown in its formatted form. An invalid one leaves the
					// typed text in place rather than replacing it.
					return arg.IsValid ? CreateLengthRepresents(arg) : widthTextBox.Text;
				}, arg => PaperSizeHelper.GetValidLength(arg), (str, lenght) => PaperSizeHelper.IsEqualLength(str, lenght), true)),

				ViewModel.TwoWayBind(heightTextBox, m => m.Height, (ReportSettingsModel t, Length v) =>
				{
					t.Height = v;
					ViewModel.SetOrientation();
					UpdatePreview();
				}, new DataBindingWizard.Views.TextBoxConverterAdapter<Length>(heightTextBox, arg =>
				{
					return arg.IsValid ? CreateLengthRepresents(arg) : heightTextBox.Text;
				}, arg => PaperSizeHelper.GetValidLength(arg), (str, lenght) => PaperSizeHelper.IsEqualLength(str, lenght), true)),

				ViewModel.TwoWayBind(landscapeOrientationRadioButton, m => m.Orientation, (m, rb) =>
				{
					m.Orientation = PaperOrientation.Landscape;
					ViewModel.UpdateMeasurements(PaperOrientation.Landscape);
					UpdatePreview();
				}, new RadioConditionAdapter<PaperOrientation>(landscapeOrientationRadioButton, value => ViewModel.Orientation == PaperOrientation.Landscape, value => { return value ? PaperOrientation.Landscape : PaperOrientation.Portrait; })),

				ViewModel.TwoWayBind(portraitOrientationRadioButton, m => m.Orientation, (m, rb) =>
				{
					m.Orientation = PaperOrientation.Portrait;
					ViewModel.UpdateMeasurements(PaperOrientation.Portrait);
					UpdatePreview();
				}, new RadioConditionAdapter<PaperOrientation>(portraitOrientationRadioButton, value => ViewModel.Orientation == PaperOrientation.Portrait, value => { return value ? PaperOrientation.Portrait : PaperOrientation.Landscape; })),

				ViewModel.TwoWayBind(includePageFooter, m => m.IncludePageFooter, (m, c) =>
				{
					m.IncludePageFooter = c;
				}, new CheckBoxAdapter(includePageFooter)),
				ViewModel.TwoWayBind(includePageHeader, m => m.IncludePageHeader, (m, c) =>
				{
					m.IncludePageHeader = c;
				}, new CheckBoxAdapter(includePageHeader)),

				ViewModel.TwoWayBind(showCurrentDate, m => m.ShowCurrentDate, (m, c) =>
				{
					m.ShowCurrentDate = c;
				}, new CheckBoxAdapter(showCurrentDate)),
				ViewModel.TwoWayBind(showPageNumbers, m => m.ShowPageNumbers, (m, c) =>
				{
					m.ShowPageNumbers = c;
				}, new CheckBoxAdapter(showPageNumbers)),
				ViewModel.TwoWayBind(showReportName, m => m.ShowReportName, (m, c) =>
				{
					m.ShowReportName = c;
				}, new CheckBoxAdapter(showReportName)),

				ViewModel.TwoWayBind(paperSizeComboBox, m => m.PaperName, (m, cb) =>
				{
					m.PaperName = cb!;
					UpdatePreview();
				}, new ComboBoxValueAdapter<string>(paperSizeComboBox)),
				ViewModel.TwoWayBind(marginsComboBox, m => m.MarginType, (m, cb) =>
				{
					m.MarginType = cb!;
					UpdatePreview();
				}, new ComboBoxValueAdapter<string>(marginsComboBox)));
		}
	}
}

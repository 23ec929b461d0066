/*
 * Builds the main page-settings panel and keeps its controls in step with the view model. The left
 * column stacks a paper group (size, orientation, width, height, margins) above a
 * header-and-footer group, and the right column shows the preview. Choosing a paper size decides
 * whether the dimensions are editable or the orientation is, since a custom paper makes the
 * dimension boxes writable and disables the orientation buttons. The header and footer checkboxes
 * gate the three "show" options, and for page reports the header and footer are forced off and
 * disabled. The constructor builds the controls, attaches handlers, binds, and then sets the
 * initial checkbox state.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using TextBox = System.Windows.Forms.TextBox;
	using CheckBox = System.Windows.Forms.CheckBox;
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.DataBindingWizard;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	using static GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory;

	internal class PageSettingsEditor : PageSettingsEditorBase
	{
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

		public PageSettingsEditor(PageSettingsModel2 vm, ControlFactory wizard)
			: base(vm, wizard)
		{
			this.InitializeComponent();
			this.SubscribeOnModelChanges();
			this.BindToModel();
			// This runs last, so the enable and clear rules act on the checkbox states left by
			// binding.
			this.UpdatedFooterHeaderCheckboxes(vm.IsPageReport);
		}

		protected override void SetTabIndexes()
		{
			// Tab order runs through orientation, then dimensions, then the header and footer
			// options. The two combo boxes are not set here.
			this.portraitOrientationRadioButton.TabIndex = 1;
			this.landscapeOrientationRadioButton.TabIndex = 2;
			this.widthTextBox.TabIndex = 3;
			this.heightTextBox.TabIndex = 4;
			this.includePageHeader.TabIndex = 5;
			this.showPageNumbers.TabIndex = 6;
			this.showReportName.TabIndex = 7;
			this.includePageFooter.TabIndex = 8;
			this.showCurrentDate.TabIndex = 9;
		}

		protected override void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new SizeF(96, 96);

			var container = CreateLayout();

			this.Controls.Add(VStack(
				Header(DataBindingWizardResources.PageSettingsTitle),
				container));

			this.SetTabIndexes();
			this.ResumeLayout(true);
		}

		private TableLayoutPanel CreateSettingsLayout()
		{
			var settingsLayout = VStack(
				this.CreatePaperGroup(),
				this.CreateHeaderAndFooterGroup());
			settingsLayout.Dock = DockStyle.Fill;
			settingsLayout.Margin = CreateInternalMargin(settingsLayout);
			return settingsLayout;
		}

		private GroupBox CreateHeaderAndFooterGroup()
		{
			this.includePageHeader = ControlFactory.DefaultCheckBox(
				DataBindingWizardResources.IncludePageHeaderLabelPageSettings, DockStyle.Fill);
			this.showPageNumbers = ControlFactory.DefaultCheckBox(
				DataBindingWizardResources.ShowPageNumbersLabelPageSettings, DockStyle.Fill);
			this.showReportName = ControlFactory.DefaultCheckBox(
				DataBindingWizardResources.ShowReportNameLabelPageSettings, DockStyle.Top);
			this.includePageFooter = ControlFactory.DefaultCheckBox(
				DataBindingWizardResources.IncludePageFooterLabelPageSettings, DockStyle.Fill);
			this.showCurrentDate = ControlFactory.DefaultCheckBox(
				DataBindingWizardResources.ShowCurrentDateLabelPageSettings, DockStyle.Fill);

			var layoutControl = ControlFactory.DefaultTableLayout(
				2,
				() => ControlFactory.DefaultRowStyle,
				a =>
				{
					a.Add(ControlFactory.ColumnPercent(50));
					a.Add(ControlFactory.ColumnPercent(50));
				},
				(this.includePageHeader, 0, 0), (this.showPageNumbers, 0, 1), (this.showReportName, 0, 2),
				(this.includePageFooter, 1, 0), (this.showCurrentDate, 1, 1));

			var group = ControlFactory.Group(DataBindingWizardResources.HeaderAndFooterTiitlePageSettings, layoutControl);
			group.Dock = DockStyle.Fill;
			group.Margin = ControlFactory.DefaultInternalMargin;
			return group;
		}

		private GroupBox CreatePaperGroup()
		{
			this.paperSizeComboBox = ControlFactory.ComboBox(false, true);
			this.widthTextBox = ControlFactory.TextBox("PageSettingsWidth", false);
			this.heightTextBox = ControlFactory.TextBox("PageSettingsHeight", false);
			this.marginsComboBox = ControlFactory.ComboBox(false, false);
			this.portraitOrientationRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.PortraitOrientationPageSettings);
			this.landscapeOrientationRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.LandscapeOrientationPageSettings);

			// There are three columns: a label column and two auto columns, so both orientation
			// buttons fit on one row. Rows with a single editor span the last two columns below.
			var editors = ControlFactory.TableLayoutEditors(
				new[]
				{
					ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto(),
					ControlFactory.ColumnPercent(100),
				},
				new[]
				{
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.SizeLabelPageSettings), this.paperSizeComboBox },
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.OrientationLabelPageSettings), this.portraitOrientationRadioButton, this.landscapeOrientationRadioButton },
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), this.widthTextBox },
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), this.heightTextBox },
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.MarginsLabelPageSettings), this.marginsComboBox }
				});
			// Docking right pushes the landscape button to the far edge of its cell, away from the
			// portrait button.
			this.landscapeOrientationRadioButton.Dock = DockStyle.Right;

			editors.SetColumnSpan(this.paperSizeComboBox, 2);
			editors.SetColumnSpan(this.widthTextBox, 2);
			editors.SetColumnSpan(this.heightTextBox, 2);
			editors.SetColumnSpan(this.marginsComboBox, 2);

			return ControlFactory.Group(DataBindingWizardResources.PaperTilePageSettings, editors);
		}

		private TableLayoutPanel CreateLayout()
		{
			var settingsLayout = this.CreateSettingsLayout();
			settingsLayout.Margin = new Padding(
				settingsLayout.Margin.Left,
				settingsLayout.Margin.Top,
				ControlFactory.DefaultMargin.Bottom,
				settingsLayout.Margin.Bottom);

			var previewLayout = this.CreatePreviewLayout();

			var container = ControlFactory.DefaultTableLayout(
				2,
				() => ControlFactory.DefaultRowStyle,
				a =>
				{
					a.Add(ControlFactory.ColumnPercent(52));
					a.Add(ControlFactory.ColumnPercent(48));
				},
				(settingsLayout, 0, 0), (previewLayout, 1, 0));

			container.Controls.Add(settingsLayout, 0, 0);
			container.Controls.Add(previewLayout, 1, 0);
			return container;
		}

		/// <summary>
		/// These handlers are attached before the base subscriptions. Both header and footer
		/// checkboxes share one handler.
		/// </summary>
		protected override void SubscribeOnModelChanges()
		{
			this.paperSizeComboBox.SelectedValueChanged += this.PaperSizeComboBoxSelectedValueChanged;
			this.includePageFooter.CheckedChanged += this.CheckedChanged;
			this.includePageHeader.CheckedChanged += this.CheckedChanged;
			base.SubscribeOnModelChanges();
		}

		private void CheckedChanged(object sender, EventArgs e)
		{
			// Whichever box changed, all dependent checkboxes are re-evaluated against the current
			// report kind.
			this.UpdatedFooterHeaderCheckboxes(this.ViewModel.IsPageReport);
		}

		private void UpdatedFooterHeaderCheckboxes(bool isPageReport)
		{
			if (isPageReport)
				this.UpdatedFooterHeaderCheckboxesForPage();
			else
				this.UpdatedFooterHeaderCheckboxesForRdlx();
		}

		private void UpdatedFooterHeaderCheckboxesForPage()
		{
			// Clearing Checked raises CheckedChanged, which calls this method again once. That
			// second pass changes nothing, so no further events fire.
			this.includePageFooter.Enabled = false;
			this.includePageFooter.Checked = false;
			this.includePageHeader.Enabled = false;
			this.includePageHeader.Checked = false;
			this.showPageNumbers.Enabled = true;
			this.showCurrentDate.Enabled = true;
			this.showReportName.Enabled = true;
		}

		private void UpdatedFooterHeaderCheckboxesForRdlx()
		{
			// For example, with the header checked and the footer unchecked, ena is true, so the
			// three options are enabled and keep their values. If the header is then unchecked,
			// ena is false, so all three are cleared and disabled.
			var ena = this.includePageFooter.Checked || this.includePageHeader.Checked;
			if (!ena)
			{
				this.showPageNumbers.Checked = ena;
				this.showCurrentDate.Checked = ena;
				this.showReportName.Checked = ena;
			}

			this.showPageNumbers.Enabled = ena;
			this.showCurrentDate.Enabled = ena;
			this.showReportName.Enabled = ena;
		}

		private void PaperSizeComboBoxSelectedValueChanged(object sender, EventArgs e)
		{
			if (sender is ComboBox comboBox)
			{
				// The selected item's text decides the mode. Custom paper makes width and height
				// editable and disables orientation, and any other paper does the reverse.
				bool isEnabled = ViewModel.IsCustomPaperType(comboBox.SelectedItem.ToString());

				this.widthTextBox.ReadOnly = !isEnabled;
				this.heightTextBox.ReadOnly = !isEnabled;
				this.portraitOrientationRadioButton.Enabled = !isEnabled;
				this.landscapeOrientationRadioButton.Enabled = !isEnabled;
			}
		}

		protected override void BindToModel()
		{
			// Bindings are cleared first so repeated calls do not stack bindings on the same
			// controls.
			this.ClearBindings();

			// The combo items are filled before the combo bindings are created, so the bound names
			// can be found among the items.
			this.paperSizeComboBox.Items.AddRange(this.ViewModel.PaperNames);
			this.marginsComboBox.Items.AddRange(this.ViewModel.MarginTypeNames);

			this.AddBindings(
				ViewModel.TwoWayBind(this.widthTextBox, m => m.Width, (m, v) =>
				{
					m.Width = v;
					this.ViewModel.SetOrientation();
					this.UpdatePreview();
				},
					new TextBoxConverterAdapter<Length>(
						this.widthTextBox,
						a => a.IsValid ? this.CreateLengthRepresents(a) : this.widthTextBox.Text,
						a => this.ViewModel.GetValidLength(a),
						(a, b) => this.ViewModel.IsEqualLength(a, b),
						true)),
				ViewModel.TwoWayBind(this.heightTextBox, m => m.Height, (m, v) =>
				{
					m.Height = v;
					this.ViewModel.SetOrientation();
					this.UpdatePreview();
				},
					new TextBoxConverterAdapter<Length>(
						this.heightTextBox,
						a => a.IsValid ? this.CreateLengthRepresents(a) : this.heightTextBox.Text,
						a => this.ViewModel.GetValidLength(a),
						(a, b) => this.ViewModel.IsEqualLength(a, b),
						true)),
				ViewModel.TwoWayBind(this.landscapeOrientationRadioButton, m => m.Orientation, (m, a) =>
				{
					// The incoming value is ignored, because selecting this button always means
					// Landscape. UpdateMeasurements then receives the new orientation before the
					// preview refreshes.
					m.Orientation = PaperOrientation.Landscape;
					this.ViewModel.UpdateMeasurements(PaperOrientation.Landscape);
					this.UpdatePreview();
				},
					new RadioConditionAdapter<PaperOrientation>(
						this.landscapeOrientationRadioButton,
						a => this.ViewModel.Orientation == PaperOrientation.Landscape,
						a => a ? PaperOrientation.Landscape : PaperOrientation.Portrait)),
				ViewModel.TwoWayBind(this.portraitOrientationRadioButton, m => m.Orientation, (m, a) =>
				{
					m.Orientation = PaperOrientation.Portrait;
					this.ViewModel.UpdateMeasurements(PaperOrientation.Portrait);
					this.UpdatePreview();
				},
					new RadioConditionAdapter<PaperOrientation>(
						this.portraitOrientationRadioButton,
						a => this.ViewModel.Orientation == PaperOrientation.Portrait,
						a => a ? PaperOrientation.Portrait : PaperOrientation.Landscape)),
				ViewModel.TwoWayBind(this.includePageFooter, m => m.IncludePageFooter, (m, v) => { m.IncludePageFooter = v; }, new CheckBoxAdapter(this.includePageFooter)),
				ViewModel.TwoWayBind(this.includePageHeader, m => m.IncludePageHeader, (m, v) => { m.IncludePageHeader = v; }, new CheckBoxAdapter(this.includePageHeader)),
				ViewModel.TwoWayBind(this.showCurrentDate, m => m.ShowCurrentDate, (m, v) => { m.ShowCurrentDate = v; }, new CheckBoxAdapter(this.showCurrentDate)),
				ViewModel.TwoWayBind(this.showPageNumbers, m => m.ShowPageNumbers, (m, v) => { m.ShowPageNumbers = v; }, new CheckBoxAdapter(this.showPageNumbers)),
				ViewModel.TwoWayBind(this.showReportName, m => m.ShowReportName, (m, v) => { m.ShowReportName = v; }, new CheckBoxAdapter(this.showReportName)),
				ViewModel.TwoWayBind(this.paperSizeComboBox, m => m.PaperName, (m, v) => { m.PaperName = v; this.UpdatePreview(); }, new ComboBoxValueAdapter<string>(this.paperSizeComboBox)),
				ViewModel.TwoWayBind(this.marginsComboBox, m => m.MarginType, (m, v) => { m.MarginType = v; this.UpdatePreview(); }, new ComboBoxValueAdapter<string>(this.marginsComboBox))
			);
		}
	}
}

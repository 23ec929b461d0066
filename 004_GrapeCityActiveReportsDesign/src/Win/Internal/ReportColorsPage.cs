/*
 * Builds a wizard page where the user picks a report theme and a style sheet, or opts out of both,
 * and sees a preview image. The constructor creates the controls first and only then binds them,
 * because binding fills and reads the selector fields that the layout step assigns. Theme, style
 * and the opt-out flag are kept in two-way sync with the view model. The preview image flows only
 * from the model to the picture box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportColorsPage : BindableControl
	{
		/// <summary>
		/// Source of every binding on this page; it is set once in the constructor and can't be
		/// null after it.
		/// </summary>
		private StylePreviewViewModel _viewModel;
		private ComboBox _themeSelector;
		private ComboBox _styleSelector;
		private PictureBox _preview;
		private CheckBox _ignoreAll;

		public ReportColorsPage(StylePreviewViewModel viewModel, DesignControlFactory ui) : base(ui)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

			// Must run before BindToModel, since the selector, check box and picture box fields
			// are only assigned while the layout is created.
			InitializeComponent();
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F); ;
			var contentLayout = CreateLayout();
			Controls.Add(DesignControlFactory.VStack(DesignControlFactory.Header(DataBindingWizardResources.ChooseReportColors), contentLayout));
			ResumeLayout(true);
		}

		private TableLayoutPanel CreateLayout()
		{
			var themeLabel = DesignControlFactory.Label(DataBindingWizardResources.ReportColorsThemeTitle);

			// Only the bottom margin is replaced, which leaves a default gap between the label and
			// the theme selector under it.
			themeLabel.Margin = new Padding(
				themeLabel.Margin.Left,
				themeLabel.Margin.Top,
				themeLabel.Margin.Right,
				DesignControlFactory.DefaultMarginValue);

			_themeSelector = DesignControlFactory.ComboBox(false, false);
			_themeSelector.Name = "DefaultFocus";
			_themeSelector.DisplayMember = "Name";
			// The 6-pixel bottom margin here and the style label's 6-pixel top margin separate the
			// theme pair from the style pair.
			_themeSelector.Margin = new Padding(_themeSelector.Margin.Left, DesignControlFactory.DefaultMarginValue, _themeSelector.Margin.Right, 6);

			var styleLabel = DesignControlFactory.Label(DataBindingWizardResources.ReportColorsStyleTitle);
			styleLabel.Margin = new Padding(
				styleLabel.Margin.Left,
				6,
				styleLabel.Margin.Right,
				DesignControlFactory.DefaultMarginValue);

			_styleSelector = DesignControlFactory.ComboBox(false, false);
			_styleSelector.DisplayMember = "Name";
			_styleSelector.Margin = new Padding(_styleSelector.Margin.Left, DesignControlFactory.DefaultMarginValue, _styleSelector.Margin.Right, DesignControlFactory.DefaultMarginValue);

			_ignoreAll = Ui.CheckBox(DataBindingWizardResources.WithoutStyleAndTheme);
			// A 16-pixel top margin sets the opt-out check box apart from the two selectors above
			// it.
			_ignoreAll.Margin = new Padding(
				_ignoreAll.Margin.Left,
				16,
				_ignoreAll.Margin.Right,
				DesignControlFactory.DefaultMarginValue);

			_preview = DesignControlFactory.PictureBox();
			_preview.BackColor = LayoutConstants.DefaultPreviewBackgroundColor;
			_preview.SizeMode = PictureBoxSizeMode.Zoom;

			var previewGroup = DesignControlFactory.Group(DataBindingWizardResources.PreviewGroupTitlePageSettings, _preview);
			previewGroup.Dock = DockStyle.Fill;

			previewGroup.Margin = new Padding(
				previewGroup.Margin.Left,
				previewGroup.Margin.Top,
				previewGroup.Margin.Right,
				DesignControlFactory.DefaultMarginValue);

			var selectColorsColumn = DesignControlFactory.VStack(themeLabel, _themeSelector, styleLabel, _styleSelector, _ignoreAll);
			selectColorsColumn.Margin = new Padding(
				selectColorsColumn.Margin.Left,
				selectColorsColumn.Margin.Top,
				DesignControlFactory.DefaultMargin.Bottom,
				selectColorsColumn.Margin.Bottom);
			selectColorsColumn.Dock = DockStyle.Fill;

			// Replaces every row style except the last with a default RowStyle, which is
			// auto-sized. With N row styles, indices 0 to N-2 are reset and the last row keeps the
			// style the stack gave it.
			for (int i = 0; i < selectColorsColumn.RowStyles.Count - 1; i++)
				selectColorsColumn.RowStyles[i] = new RowStyle();

			var tableLayout = DesignControlFactory.DefaultTableLayout(
				2,
				_ => DesignControlFactory.DefaultRowStyle,
				columnStyles =>
				{
					columnStyles.Add(DesignControlFactory.ColumnPercent(50));
					columnStyles.Add(DesignControlFactory.ColumnPercent(50));
				},
				(selectColorsColumn, 0, 0),
				(previewGroup, 1, 0)
			);

			tableLayout.Controls.Add(selectColorsColumn, 0, 0);
			tableLayout.Controls.Add(previewGroup, 1, 0);

			return tableLayout;
		}

		private void BindToModel()
		{
			ClearBindings();

			// The selectors are filled from the view model's theme and style lists before the
			// two-way bindings are created.
			_themeSelector.Items.AddRange(_viewModel.Themes.ToArray());
			_styleSelector.Items.AddRange(_viewModel.Styles.ToArray());

			AddBindings(
				BindingExtensions.Bind(_viewModel, vm => vm.PreviewImage, _preview, (p, image) => p.Image = image),

				BindingExtensions.TwoWayBind(_viewModel, _themeSelector, m => m.SelectedTheme, (m, p) => m.SelectedTheme = p,
					new ComboBoxValueAdapter<ThemeDescriptor>(_themeSelector)),

				BindingExtensions.TwoWayBind(_viewModel, _styleSelector, m => m.SelectedStyle, (m, p) => m.SelectedStyle = p,
					new ComboBoxValueAdapter<StyleSheetDescriptor>(_styleSelector)),

				BindingExtensions.TwoWayBind(_viewModel, _ignoreAll, vm => vm.IgnoreAll, (m, ignoreAll) =>
				{
					// Both selectors follow the flag in the setter that writes the check box value
					// to the model: checked disables theme and style choice, and unchecked enables
					// them again.
					m.IgnoreAll = ignoreAll;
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
				}, new CheckBoxAdapter(_ignoreAll))
			);
		}
	}
}

/*
 * Builds one bordered card for a single data region item, holding a header, theme and style combo
 * boxes, an "ignore all colors" check box, a selection control and a preview image. The
 * constructor first creates the controls, then fills the combo boxes and binds them two-way to the
 * item view model, then subscribes to events. The card only ever creates a button or a check box
 * as its selection control, depending on `SelectionSettings.IsSingleSelection`, and later code
 * branches on the same flag. For the preview, resizing the picture box asks the view model for a
 * new preview size, and the view model answers by raising `PreviewImageUpdated` with the bitmap to
 * show.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataRegionItemViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.DataRegionItemViewModel;

	internal class ReportColorsItemView : BindableControl
	{
		private readonly DataRegionItemViewModel _viewModel;
		/// <summary>
		/// Only one of this field and `_regionButtonSelector` is created, chosen by
		/// `IsSingleSelection`; the other stays null.
		/// </summary>
		private CheckBox _regionCheckboxSelector;
		private CheckBox _ignoreAllColors;
		private Button _regionButtonSelector;
		private ComboBox _styleSelector;
		private ComboBox _themeSelector;
		private PictureBox _preview;
		
		private const int PanelPadding = 10;
		/// <summary>
		/// Serves both as the preview's starting size and as the threshold: a preview of 10 pixels
		/// or less in either dimension never requests a new image.
		/// </summary>
		private const int MinPreviewSize = 10;
		private SelectionSettings _selectionSettings;

		public ReportColorsItemView(DataRegionItemViewModel viewModel, DesignControlFactory ui, SelectionSettings selectionSettings)
			: base(ui)
		{
			_viewModel = viewModel;
			_selectionSettings = selectionSettings;
			// Binding needs the controls to exist, and the events hook `_preview`, so these three
			// calls must keep this order.
			InitializeComponent();
			BindToModel();
			SubscribeToEvents();
		}

		private void SubscribeToEvents()
		{
			_viewModel.ReportColorsViewModel.PreviewImageUpdated += OnPreviewImageUpdated;
			_preview.SizeChanged += OnPreviewSizeChanged;
		}

		/// <summary>
		/// A resize to 10x200 is skipped because both sides must exceed `MinPreviewSize`. This
		/// prevents preview requests while the control is still collapsed during layout.
		/// </summary>
		private async void OnPreviewSizeChanged(object? sender, EventArgs e)
		{
			if (_preview.Width > MinPreviewSize && _preview.Height > MinPreviewSize)
				await _viewModel.UpdatePreviewSize(_preview.Size);
		}

		private void OnPreviewImageUpdated(Bitmap previewImage)
		{
			_preview.Image = previewImage;
		}

		/// <summary>
		/// `_preview` must be built before the button, because `CreateButtonSelectorControl` copies
		/// its margin. All selectors must exist before `CreateLayout`, which places them.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96, 96);

			_preview = CreatePreviewControl();
			if (_viewModel.SelectionSettings.IsSingleSelection)
				_regionButtonSelector = CreateButtonSelectorControl();
			else
				_regionCheckboxSelector = CreateCheckboxSelectorControl();
			_styleSelector = CreateStyleSelector();
			_themeSelector = CreateThemeSelector();
			_ignoreAllColors = CreateIgnoreAllColorsSelector();

			var itemLayout = CreateLayout();
			var panel = CreateItemPanel();
			panel.Controls.Add(itemLayout);
			Controls.Add(panel);

			ResumeLayout();
		}

		private CheckBox CreateIgnoreAllColorsSelector()
		{
			var checkBox = Ui.CheckBox(DataBindingWizardResources.WithoutStyleAndTheme);
			checkBox.Dock = DockStyle.Top;
			checkBox.AutoSize = true;
			return checkBox;
		}

		/// <summary>
		/// Marking the wheel event handled stops scrolling over a combo box from changing its
		/// selected theme or style. The cast assumes the event arrives as `HandledMouseEventArgs`.
		/// </summary>
		private void OnComboBoxMouseWheel(object? o, MouseEventArgs e)
		{
			((HandledMouseEventArgs)e).Handled = true;
		}

		private ComboBox CreateThemeSelector()
		{
			// The items are `ThemeDescriptor` objects, so `DisplayMember` makes the list show each
			// one's `Name`.
			var themeSelector = DesignControlFactory.ComboBox(false, false);
			themeSelector.DisplayMember = nameof(ThemeDescriptor.Name);
			// Keeps the factory's left margin, removes the right margin and applies the default
			// top and bottom margin.
			themeSelector.Margin = new Padding(themeSelector.Margin.Left, DesignControlFactory.DefaultMarginValue, 0, DesignControlFactory.DefaultMarginValue);
			themeSelector.MouseWheel += OnComboBoxMouseWheel;
			themeSelector.Dock = DockStyle.Top;
			return themeSelector;
		}
		private ComboBox CreateStyleSelector()
		{
			var styleSelector = DesignControlFactory.ComboBox(false, false);
			styleSelector.DisplayMember = nameof(StyleSheetDescriptor.Name);
			styleSelector.Margin = new Padding(styleSelector.Margin.Left, DesignControlFactory.DefaultMarginValue, 0, DesignControlFactory.DefaultMarginValue);
			styleSelector.MouseWheel += OnComboBoxMouseWheel;
			styleSelector.Dock = DockStyle.Top;
			return styleSelector;
		}

		private Label CreateHeader()
		{
			var header = DesignControlFactory.Header(_viewModel.Description);
			header.Padding = Padding.Empty;
			header.Margin = LayoutConstants.DataRegionItemHeaderMargin;
			header.TextAlign = ContentAlignment.MiddleCenter;
			header.Dock = DockStyle.Top;
			header.AutoSize = true;
			return header;
		}

		/// <summary>
		/// The header sits in the first row and spans both columns. The second row puts the
		/// selector stack in the auto-sized column and the preview in the 100% column, so the
		/// preview takes all remaining width.
		/// </summary>
		private TableLayoutPanel CreateLayout()
		{
			var header = CreateHeader();
			var layout = DesignControlFactory.DefaultTableLayout(
				2,
				_ => DesignControlFactory.DefaultRowStyle,
				colDescription =>
				{
					colDescription.Add(DesignControlFactory.ColumnAuto());
					colDescription.Add(DesignControlFactory.ColumnPercent(100));
				},
				(header, 0, 0),
				(CreateSelectorLayout(), 0, 1),
				(_preview, 1, 1));
			layout.SetColumnSpan(header, 2);
			layout.Dock = DockStyle.Fill;
			return layout;
		}

		private TableLayoutPanel CreateSelectorLayout()
		{
			var themeLabel = DesignControlFactory.Label(DataBindingWizardResources.ReportColorsThemeTitle);
			themeLabel.Dock = DockStyle.Top;
			var styleLabel = DesignControlFactory.Label(DataBindingWizardResources.ReportColorsStyleTitle);
			styleLabel.Dock = DockStyle.Top;
			var gap = DesignControlFactory.RowGap(0);
			gap.Dock = DockStyle.Fill;
			// The selection control comes last, after the gap row, so it is separated from the
			// color settings above it.
			var layout = DesignControlFactory.VStack(themeLabel, _themeSelector, styleLabel, _styleSelector, _ignoreAllColors, gap,
				_viewModel.SelectionSettings.IsSingleSelection ? _regionButtonSelector : _regionCheckboxSelector);
			// A right margin of 10 keeps the selector stack apart from the preview.
			layout.Margin = new Padding(0, 0, 10, 0);
			layout.Dock = DockStyle.Fill;
			return layout;
		}

		private Panel CreateItemPanel()
		{
			var panel = DesignControlFactory.Panel(false);
			panel.BorderStyle = BorderStyle.FixedSingle;
			panel.Padding = new Padding(PanelPadding);
			panel.BackColor = Color.White;
			return panel;
		}

		private CheckBox CreateCheckboxSelectorControl()
		{
			var checkboxSelector = Ui.CheckBox(DataBindingWizardResources.AddToReportCaption);
			checkboxSelector.Dock = DockStyle.Bottom;
			checkboxSelector.AutoSize = true;
			return checkboxSelector;
		}

		private Button CreateButtonSelectorControl()
		{
			var buttonSelector = DesignControlFactory.Button(DataBindingWizardResources.AddThisControlButtonTitle);
			buttonSelector.Dock = DockStyle.Bottom;
			buttonSelector.AutoSize = true;
			buttonSelector.Padding = new Padding(buttonSelector.Padding.Left, 10,
				buttonSelector.Padding.Right, 10);
			// Uses the preview's margins so the button lines up with the preview's edges.
			buttonSelector.Margin = new Padding(_preview.Margin.Left, _preview.Margin.Top, _preview.Margin.Right,
				_preview.Margin.Bottom);
			buttonSelector.TextAlign = ContentAlignment.MiddleCenter;
			return buttonSelector;
		}

		private PictureBox CreatePreviewControl()
		{
			var preview = DesignControlFactory.PictureBox();
			preview.SizeMode = PictureBoxSizeMode.CenterImage;
			preview.Dock = DockStyle.Fill;
			preview.AutoSize = false;
			// Starting at exactly `MinPreviewSize` means `OnPreviewSizeChanged` does nothing until
			// layout grows the box.
			preview.Size = new Size(MinPreviewSize, MinPreviewSize);
			preview.BackColor = Color.LightGray;
			preview.BorderStyle = BorderStyle.FixedSingle;
			return preview;
		}

		private void BindToModel()
		{
			ClearBindings();
			var theme = _viewModel.ReportColorsViewModel;
			// The descriptors are added as plain objects; the value adapters in the bindings below
			// pick the selected one from among them.
			_themeSelector.Items.AddRange(theme.Themes.ToArray<object>());
			_styleSelector.Items.AddRange(theme.Styles.ToArray<object>());
			if (_viewModel.SelectionSettings.IsSingleSelection)
			{
				// In single-selection mode `IsSelected` has no two-way binding. Instead, a click
				// sets it to true and then runs `SelectionAction`, if one is set.
				_regionButtonSelector.Click += (sender, args) =>
				{
					_viewModel.IsSelected = true;
					_viewModel.SelectionSettings.SelectionAction?.Invoke();
				};
			}
			// In single-selection mode the first entry passed is null, because the button has no
			// value to bind.
			AddBindings(
				!_viewModel.SelectionSettings.IsSingleSelection
					? _viewModel.TwoWayBind(_regionCheckboxSelector, m => m.IsSelected, (t, v) => t.IsSelected = v,
						new CheckBoxAdapter(_regionCheckboxSelector))
					: null,
				_viewModel.TwoWayBind(_themeSelector, m => m.ReportColorsViewModel.SelectedTheme, (m, p) => m.ReportColorsViewModel.SelectedTheme = p, new ComboBoxValueAdapter<ThemeDescriptor>(_themeSelector)),
				_viewModel.TwoWayBind(_styleSelector, m => m.ReportColorsViewModel.SelectedStyle, (m, p) => m.ReportColorsViewModel.SelectedStyle = p, new ComboBoxValueAdapter<StyleSheetDescriptor>(_styleSelector)),
				_viewModel.TwoWayBind(_ignoreAllColors,
					vm => vm.ReportColorsViewModel.IgnoreAll,
					(m, ignoreAll) =>
					{
						// Besides storing the flag, the setter disables both combo boxes while
						// colors are ignored and re-enables them when the box is cleared.
						m.ReportColorsViewModel.IgnoreAll = ignoreAll;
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
					}, new CheckBoxAdapter(_ignoreAllColors)));
		}
	}
}

/*
 * Shows one data region option as a bordered card: a header with the view model's description,
 * theme and style combo boxes, a checkbox that turns both off, a preview picture, and a control to
 * choose the region. In single-selection mode that control is an "add" button; otherwise it is an
 * "add to report" checkbox. The constructor must build the controls before binding and
 * subscribing, because both steps use the control fields. Preview bitmaps come in through the
 * colors view model's event, and resizing the picture box asks the view model to render again at
 * the new size.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased.SelectorPageControls.Selector
{
    internal class DataRegionItem : DataWizardPanel
    {
        private readonly DataRegionItemViewModel _viewModel;

        /// <summary>
        /// Used three ways: as the card's inner padding, as the gap between the selector column and
        /// the preview, and as the button's top and bottom padding.
        /// </summary>
        private const int PanelPadding = 10;
        /// <summary>
        /// Both the preview's starting size and the size limit for rendering; a preview this size
        /// or smaller in either direction asks for no render.
        /// </summary>
        private const int MinPreviewSize = 10;

        private CheckBox _regionCheckboxSelector;
        private CheckBox _ignoreAllColors;
        private Button _regionButtonSelector;
        private ComboBox _styleSelector;
        private ComboBox _themeSelector;
        private PictureBox _preview;

        private SelectionSettings _selectionSettings;

        public DataRegionItem(DataRegionItemViewModel viewModel, DataWizardUiFactory ui, SelectionSettings selectionSettings)
            : base(ui)
        {
            _viewModel = viewModel;
            _selectionSettings = selectionSettings;
            // InitializeComponent must run first; BindToModel and SubscribeToEvents use the
            // control fields it fills.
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
        /// Only sizes above MinPreviewSize in both dimensions are sent to the view model. For
        /// example, the starting 10x10 box is skipped, while a fill-docked 300x200 box asks for a
        /// new render.
        /// </summary>
        private async void OnPreviewSizeChanged(object sender, EventArgs e)
        {
            if (_preview.Width > MinPreviewSize && _preview.Height > MinPreviewSize)
            {
                await _viewModel.UpdatePreviewSize(_preview.Size);
            }
        }

        private void OnPreviewImageUpdated(System.Drawing.Bitmap previewImage)
        {
            _preview.Image = previewImage;
        }

        /// <summary>
        /// Only one of the two selection controls is created, chosen by IsSingleSelection, and the
        /// other field stays null; later code checks the same flag before using either one. The
        /// preview is created first because the button copies its margins.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _preview = CreatePreviewControl();
            if (_viewModel.SelectionSettings.IsSingleSelection)
            {
                _regionButtonSelector = CreateButtonSelectorControl();
            }
            else
            {
                _regionCheckboxSelector = CreateCheckboxSelectorControl();
            }
            _styleSelector = CreateStyleSelector();
            _themeSelector = CreateThemeSelector();
            _ignoreAllColors = CreateIgnoreAllColorsSelector();
            var layout = CreateLayout();

            var itemPanel = CreateItemPanel();
            itemPanel.Controls.Add(layout);

            Controls.Add(itemPanel);

            ResumeLayout();
        }

        private CheckBox CreateIgnoreAllColorsSelector()
        {
            var selector = Ui.CheckBox(DataBindingWizardResources.WithoutStyleAndTheme);
            selector.Dock = DockStyle.Top;
            selector.AutoSize = true;
            return selector;
        }

        /// <summary>
        /// WinForms passes HandledMouseEventArgs for wheel events; marking it handled stops the
        /// wheel from changing the theme or style while the user scrolls the list past the box.
        /// </summary>
        private void OnComboBoxMouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }

        private ComboBox CreateThemeSelector()
        {
            // DisplayMember makes each ThemeDescriptor show its Name in the list.
            var selector = DataWizardUiFactory.ComboBox(false, false);
            selector.DisplayMember = nameof(Services.ThemeDescriptor.Name);
            // Keeps the factory's left margin, uses the default margin above and below, and
            // removes the right margin.
            selector.Margin = new Padding(selector.Margin.Left, DataWizardUiFactory.DefaultMarginValue, 0, DataWizardUiFactory.DefaultMarginValue);
            selector.MouseWheel += OnComboBoxMouseWheel;
            selector.Dock = DockStyle.Top;
            return selector;
        }

        private ComboBox CreateStyleSelector()
        {
            var selector = DataWizardUiFactory.ComboBox(false, false);
            selector.DisplayMember = nameof(Services.StyleSheetDescriptor.Name);
            selector.Margin = new Padding(selector.Margin.Left, DataWizardUiFactory.DefaultMarginValue, 0, DataWizardUiFactory.DefaultMarginValue);
            selector.MouseWheel += OnComboBoxMouseWheel;
            selector.Dock = DockStyle.Top;
            return selector;
        }

        private Label CreateHeader()
        {
            var header = DataWizardUiFactory.Header(_viewModel.Description);
            header.Padding = System.Windows.Forms.Padding.Empty;
            header.Margin = ViewSettings.DataRegionItemHeaderMargin;
            header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            header.Dock = DockStyle.Top;
            header.AutoSize = true;
            return header;
        }

        private TableLayoutPanel CreateLayout()
        {
            var header = CreateHeader();

            // The auto-sized column holds the selector stack, and the 100% column gives the
            // preview all remaining width; the header is spanned across both columns below.
            var layout = DataWizardUiFactory.DefaultTableLayout(
                2,
                _ => DataWizardUiFactory.DefaultRowStyle,
                (columnStyles) =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnAuto());
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(100));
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
            var themeTitle = DataWizardUiFactory.Label(DataBindingWizardResources.ReportColorsThemeTitle);
            themeTitle.Dock = DockStyle.Top;
            var styleTitle = DataWizardUiFactory.Label(DataBindingWizardResources.ReportColorsStyleTitle);
            styleTitle.Dock = DockStyle.Top;
            var gap = DataWizardUiFactory.RowGap(0);
            gap.Dock = DockStyle.Fill;

            // Stacked top to bottom: theme title and box, style title and box, the ignore
            // checkbox, a fill-docked gap, then the selection control. The cast gives both
            // branches of the conditional the common type Control.
            var layout = DataWizardUiFactory.VStack(
                themeTitle,
                _themeSelector,
                styleTitle,
                _styleSelector,
                _ignoreAllColors,
                gap,
                _viewModel.SelectionSettings.IsSingleSelection
                    ? (Control)_regionButtonSelector
                    : _regionCheckboxSelector);
            // The right margin keeps the selector stack from touching the preview.
            layout.Margin = new Padding(0, 0, PanelPadding, 0);
            layout.Dock = DockStyle.Fill;
            return layout;
        }

        private Panel CreateItemPanel()
        {
            var panel = DataWizardUiFactory.Panel(false);
            panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel.Padding = new System.Windows.Forms.Padding(PanelPadding);
            panel.BackColor = System.Drawing.Color.White;
            return panel;
        }

        private CheckBoxEx CreateCheckboxSelectorControl()
        {
            var selector = Ui.CheckBox(DataBindingWizardResources.AddToReportCaption);
            selector.Dock = DockStyle.Bottom;
            selector.AutoSize = true;
            return selector;
        }

        private Button CreateButtonSelectorControl()
        {
            var button = DataWizardUiFactory.Button(DataBindingWizardResources.AddThisControlButtonTitle);
            button.Dock = DockStyle.Bottom;
            button.AutoSize = true;
            // Extra top and bottom padding makes the button taller than its text.
            button.Padding = new Padding(button.Padding.Left, PanelPadding, button.Padding.Right, PanelPadding);
            // Copies the preview's margins, so _preview must already exist when this runs.
            button.Margin = new Padding(_preview.Margin.Left, _preview.Margin.Top, _preview.Margin.Right, _preview.Margin.Bottom);
            button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            return button;
        }

        private PictureBox CreatePreviewControl()
        {
            var preview = DataWizardUiFactory.PictureBox();
            preview.SizeMode = PictureBoxSizeMode.CenterImage;
            preview.Dock = DockStyle.Fill;
            preview.AutoSize = false;
            // Starts at the threshold size so the first layout asks for no render; docking then
            // resizes it to fill its cell.
            preview.Size = new System.Drawing.Size(MinPreviewSize, MinPreviewSize);
            preview.BackColor = System.Drawing.Color.LightGray;
            preview.BorderStyle = BorderStyle.FixedSingle;
            return preview;
        }

        private void BindToModel()
        {
            ClearBindings();

            // ToArray takes a snapshot, so themes or styles added to the view model later do not
            // show up in the combo boxes.
            _themeSelector.Items.AddRange(_viewModel.ReportColorsViewModel.Themes.ToArray());
            _styleSelector.Items.AddRange(_viewModel.ReportColorsViewModel.Styles.ToArray());

            if (_viewModel.SelectionSettings.IsSingleSelection)
            {
                // Sets IsSelected before running the optional SelectionAction, so the action sees
                // the region as chosen.
                _regionButtonSelector.Click += (sender, args) =>
                {
                    _viewModel.IsSelected = true;
                    _viewModel.SelectionSettings.SelectionAction?.Invoke();
                };
            }

            // In single-selection mode the checkbox does not exist, so null is passed in place of
            // its binding.
            AddBindings(
                !_viewModel.SelectionSettings.IsSingleSelection
                    ? BindingExtensions.TwoWayBind(_viewModel, _regionCheckboxSelector, m => m.IsSelected,
                        (t, v) => t.IsSelected = v, new CheckBoxAdapter(_regionCheckboxSelector))
                    : null,
                BindingExtensions.TwoWayBind(_viewModel, _themeSelector, m => m.ReportColorsViewModel.SelectedTheme,
                    (m, p) => m.ReportColorsViewModel.SelectedTheme = p, new ComboBoxValueAdapter<Services.ThemeDescriptor>(_themeSelector)),
                BindingExtensions.TwoWayBind(_viewModel, _styleSelector, m => m.ReportColorsViewModel.SelectedStyle,
                    (m, p) => m.ReportColorsViewModel.SelectedStyle = p, new ComboBoxValueAdapter<Services.StyleSheetDescriptor>(_styleSelector)),
                BindingExtensions.TwoWayBind(_viewModel, _ignoreAllColors, vm => vm.ReportColorsViewModel.IgnoreAll,
                    (m, ignoreAll) =>
                    {
                        // While colors are ignored, both combo boxes are disabled so no theme or
                        // style can be picked; clearing the checkbox enables them again.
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

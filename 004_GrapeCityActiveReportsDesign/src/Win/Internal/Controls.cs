/*
 * Builds the WinForms pages of a data binding wizard: a list of clickable data region items, a
 * chart groupings page, and a chart query page with a query combo box and a grouped list of plot
 * types. Each DataRegionItem turns clicks, double-clicks and keyboard selection into its view
 * model's Select and Next commands. In the other direction, a change to the view model's Selected
 * value moves focus to the item and repaints it, and painting draws a border only while Selected
 * is true. In ChartQueryPanel the constructor order matters: controls are created first, then the
 * combo box is bound, and only then are the list groups made collapsible.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataRegionItemViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.DataRegionItemViewModel;

	/// <summary>
	/// Represents the visual presentation of a <see cref="DataRegionItemViewModel"/> .
	/// </summary>
	internal partial class DataRegionItem : Control
	{
        /// <summary>
        /// Drawn as the border only while the view model reports Selected, whatever the keyboard
        /// focus is; _hoverColor is applied on mouse enter.
        /// </summary>
        private readonly Color _focusBorderColor = SystemColors.ControlDark;
        private readonly Color _hoverColor = SystemColors.Control;
        /// <summary>
        /// Subscriptions created by BindToModel; ClearBindings disposes them when binding again and
        /// when the control is disposed.
        /// </summary>
        private readonly List<IDisposable> bindings = new List<IDisposable>();
        private readonly ControlFactory uiContext;
        private readonly DataRegionItemViewModel _viewModel;

		internal DataRegionItem(DataRegionItemViewModel viewModel, ControlFactory ui)
		{
            uiContext = ui;
            _viewModel = viewModel;
            AccessibleName = _viewModel.DataRegionType.ToString();
            InitializeComponent();
			// Binding runs after InitializeComponent, so the Selected callback acts on a control
			// whose child panel already exists.
			BindToModel();
		}

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = new Padding(3);
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = true;

            var panel = ControlFactory.WideClickablePanelWithIcon(
                _viewModel.Caption, _viewModel.Description, _viewModel.Image);
            Controls.Add(panel);
            SetChildrenHandlers(panel);

            foreach (Control c in panel.Controls)
            {
                SetChildrenHandlers(c);
            }
            ResumeLayout(true);
        }

        /// <summary>
        /// Arrow and Tab keys only trigger a repaint here; the result still comes from the base, so
        /// these keys are not claimed as input by this override.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (TabStop)
            {
                switch (keyData)
                {
                    case Keys.Tab:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        Invalidate();
                        break;
                }
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnEnter(EventArgs e)
        {
            Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            Invalidate();
            base.OnLeave(e);
        }

        /// <summary>
        /// The border follows _viewModel.Selected, so an item that loses focus keeps its border
        /// until the view model deselects it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (_viewModel.Selected)
            {
                using (var pen = new Pen(_focusBorderColor, 2.0f) { DashStyle = DashStyle.Solid })
                {
                    e.Graphics.DrawRectangle(pen, ClientRectangle);
                }
            }
        }

        /// <summary>
        /// Creates the bindings between the control and its view model.
        /// </summary>
        public void BindToModel()
        {
            // Clearing first keeps repeated calls from stacking duplicate subscriptions on the
            // same view model.
            ClearBindings();

            bindings.AddRange(new BindingSubscription<IDisposable>(
                this.Bind(_viewModel, m => m.Selected, (b, v) =>
                {
                    // When Selected becomes true the item takes focus; Refresh runs in both cases
                    // so the border appears or disappears at once.
                    if (_viewModel.Selected)
                    {
                        b.Focus();
                        b.Select();
                    }
                    b.Refresh();
                })));
        }

        private void ClearBindings()
        {
            bindings.ForEach(a => a?.Dispose());
            bindings.Clear();
        }

        /// <summary>
        /// This method overrides the <see cref="Control.Select(bool, bool)"/>.
        /// </summary>
        protected override void Select(
            bool directed,
            bool forward)
        {
            // Tab or programmatic selection also runs the Select command, so keyboard focus and
            // view model selection stay in step.
            base.Select(directed, forward);
            _viewModel.Select.Execute(null);
            Invalidate();
        }

        private void ChildOnClick(object sender, EventArgs e)
        {
            _viewModel.Select.Execute(null);
            Invalidate();
        }

        /// <summary>
        /// A double-click selects the item and then runs Next if one is set, so one gesture both
        /// chooses a region and moves on.
        /// </summary>
        private void ChildOnDoubleClick(object sender, EventArgs e)
        {
            _viewModel.Select.Execute(null);
            _viewModel.Next?.Execute(null);
            Invalidate();
        }

        /// <summary>
        /// This method overrides the <see cref="Control.OnMouseEnter"/>.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.BackColor = _hoverColor;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// This method overrides the <see cref="Control.OnMouseLeave"/>.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Restores the factory's window color rather than the color in use before the hover.
            base.BackColor = uiContext.Colors.Window;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// This method overrides the <see cref="Control.OnGotFocus"/>.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            Refresh();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// This method overrides the <see cref="Control.OnLostFocus"/>.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            Refresh();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// This method overrides the <see cref="Control.Dispose(bool)"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The item disposes the view model's image when it is disposed, so that image must not
            // be reused after the control goes away.
            if (disposing && _viewModel.Image != null)
            {
                _viewModel.Image.Dispose();
            }
            if (disposing)
            {
                ClearBindings();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Page that stacks one DataRegionItem per button view model under a header.
    /// </summary>
    internal class DataRegionSelector : BindingPanel
	{
        private readonly DataRegionSelectorViewModel _viewModel;

        /// <summary>
        /// Initializes a new hub page.
        /// </summary>
        public DataRegionSelector(DataRegionSelectorViewModel viewModel, IServiceProvider p)
            : this(viewModel, new ControlFactory(p))
        { }

        /// <summary>
        /// Initializes a new hub page.
        /// </summary>
        public DataRegionSelector(DataRegionSelectorViewModel viewModel, ControlFactory ui)
            : base(ui)
        {
            _viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

        public void BindToModel()
        {
            // Only clears the bindings; each DataRegionItem binds its own view model.
            ClearBindings();
        }

		/// <summary>
		/// ToArray enumerates the Select once, so tabIndex gives 0, 1, 2… in ButtonsVM order. The
		/// initially selected item is named "DefaultFocus", and the other items take this panel's
		/// Name.
		/// </summary>
		private void InitializeComponent()
		{
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            int tabIndex = 0;

            Controls.Add(ControlFactory.VStack(_viewModel.ButtonsVM.Select(a =>
            {
                var b = new DataRegionItem(a, Ui);
                b.Height = 58;
                b.Dock = DockStyle.Top;
                b.TabIndex = tabIndex++;
                b.Name = a.Selected ? "DefaultFocus" : this.Name;
                return b;
            }).ToArray()));

            Controls.Add(ControlFactory.Header(DataBindingWizardResources.SelectDataRegionTitle));

			ResumeLayout(true);
		}
    }

    /// <summary>
    /// Stacks a header, then a categories panel, then a series panel, each included only when the
    /// view model makes it available.
    /// </summary>
    internal class ChartGroupingsPanel : BindingPanel
    {
        public ChartGroupingsPanel(ChartGroupingsViewModel viewModel, ControlFactory ui)
            : base(ui)
        {
            InitializeComponent(viewModel);
        }

        /// <summary>
        /// idx puts each panel in the next free row. With categories only, categories go to row 1.
        /// With series only, series go to row 1 and get the focus name. With both, categories take
        /// rows 1 and the focus name, and series take row 2.
        /// </summary>
        private void InitializeComponent(ChartGroupingsViewModel viewModel)
        {
            SuspendLayout();
            Dock = DockStyle.Fill;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            TableLayoutPanel prop = new TableLayoutPanel { RowCount = 3, ColumnCount = 1, Dock = DockStyle.Fill, Margin = Padding.Empty, Padding = Padding.Empty };
            prop.RowStyles.Add(ControlFactory.RowAuto());
            prop.RowStyles.Add(ControlFactory.RowAuto());
            prop.RowStyles.Add(ControlFactory.RowAuto());
            Label label = ControlFactory.Header(DataBindingWizardResources.ChartDataGroupingsTitle);
            label.Margin = Padding.Empty;
            prop.Controls.Add(label, 0, 0);
            int idx = 1;
            if (viewModel.IsCategoriesAvailable)
            {
                var panel = new CategoriesPanel(viewModel.CategoriesViewModel, Ui) { AutoSize = true };
                panel.SetFocusName();
                prop.Controls.Add(panel, 0, idx++);
            }
            if (viewModel.IsSeriesAvailable)
            {
                var panel = new SeriesPanel(viewModel.SeriesViewModel, Ui) { AutoSize = true };
                if (!viewModel.IsCategoriesAvailable) panel.SetFocusName();
                prop.Controls.Add(panel, 0, idx++);
            }

            this.Controls.Add(prop);
            ResumeLayout(true);
        }
    }

    internal class ChartQueryPanel : BindingPanel
    {
        private readonly ChartQueryViewModel _viewModel;
        /// <summary>
        /// Executed on a left double-click in the plot type list to advance past this page.
        /// </summary>
        private readonly IAsyncCommand _goNextCommand;
        private ComboBox _querySelector;
        private GroupedListView _plotTypeSelector;

        /// <summary>
        /// Initializes a new hub page.
        /// </summary>
        public ChartQueryPanel(ChartQueryViewModel viewModel, IAsyncCommand goNextCommand, ControlFactory ui)
            : base(ui)
        {
            _viewModel = viewModel;
            _goNextCommand = goNextCommand;
            InitializeComponent();
            BindToModel();
            SetGroupsCollapsible();
        }

        public void BindToModel()
        {
            ClearBindings();
            // Two-way link between the combo box text, read through the adapter, and
            // SelectedQuery; it needs _querySelector to exist, so it runs after
            // InitializeComponent.
            Bindings.Add(_querySelector.TwoWayBind(_viewModel, m => m.SelectedQuery, 
                (m, v) => m.SelectedQuery = v, new ComboBoxTextAdapter(_querySelector)));
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            Label queryLabel = ControlFactory.Header(DataBindingWizardResources.ChartQueryTitle);
            queryLabel.Margin = Padding.Empty;
            _querySelector = CreateQuerySelector();
            _querySelector.Name = "DefaultFocus";

            _plotTypeSelector = CreatePlotTypeSelector();
            var table = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
                new Control[][]
                {
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.QueryCaption, l => l.Padding = Padding.Empty),
                        _querySelector
                    },
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.PlotType, l => l.Padding = Padding.Empty),
                        _plotTypeSelector
                    }
                });
            table.Dock = DockStyle.Fill;

            var panel = ControlFactory.VStack(new Control[] {queryLabel, table});
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
            ResumeLayout();
        }

        /// <summary>
        /// Scales a 96-DPI size to the screen DPI: at 144 DPI k is 1.5, so 32×32 becomes 48×48.
        /// </summary>
        private Size ScaleToCurrentDpi(Size size)
        {
            float k = CreateGraphics().DpiX / 96f;
            return new Size(Convert.ToInt32(size.Width * k), Convert.ToInt32(size.Height * k));
        }

        private GroupedListView CreatePlotTypeSelector()
        {
            var list = new GroupedListView();
            list.LabelWrap = false;
            Size size = ScaleToCurrentDpi(ColumnWidth.ChartPlotTypeIconSize);

            var imageList = new ImageList
            {
                ColorDepth = ColorDepth.Depth32Bit,
                ImageSize = size,
                TransparentColor = Color.Transparent
            };
            // One ListViewGroup per PlotTypeGroup. Each plot type adds its image keyed by name, so
            // Images.Count - 1 is the index of the image just added.
            for (int i = 0; i < ChartQueryViewModel.Groups.Length; i++)
            {
                PlotTypeGroup group = ChartQueryViewModel.Groups[i];
                ListViewGroup g = new ListViewGroup(group.Name);
                list.Groups.Add(g);
                foreach (PlotTypeInfo plotType in group.PlotTypes)
                {
                    string resourceName = ChartNameResolver.ResolveChartName(plotType.Type);
                    var image = CommonResources.ResourceManager.GetObject(resourceName) as Bitmap;
                    imageList.Images.Add(plotType.Name, image);
                    // Tag carries the plot type value that OnChartPlotTypeChanged reads back as
                    // DvChartTemplateType.
                    ListViewItem item = new ListViewItem(plotType.Name, imageList.Images.Count - 1)
                    {
                        Group = g,
                        Tag = plotType.Type
                    };
                    list.Items.Add(item).Group = g;
                }
            }

            list.LargeImageList = imageList;
            list.MultiSelect = false;
            list.Margin = new Padding(1);
            list.Scrollable = true;
            list.View = View.LargeIcon;
            // Tiles use the same DPI-scaled size as the icons.
            list.TileSize = size;

            list.ItemSelectionChanged += OnChartPlotTypeChanged;
            list.MouseDoubleClick += OnChartPlotTypeMouseDoubleClick;

            return list;
        }

        /// <summary>
        /// Every group is collapsible and only the first starts expanded; with three groups, group
        /// 0 is Collapsible and groups 1 and 2 are Collapsible | Collapsed.
        /// </summary>
        private void SetGroupsCollapsible()
        {
            for (int i = 0; i < _plotTypeSelector.Groups.Count; i++)
            {
                GroupedListView.GroupState groupState = GroupedListView.GroupState.Collapsible;
                if (i > 0) groupState |= GroupedListView.GroupState.Collapsed;
                _plotTypeSelector.SetGroupState(i, groupState);
            }
        }

        private void OnChartPlotTypeChanged(object sender, EventArgs eventArgs)
        {
            // ItemSelectionChanged fires on deselection too. When nothing is selected or the tag
            // is not a DvChartTemplateType, the view model's plot type is cleared instead of
            // keeping a stale value.
            if (_plotTypeSelector.SelectedItems.Count == 0 || !(_plotTypeSelector.SelectedItems[0].Tag is DvChartTemplateType selType))
            {
                _viewModel.SelectedPlotType = null;
                return;
            }
            _viewModel.SelectedPlotType = selType;
        }

        private void OnChartPlotTypeMouseDoubleClick(object sender, MouseEventArgs evt)
        {
            // Only a left double-click advances; other buttons are ignored.
            if (evt.Button != MouseButtons.Left)
            {
                return;
            }
            // Syncs the plot type from the current selection before Next runs, so the command sees
            // the double-clicked item.
            OnChartPlotTypeChanged(sender, evt);
            _goNextCommand?.Execute(null);
        }

        private ComboBox CreateQuerySelector()
        {
            var result = ControlFactory.ComboBox(false, false);
            result.Items.AddRange(_viewModel.Queries);
            // Preselects the first query when there is at least one; an empty query list leaves
            // the combo box without a selection.
            if (result.Items.Count > 0)
            {
                result.SelectedIndex = 0;
            }

            return result;
        }
    }

}

/*
 * Builds the wizard page where the user picks a query and a chart plot type. The constructor
 * builds the controls and two-way binds the query combo box to the model's SelectedQuery. It then
 * sets the collapse state of each group in the plot type list, which must already be filled by
 * that point. Plot type choices flow one way only: list selection events write SelectedPlotType on
 * the model, and a left double-click also runs the go-next command.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartQueryPanel : BindableControl
    {
        private readonly ChartDataModel _viewModel;
        private readonly IAsyncCommand _goNextCommand;
        private PlotTypeSelector _plotTypeSelector;
        private ComboBox _querySelector;

        /// <summary>
        /// Order matters: InitializeComponent creates _querySelector and _plotTypeSelector, and
        /// BindToModel and SetGroupsCollapsible then use them.
        /// </summary>
        public ChartQueryPanel(ChartDataModel viewModel, IAsyncCommand goNextCommand, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            _goNextCommand = goNextCommand;
            InitializeComponent();
            BindToModel();
            SetGroupsCollapsible();
        }

        /// <summary>
        /// Earlier bindings are dropped before binding again, so repeated calls keep a single
        /// binding. The adapter lets the binding read and write the combo box's selected
        /// DataSetDescriptor.
        /// </summary>
        public void BindToModel()
        {
            ClearBindings();
            Bindings.Add(_querySelector.TwoWayBind(_viewModel, m => m.SelectedQuery,
                (vm, value) => vm.SelectedQuery = value, new ComboBoxValueAdapter<DataSetFieldMapper.DataSetDescriptor>(_querySelector)));
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);
            // controls
            var label = DesignControlFactory.Header(DataBindingWizardResources.ChartQueryTitle);
            label.Margin = Padding.Empty;
            _querySelector = CreateQuerySelector();
            _querySelector.Name = "DefaultFocus";
            _plotTypeSelector = CreatePlotTypeSelector();
            var editors =
                DesignControlFactory.TableLayoutEditors(new[] {DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnFill()},
                    new Control[][]
                    {
                        new Control[]
                        {
                            DesignControlFactory.Label(DataBindingWizardResources.QueryCaption, l => l.Padding = Padding.Empty),
                            _querySelector
                        },
                        new Control[]
                        {
                            DesignControlFactory.Label(DataBindingWizardResources.PlotType, l => l.Padding = Padding.Empty),
                            _plotTypeSelector
                        },
                    });
            editors.Dock = DockStyle.Fill;
            var view= DesignControlFactory.VStack(new Control[] {label, editors});
            view.Dock = DockStyle.Fill;

            Controls.Add(view);
            ResumeLayout();
        }

        /// <summary>
        /// Scales a 96-DPI size to the horizontal DPI of this control's graphics. For example, a
        /// 64x64 size at 144 DPI gives a ratio of 1.5 and becomes 96x96; Convert.ToInt32 rounds to
        /// the nearest integer.
        /// </summary>
        private Size ScaleToCurrentDpi(Size size)
        {
            // this coefficent will be 1.25 for the dpi=120
            float graphicsDpiRatio = CreateGraphics().DpiX / 96;
            return new Size(Convert.ToInt32(size.Width * graphicsDpiRatio), Convert.ToInt32(size.Height * graphicsDpiRatio));
        }

        private PlotTypeSelector CreatePlotTypeSelector()
        {
            var plotTypeSelector = new PlotTypeSelector
            {
                LabelWrap = false
            };

            var chartPlotTypeImages = new ImageList();
            chartPlotTypeImages.ColorDepth = ColorDepth.Depth32Bit;
            chartPlotTypeImages.ImageSize = ScaleToCurrentDpi(LayoutConstants.ChartPlotTypeIconSize);
            chartPlotTypeImages.TransparentColor = Color.Transparent;

            // Each model group becomes a ListView group, and each plot type in it becomes an item
            // whose Tag holds the template type that OnChartPlotTypeChanged reads back.
            for (var groupIndex = 0; groupIndex < ChartDataModel.Groups.Length; groupIndex++)
            {
                var group = ChartDataModel.Groups[groupIndex];
                var listViewGroup = new ListViewGroup(group.Name);
                plotTypeSelector.Groups.Add(listViewGroup);
                foreach (var plotType in group.PlotTypes)
                {
                    var icon = ChartIconResolver.ResolveChartIcon(plotType.Type);
                    chartPlotTypeImages.Images.Add(plotType.Name, icon);
                    // Count - 1 is the index of the icon added just above, so each item points at
                    // its own image.
                    var item = new ListViewItem(plotType.Name, chartPlotTypeImages.Images.Count - 1)
                    { Group = listViewGroup, Tag = plotType.Type};
                    plotTypeSelector.Items.Add(item).Group = listViewGroup;
                }
            }
            plotTypeSelector.LargeImageList = chartPlotTypeImages;
            plotTypeSelector.MultiSelect = false;
            plotTypeSelector.Margin = new Padding(1);
            plotTypeSelector.Scrollable = true;
            plotTypeSelector.View = View.LargeIcon;
            plotTypeSelector.TileSize = ScaleToCurrentDpi(LayoutConstants.ChartPlotTypeIconSize);
            plotTypeSelector.ItemSelectionChanged += OnChartPlotTypeChanged;
            plotTypeSelector.MouseDoubleClick += OnChartPlotTypeMouseDoubleClick;
            return plotTypeSelector;
        }

        /// <summary>
        /// Every group is made collapsible, and all groups after the first also start collapsed.
        /// For example, with three groups, group 0 stays open and groups 1 and 2 start closed.
        /// </summary>
        private void SetGroupsCollapsible()
        {
            for (var i=0; i < _plotTypeSelector.Groups.Count;i++)
            {
                var state = PlotTypeSelector.GroupState.Collapsible;
                if (i > 0)
                    state |= PlotTypeSelector.GroupState.Collapsed;

                _plotTypeSelector.SetGroupState(i, state);
            }
        }
        /// <summary>
        /// ItemSelectionChanged also fires on deselection, so the handler reads the current
        /// SelectedItems. It stores the first selected item's template type, or null when nothing
        /// is selected.
        /// </summary>
        private void OnChartPlotTypeChanged(object sender, EventArgs e)
        {
            if (_plotTypeSelector.SelectedItems.Count > 0 &&
                _plotTypeSelector.SelectedItems[0].Tag is DvChartTemplateType type)
                _viewModel.SelectedPlotType = type;
            else
                _viewModel.SelectedPlotType = null;
        }

        /// <summary>
        /// Only a left double-click counts. It reapplies the current selection to the model and
        /// then runs the go-next command; with no command, it just selects.
        /// </summary>
        private void OnChartPlotTypeMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OnChartPlotTypeChanged(sender, e);
                _goNextCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Lists the model's queries by their DataSetName and preselects the first one when there
        /// is any. An empty query list leaves nothing selected.
        /// </summary>
        private ComboBox CreateQuerySelector()
        {
            var comboBox = DesignControlFactory.ComboBox(false, false);
            comboBox.Items.AddRange(_viewModel.Queries.Cast<object>().ToArray());
            comboBox.DisplayMember = "DataSetName";
            if (comboBox.Items.Count > 0)
                comboBox.SelectedIndex = 0;
            return comboBox;
        }
    }
}

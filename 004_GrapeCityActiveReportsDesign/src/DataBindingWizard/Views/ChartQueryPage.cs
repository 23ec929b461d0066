/*
 * Chart query page with a query combo box two-way bound to SelectedQuery and a grouped large-icon
 * list of plot types taken from the view model's static Groups. Selecting an item writes its
 * template type to SelectedPlotType, and a left double-click also runs the go-next command. The
 * constructor's order matters: InitializeComponent creates the selectors that BindToModel and
 * SetGroupsCollapsible use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.DataSetFieldsMapProvider;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using ComboBox = System.Windows.Forms.ComboBox;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class ChartQueryPage : DataWizardPanel
	{
		private readonly ChartQueryViewModel _viewModel;
		private readonly IAsyncCommand _goNextCommand;
		private CollapsibleListView _plotTypeSelector;
		private ComboBox _querySelector;

		public ChartQueryPage(ChartQueryViewModel viewModel, IAsyncCommand goNextCommand, DataWizardUiFactory ui) : base(ui)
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
			// The adapter maps the combo box's selected item to and from a DataSetDescriptor.
			Bindings.Add(_querySelector.TwoWayBind(_viewModel, m => m.SelectedQuery, (vm, value) => vm.SelectedQuery = value, new ComboBoxValueAdapter<DataSetDescriptor>(_querySelector)));
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);
			var title = DataWizardUiFactory.Header(DataBindingWizardResources.ChartQueryTitle);
			title.Margin = Padding.Empty;
			_querySelector = CreateQuerySelector();
			_querySelector.Name = "DefaultFocus";
			_plotTypeSelector = CreatePlotTypeSelector();
			var editors = DataWizardUiFactory.TableLayoutEditors(new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnFill() },
				new[]
				{
					new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.QueryCaption, l => l.Padding = Padding.Empty), _querySelector },
					new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.PlotType, l => l.Padding = Padding.Empty), _plotTypeSelector }
				});
			editors.Dock = DockStyle.Fill;
			var layout = DataWizardUiFactory.VStack(new Control[] { title, editors });
			layout.Dock = DockStyle.Fill;
			this.Controls.Add(layout);
			this.ResumeLayout();
		}

		private Size ScaleToCurrentDpi(Size size)
		{
			// The factor is horizontal DPI over 96, so at 144 DPI a 48 by 48 size becomes 72 by
			// 72; results are rounded with Convert.ToInt32.
			var currentScale = CreateGraphics().DpiX / 96F;
			return new Size(Convert.ToInt32(size.Width * currentScale), Convert.ToInt32(size.Height * currentScale));
		}

		private CollapsibleListView CreatePlotTypeSelector()
		{
			var selector = new CollapsibleListView();
			selector.LabelWrap = false;
			var images = new ImageList
			{
				ColorDepth = ColorDepth.Depth32Bit,
				ImageSize = ScaleToCurrentDpi(ViewSettings.ChartPlotTypeIconSize),
				TransparentColor = Color.Transparent,
			};
			for (int i = 0; i < ChartQueryViewModel.Groups.Length; i++)
			{
				var group = ChartQueryViewModel.Groups[i];
				var g = new ListViewGroup(group.Name);
				selector.Groups.Add(g);
				foreach (var type in group.PlotTypes)
				{
					var bitmap = ChartIconResolver.ResolveChartIcon(type.Type);
					images.Images.Add(type.Name, bitmap);
					// The image index is the entry just added, and Tag keeps the template type
					// that OnChartPlotTypeChanged reads back.
					var item = new ListViewItem(type.Name, images.Images.Count - 1) { Group = g, Tag = type.Type };
					var li = selector.Items.Add(item);
					li.Group = g;
				}
			}
			selector.LargeImageList = images;
			selector.MultiSelect = false;
			selector.Margin = new Padding(1);
			selector.Scrollable = true;
			selector.View = System.Windows.Forms.View.LargeIcon;
			selector.TileSize = ScaleToCurrentDpi(ViewSettings.ChartPlotTypeIconSize);
			selector.ItemSelectionChanged += OnChartPlotTypeChanged;
			selector.MouseDoubleClick += OnChartPlotTypeMouseDoubleClick;
			return selector;
		}

		private void SetGroupsCollapsible()
		{
			for (int i = 0; i < _plotTypeSelector.Groups.Count; i++)
			{
				CollapsibleListView.GroupState groupState = CollapsibleListView.GroupState.Collapsible;
				// Every group can be collapsed, but only the first starts expanded.
				if (i > 0)
				{
					groupState |= CollapsibleListView.GroupState.Collapsed;
				}
				_plotTypeSelector.SetGroupState(i, groupState);
			}
		}

		private void OnChartPlotTypeChanged(object sender, EventArgs e)
		{
			// ItemSelectionChanged also fires on deselection, so the else branch clears the
			// model's plot type.
			if (_plotTypeSelector.SelectedItems.Count > 0 && _plotTypeSelector.SelectedItems[0].Tag is DvChartTemplateType type)
				_viewModel.SelectedPlotType = type;
			else
				_viewModel.SelectedPlotType = null;
		}

		private void OnChartPlotTypeMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Re-reading the selection ensures the model holds the double-clicked type before
				// Next runs.
				OnChartPlotTypeChanged(sender, e);
				_goNextCommand?.Execute(null);
			}
		}

		private ComboBox CreateQuerySelector()
		{
			var selector = DataWizardUiFactory.ComboBox();
			selector.Items.AddRange(_viewModel.Queries);
			selector.DisplayMember = nameof(DataSetDescriptor.DataSetName);
			// The first query is preselected when any exist; an empty list leaves nothing
			// selected.
			if (selector.Items.Count > 0)
			{
				selector.SelectedIndex = 0;
			}
			return selector;
		}
	}
}

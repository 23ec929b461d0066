/*
 * Builds the WinForms pages of a data binding wizard: tiles for picking a data region type, a
 * chart page for choosing a query and plot type, a chart groupings page, and a field checklist
 * with a "select all" entry. Each page takes a view model and a ControlFactory and builds its
 * controls in InitializeComponent. BindToModel then clears any earlier bindings and subscribes
 * controls to view model properties, so model changes redraw the UI. User actions flow back
 * through view model commands (Select, Next, the go-next command) or property setters.
 */
using DesignMetrics = GrapeCity.ActiveReports.Design.Win.Internal.LayoutConstants;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// A focusable tile showing one data region option's caption, description and image. A click
	/// anywhere on it selects the option, and a double click also runs the option's Next command.
	/// </summary>
	internal class DataRegionTile : Control
	{
		private readonly ControlFactory _ui;
		private readonly DataRegionOption _viewModel;
		/// <summary>
		/// Subscriptions returned by Bind; they are disposed on every rebind and when the tile is
		/// disposed.
		/// </summary>
		private readonly List<IDisposable> bindings = new List<IDisposable>();
		private readonly Color _focusBorderColor = SystemColors.ControlDark;
		private readonly Color _hoverColor = SystemColors.Control;

		internal DataRegionTile(DataRegionOption viewModel, ControlFactory ui)
		{
			_ui = ui;
			_viewModel = viewModel;
			AccessibleName = _viewModel.DataRegionType.ToString();
			InitializeComponent();
			BindToModel();
		}

		/// <summary>
		/// Click, hover and double-click handlers go on the content panel and its direct children
		/// only, so deeper descendants do not forward those events.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = new Padding(3);
			DoubleBuffered = true;
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;

			var contentLayout = ControlFactory.WideClickablePanelWithIcon(_viewModel.Caption, _viewModel.Description, _viewModel.Image);
			Controls.Add(contentLayout);
			SetChildrenHandlers(contentLayout);
			foreach (Control childControl in contentLayout.Controls)
			{
				SetChildrenHandlers(childControl);
			}

			ResumeLayout(true);
		}

		/// <summary>
		/// Navigation keys only trigger a repaint here; whether a key counts as input is still
		/// decided by the base class.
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
		/// The border follows the model's Selected flag rather than keyboard focus, so the chosen
		/// tile stays outlined after focus moves elsewhere.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (_viewModel.Selected)
			{
				using (var pen = new Pen(_focusBorderColor, 2f) { DashStyle = DashStyle.Solid })
				{
					e.Graphics.DrawRectangle(pen, ClientRectangle);
				}
			}
		}

		private void SetChildrenHandlers(Control childControl)
		{
			childControl.Click += ChildOnClick;
			// Forwarding child enter and leave events lets the hover color apply while the pointer
			// is over the tile's inner controls.
			childControl.MouseEnter += (s, e) => { OnMouseEnter(e); };
			childControl.MouseLeave += (s, e) => { OnMouseLeave(e); };
			childControl.DoubleClick += ChildOnDoubleClick;
		}

		/// <summary>
		/// When Selected becomes true, the tile takes focus. Refresh repaints at once in either
		/// case, so the border appears or disappears immediately.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			bindings.AddRange(new[]
			{
				this.Bind(_viewModel, m => m.Selected, (item, value) =>
				{
					if (_viewModel.Selected)
					{
						item.Focus();
						item.Select();
					}

					item.Refresh();
				}),
			});
	    }

		private void ClearBindings()
		{
			// Null entries are skipped before the list is emptied.
			bindings.ForEach(d => d?.Dispose());
			bindings.Clear();
		}

		/// <summary>
		/// Selection by keyboard or tabbing also runs the model's Select command, so focus and
		/// model stay in step.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			base.Select(directed, forward);
			_viewModel.Select.Execute(null);
			Invalidate();
		}

		private void ChildOnClick(object sender, EventArgs e)
		{
			_viewModel.Select.Execute(null);
			Invalidate();
		}

		private void ChildOnDoubleClick(object sender, EventArgs e)
		{
			_viewModel.Select.Execute(null);
			// Next is optional; without it a double click only selects.
			_viewModel.Next?.Execute(null);
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			BackColor = _hoverColor;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving restores the factory's window color, not whatever BackColor the tile had
			// before.
			BackColor = _ui.Colors.Window;
			base.OnMouseLeave(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Refresh();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Refresh();
			base.OnLostFocus(e);
		}

		protected override void Dispose(bool disposing)
		{
			// The tile disposes the view model's image, so that image must not be used once the
			// tile is gone.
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
	/// Stacks one tile per data region option under a header.
	/// </summary>
	internal class DataRegionSelectionPage : PanelBase
	{
		private readonly DataRegionTypeSelector _viewModel;

		public DataRegionSelectionPage(DataRegionTypeSelector vm, ControlFactory ui) : base(ui)
		{
			_viewModel = vm;
			InitializeComponent();
			BindToModel();
		}

		public DataRegionSelectionPage(DataRegionTypeSelector vm, IServiceProvider serviceProvider) : this(vm, new ControlFactory(serviceProvider))
		{
		}

		/// <summary>
		/// Only clears bindings, since each tile binds itself to its own option.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
		}

		/// <summary>
		/// Tab indexes follow the order of ButtonsVM. The tile of the option that starts selected
		/// is named "DefaultFocus", and every other tile takes the page's Name.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);

			var tabIndex = 0;

			var controls = _viewModel.ButtonsVM.Select(dataRegionItemVm => new DataRegionTile(dataRegionItemVm, Ui) { Height = 58, Dock = DockStyle.Top, TabIndex = tabIndex++, Name = dataRegionItemVm.Selected ? "DefaultFocus" : Name }).ToArray();
			var layout = ControlFactory.VStack(controls);
			Controls.Add(layout);

			var title = ControlFactory.Header(DataBindingWizardResources.SelectDataRegionTitle);
			Controls.Add(title);

			ResumeLayout(true);
		}
	}

	internal class ChartGroupingsPage : PanelBase
	{
		public ChartGroupingsPage(ChartDataViewModel vm, ControlFactory ui) : base(ui)
		{
			InitializeComponent(vm);
		}

		/// <summary>
		/// The row index advances only when an editor is added, so rows stay contiguous. If only
		/// series are available, the series editor goes in row 1 and gets the focus name.
		/// </summary>
		private void InitializeComponent(ChartDataViewModel vm)
		{
			SuspendLayout();
			Dock = DockStyle.Fill;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);

			var layout = new TableLayoutPanel
			{
				RowCount = 3,
				ColumnCount = 1,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				Padding = Padding.Empty
			};
			layout.RowStyles.Add(ControlFactory.RowAuto());
			layout.RowStyles.Add(ControlFactory.RowAuto());
			layout.RowStyles.Add(ControlFactory.RowAuto());

			var title = ControlFactory.Header(DataBindingWizardResources.ChartDataGroupingsTitle);
			title.Margin = Padding.Empty;
			layout.Controls.Add(title, 0, 0);

			var rowIndex = 1;
			if (vm.IsCategoriesAvailable)
			{
				var page = new CategoriesEditor(vm.CategoriesViewModel, Ui)
				{
					AutoSize = true,
				};
				page.SetFocusName();
				layout.Controls.Add(page, 0, rowIndex);
				rowIndex++;
			}

			if (vm.IsSeriesAvailable)
			{
				var page = new GroupingEditor2(vm.SeriesViewModel, Ui)
				{
					AutoSize = true,
				};
				if (vm.IsCategoriesAvailable == false)
				{
					page.SetFocusName();
				}
				layout.Controls.Add(page, 0, rowIndex);
				rowIndex++;
			}
			Controls.Add(layout);
			ResumeLayout(true);
		}
	}

	/// <summary>
	/// Lets the user pick a query, which is two-way bound to SelectedQuery, and a chart plot type,
	/// which is written to SelectedPlotType. Double-clicking a plot type advances the wizard.
	/// </summary>
	internal class ChartQueryPage : PanelBase
	{
		private readonly ChartBindingModel _viewModel;
		/// <summary>
		/// May be null; a double click then only updates the selection.
		/// </summary>
		private readonly IAsyncCommand _goNextCommand;
		private PlotTypeSelector _plotTypeSelector;
		private ComboBox _querySelector;

		public ChartQueryPage(ChartBindingModel vm, IAsyncCommand goNextCommand, ControlFactory ui) : base(ui)
		{
			_viewModel = vm;
			_goNextCommand = goNextCommand;
			InitializeComponent();
			BindToModel();
			// Runs after InitializeComponent because the list view groups exist only once it has
			// been built.
			SetGroupsCollapsible();
		}

		public void BindToModel()
		{
			ClearBindings();
			Bindings.Add(_querySelector.TwoWayBind(_viewModel, m => m.SelectedQuery, (m, q) => m.SelectedQuery = q, new ComboBoxTextAdapter(_querySelector)));
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);

			var title = ControlFactory.Header(DataBindingWizardResources.ChartQueryTitle);
			title.Margin = Padding.Empty;

			_querySelector = CreateQuerySelector();
			_querySelector.Name = "DefaultFocus";
			_plotTypeSelector = CreatePlotTypeSelector();

			var editors = ControlFactory.TableLayoutEditors(new[]
				{
					ControlFactory.ColumnAuto(), ControlFactory.ColumnFill(),
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.QueryCaption, a =>
					{
						a.Padding = Padding.Empty;
					}), _querySelector,
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.PlotType, a =>
					{
						a.Padding = Padding.Empty;
					}), _plotTypeSelector,
				});
			editors.Dock = DockStyle.Fill;

			var layout = ControlFactory.VStack(new Control[]
			{
				title,
				editors,
			});
			layout.Dock = DockStyle.Fill;

			Controls.Add(layout);

			ResumeLayout();
		}

		/// <summary>
		/// Scales a 96-DPI size to the screen DPI. For example, at 144 DPI the scale is 1.5, so 32
		/// by 32 becomes 48 by 48, with Convert.ToInt32 rounding to the nearest integer.
		/// </summary>
		private Size ScaleToCurrentDpi(Size size)
		{
			var scale = CreateGraphics().DpiX / 96f;

			return new Size(Convert.ToInt32(size.Width * scale), Convert.ToInt32(size.Height * scale));
		}

		private PlotTypeSelector CreatePlotTypeSelector()
		{
			var listView = new PlotTypeSelector();
			listView.LabelWrap = false;
			var imageList = new ImageList
			{
				ColorDepth = ColorDepth.Depth32Bit,
				ImageSize = ScaleToCurrentDpi(DesignMetrics.ChartPlotTypeIconSize),
				TransparentColor = Color.Transparent,
			};

			// Each chart group becomes a ListViewGroup. Each plot type's bitmap is looked up by
			// its resolved resource name, and the item's Tag holds the template type that the
			// selection handler reads.
			for (int i = 0; i < ChartBindingModel.Groups.Length; i++)
			{
				var group = ChartBindingModel.Groups[i];

				var listViewGroup = new ListViewGroup(group.Name);
				listView.Groups.Add(listViewGroup);

				foreach (var chart in group.PlotTypes)
				{
					var imageName = ChartNameResolver.ResolveChartName(chart.Type);
					var bitmap = CommonResources.ResourceManager.GetObject(imageName) as Bitmap;

					imageList.Images.Add(chart.Name, bitmap);
					// Count - 1 is the index of the bitmap added just above, which keeps the image
					// and the item paired.
					var listItem = new ListViewItem(chart.Name, imageList.Images.Count - 1)
					{
						Group = listViewGroup,
						Tag = chart.Type,
					};
					listView.Items.Add(listItem).Group = listViewGroup;
				}
			}
			listView.LargeImageList = imageList;
			listView.MultiSelect = false;
			listView.Margin = new Padding(1);
			listView.Scrollable = true;
			listView.View = System.Windows.Forms.View.LargeIcon;
			listView.TileSize = ScaleToCurrentDpi(DesignMetrics.ChartPlotTypeIconSize);

			listView.ItemSelectionChanged += OnChartPlotTypeChanged;
			listView.MouseDoubleClick += OnChartPlotTypeMouseDoubleClick;
			return listView;
		}

		/// <summary>
		/// Every group can be collapsed, and all groups except the first start collapsed.
		/// </summary>
		private void SetGroupsCollapsible()
		{
			for (int i = 0; i < _plotTypeSelector.Groups.Count; i++)
			{
				PlotTypeSelector.GroupState states = PlotTypeSelector.GroupState.Collapsible;
				if (i > 0)
				{
					states |= PlotTypeSelector.GroupState.Collapsed;
				}

				_plotTypeSelector.SetGroupState(i, states);
			}
		}

		/// <summary>
		/// ItemSelectionChanged also fires on deselection. With nothing selected, or with a Tag
		/// that is not a template type, the model's plot type becomes null.
		/// </summary>
		private  void OnChartPlotTypeChanged(object sender, EventArgs e)
		{
			if (_plotTypeSelector.SelectedItems.Count != 0
			    && _plotTypeSelector.SelectedItems[0].Tag is DvChartTemplateType chartTemplateType)
			{
				_viewModel.SelectedPlotType = chartTemplateType;
			}
			else
			{
				_viewModel.SelectedPlotType = null;
			}
		}

		/// <summary>
		/// The selection is pushed to the model before advancing, so the next step sees the
		/// double-clicked plot type.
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
		/// Preselects the first query. If there are no queries, the box stays empty.
		/// </summary>
		private ComboBox CreateQuerySelector()
		{
			var comboBox = ControlFactory.ComboBox(false, false);
			comboBox.Items.AddRange(_viewModel.Queries);
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}

			return comboBox;
		}
	}

	/// <summary>
	/// Maps a chart template type to its resource image name. For example, Line becomes
	/// "DvChartLine". The stacked funnel, pyramid, pie and doughnut types reuse the plain names,
	/// and any other type throws ArgumentException.
	/// </summary>
	internal static class ChartNameResolver
	{
		internal static string ResolveChartName(DvChartTemplateType type)
		{
			switch (type)
			{
				case DvChartTemplateType.Column:
				case DvChartTemplateType.Bar:
				case DvChartTemplateType.Line:
				case DvChartTemplateType.Area:
				case DvChartTemplateType.Bubble:
				case DvChartTemplateType.Scatter:
				case DvChartTemplateType.Gantt:
				case DvChartTemplateType.Candlestick:
				case DvChartTemplateType.HighLowClose:
				case DvChartTemplateType.HighLowOpenClose:
				case DvChartTemplateType.Spiral:
				case DvChartTemplateType.Polar:
				case DvChartTemplateType.RadarArea:
				case DvChartTemplateType.RadarBubble:
				case DvChartTemplateType.RadarScatter:
				case DvChartTemplateType.RadarLine:
				case DvChartTemplateType.RangeArea:
				case DvChartTemplateType.RangeBar:
				case DvChartTemplateType.RangeColumn:
				case DvChartTemplateType.Gauge:
					return $"DvChart{type}";
				case DvChartTemplateType.FunnelStacked:
					return $"DvChartFunnel";
				case DvChartTemplateType.PyramidStacked:
					return $"DvChartPyramid";
				case DvChartTemplateType.PieStacked:
					return $"DvChartPie";
				case DvChartTemplateType.DoughnutStacked:
					return $"DvChartDoughnut";
			}

			throw new ArgumentException(nameof(type));
		}
	}

	/// <summary>
	/// Shows the fields of the chosen data set in a checklist. Item 0 is "select all" and item k +
	/// 1 is field k, and checking items writes SelectedFields back to the model.
	/// </summary>
	internal class FieldSelectionPage : PanelBase
	{
		private readonly DataSetFieldsModel _viewModel;
		private ComboBox _querySelector;
		private CheckedListBox _checkedListBox;
		/// <summary>
		/// Cleared while the page itself sets check states, so the ItemCheck handler ignores those
		/// changes instead of recursing.
		/// </summary>
		private bool _needCheckSelectAll;
		private readonly string _title;

		public FieldSelectionPage(DataSetFieldsModel viewModel, ControlFactory ui, string title) : base(ui)
		{
			_viewModel = viewModel;
			_title = title;
			InitializeComponent();
			BindToModel();
		}

		public FieldSelectionPage(DataSetFieldsModel viewModel, IServiceProvider serviceProvider, string title) : this(viewModel, new ControlFactory(serviceProvider), title)
		{
		}

		public void BindToModel()
		{
			ClearBindings();
			// Whenever Fields changes, the list is rebuilt and the checks are restored from
			// SelectedFields.
			Bindings.Add(_checkedListBox.Bind(_viewModel, m => m.Fields, (checkList, list) =>
			{
				checkList.Items.Clear();
				if (list != null)
				{
					DrawCheckBoxes(list.Select(c => c.Name).ToArray());
				}

				SetCheckedState();
			}));
		}

		/// <summary>
		/// Matches by name with a linear scan. Names that are not in the list are skipped, and only
		/// the first match is checked.
		/// </summary>
		private void SetCheckedState()
		{
			foreach (var schemaField in _viewModel.SelectedFields)
			{
				int index = -1;
				for (int i = 0; i < _checkedListBox.Items.Count; i++)
				{
					if (schemaField.Name == (string)_checkedListBox.Items[i])
					{
						index = i;
						break;
					}
				}

				if (index > -1)
				{
					_checkedListBox.SetItemChecked(index, true);
				}
			}
		}

		/// <summary>
		/// ItemCheck fires before the item's state changes, so the new value comes from NewValue.
		/// That is why the update below gets the index and value explicitly instead of reading the
		/// item.
		/// </summary>
		private void OnCheckBoxItemChecked(object sender, ItemCheckEventArgs e)
		{
			if (_needCheckSelectAll)
			{
				var index = e.Index;
				var value = e.NewValue == CheckState.Checked;
				// Toggling item 0 sets every field to the same value, with the guard off so each
				// of those changes is ignored.
				if (index > 0)
				{
					OnFieldChecked(index, value);
				}
				else
				{
					_needCheckSelectAll = false;
					for (int i = 1; i < _checkedListBox.Items.Count; i++)
					{
						_checkedListBox.SetItemChecked(i, value);
					}

					_needCheckSelectAll = true;
				}

				// For index 0 the loop below starts at 1, so it reads the states that were just
				// applied.
				UpdateSelectedFieldsInViewModel(index, value);
			}
		}

		private void UpdateSelectedFieldsInViewModel(int checkedIndex, bool value)
		{
			var checkedItems = new List<string>(_checkedListBox.CheckedItems.Count);
			for (int i = 1; i < _checkedListBox.Items.Count; i++)
			{
				if (i == checkedIndex)
				{
					if (value == true)
					{
						checkedItems.Add((string)_checkedListBox.Items[i]);
					}
					continue;
				}

				if (_checkedListBox.GetItemChecked(i))
				{
					checkedItems.Add((string)_checkedListBox.Items[i]);
				}
			}

			// Filtering Fields keeps the model's field order rather than the checking order.
			_viewModel.SelectedFields = _viewModel.Fields.Where(c => checkedItems.Contains(c.Name)).ToList();
		}

		/// <summary>
		/// Select all should end up checked only if this item becomes checked and every other field
		/// already is. For example, with three fields of which two are checked, checking the third
		/// gives true, while unchecking any field gives false.
		/// </summary>
		private void OnFieldChecked(int index, bool value)
		{
			bool flag = value;
			if (flag)
			{
				for (int i = 1; i < _checkedListBox.Items.Count; i++)
				{
					if (i != index)
					{
						if (!_checkedListBox.GetItemChecked(i))
						{
							flag = false;
							break;
						}
					}
				}
			}

			// Writes item 0 only when its state must change, with the guard off so this does not
			// re-enter the handler.
			if (_checkedListBox.GetItemChecked(0) != flag)
			{
				_needCheckSelectAll = false;
				_checkedListBox.SetItemChecked(0, flag);
				_needCheckSelectAll = true;
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);

			_needCheckSelectAll = true;

			_checkedListBox = ControlFactory.CheckedListBox(true, true);
			_checkedListBox.ItemCheck += OnCheckBoxItemChecked;

			_querySelector = CreateQuerySelector();
			_querySelector.Name = "DefaultFocus";

			var title = ControlFactory.Header(_title);
			title.Margin = new Padding(4, 0, 0, 0);

			var editors = ControlFactory.TableLayoutEditors(new[]
			{
				ControlFactory.ColumnPercent(10), ControlFactory.ColumnFill()
			},
			new Control[] { ControlFactory.Label(DataBindingWizardResources.QueryCaption), _querySelector },
			new Control[] { ControlFactory.Label(DataBindingWizardResources.FieldsCaption), _checkedListBox });
			editors.Dock = DockStyle.Fill;

			_querySelector.Margin = new Padding(3, ControlFactory.DefaultMarginValue, 3, ControlFactory.DefaultMarginValue);

			var layout = ControlFactory.VStack(new Control[]
			{
				title, editors
			});
			layout.Dock = DockStyle.Fill;

			Controls.Add(layout);
			ResumeLayout();
		}

		/// <summary>
		/// The handler is attached before SelectedIndex is set to 0, so the first data set's fields
		/// are requested at once.
		/// </summary>
		private ComboBox CreateQuerySelector()
		{
			var comboBox = ControlFactory.ComboBox(false, false);
			if (_viewModel != null && _viewModel.DataSets != null)
			{
				comboBox.Items.AddRange(_viewModel.DataSets.ToArray());
			}

			comboBox.DisplayMember = "DataSetName";
			comboBox.SelectedValueChanged += OnSelectDataSet;
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}

			return comboBox;
		}

		private void OnSelectDataSet(object sender, EventArgs e)
		{
			if (sender is ComboBox comboBox)
			{
				// Passes the item's ToString result, not its DataSetName display member.
				_viewModel.UpdateFieldsByDataSet(comboBox.SelectedItem.ToString());
			}
		}

		/// <summary>
		/// Puts the select-all caption first, so field indexes in the list are shifted by one.
		/// </summary>
		private void DrawCheckBoxes(string[] values)
		{
			var array = new List<string>(values.Length + 1) { DataBindingWizardResources.SelectAllCheckBoxCaption };
			array.AddRange(values);
			_checkedListBox.Items.AddRange(array.ToArray());
		}
	}
}

/*
 * Lets the user manage the range value encodings of the chart's selected plot and edit the lower
 * and upper expressions of the selected one. A list box bound to those encodings sits in a control
 * group with a collection toolbar, which calls back into the move, add and delete members of the
 * sortable-collection interface. Each of these, and any change of selection, ends in
 * OnSelectedDataFieldChanged, which raises both events, rebuilds the start and end editors for the
 * new selection and re-adds all controls. ApplyProperties then drops encodings that are wholly
 * empty and may retitle the plot's Y axis.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	internal class ChartWizardRangeDataFieldGeneralEditor : ChartWizardFieldEditorBase, ISortableCollectionWithAddEditor
	{
		private ListBoxEx _dataFields;
		CollectionToolbar _fieldsCollectionToolbar;
		AssociatedControlGroup _fieldsControlGroup;
		TypedValueEditor _startFieldName;
		TypedValueEditor _endFieldName;

		/// <summary>
		/// This is the binding target for the start and end editors when no encoding is selected;
		/// both editors are then disabled.
		/// </summary>
		public string StubProperty { get; set; }

		/// <summary>
		/// The property is re-evaluated on each access, so it follows whichever plot is selected at
		/// the time, and it is null if any link in the chain is missing.
		/// </summary>
		ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;

		public ChartWizardRangeDataFieldGeneralEditor(IServiceProvider a, DvChartDesigner b) : base(a, b)
		{
			_dataFields = new ListBoxEx(ServiceProvider);
			_dataFields.BorderStyle = BorderStyle.None;
			_dataFields.IntegralHeight = false;
			_dataFields.TabIndex = 0;
			_dataFields.SelectedIndexChanged += OnSelectedDataFieldIndexChanged;
			_dataFields.DataSource = Values;
			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _dataFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;
			UpdateDataFieldEditors();
			ReInitControls();


		}

		private void ReInitControls()
		{
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_startFieldName);
				Controls.Add(_endFieldName);
				ArrangeItems();
			}
		}

		private void UpdateDataFieldEditors()
		{
			if (SelectedDataField != null)
			{
				// First throws unless the encoding has subfields keyed "lower" and "upper", so a
				// selected encoding must carry both.
				var p = ComponentProperty.Create(SelectedDataField.Subfields.First(a => a.Key == "lower"),
					ExpressionPropertyName);
				_startFieldName = new TypedValueEditor(
				 ServiceProvider,
				 LayoutStyle.LabelAbove,
				 Resources.DvChartSmartPanel.ChartWizardFieldStartLabel,
				 p);

				p = ComponentProperty.Create(SelectedDataField.Subfields.First(a => a.Key == "upper"),
					ExpressionPropertyName);
				_endFieldName = new TypedValueEditor(
				 ServiceProvider,
				 LayoutStyle.LabelAbove,
				 Resources.DvChartSmartPanel.ChartWizardFieldEndLabel,
				 p);
			}
			else
			{
				var p = ComponentProperty.Create(this, nameof(StubProperty));
				_startFieldName = new TypedValueEditor(
				 ServiceProvider,
				 LayoutStyle.LabelAbove,
				 Resources.DvChartSmartPanel.ChartWizardFieldStartLabel,
				 p);
				_startFieldName.Enabled = false;

				p = ComponentProperty.Create(this, nameof(StubProperty));
				_endFieldName = new TypedValueEditor(
							ServiceProvider,
							LayoutStyle.LabelAbove,
							Resources.DvChartSmartPanel.ChartWizardFieldEndLabel,
							p);
				_endFieldName.Enabled = false;
			}
		}

		public event EventHandler SelectedDataFieldChanged;

		void OnSelectedDataFieldIndexChanged(object a, EventArgs b)
		{
			OnSelectedDataFieldChanged();
		}

		private void OnSelectedDataFieldChanged()
		{
			if (SelectedDataFieldChanged != null)
			{
				SelectedDataFieldChanged(this, EventArgs.Empty);
			}

			OnItemChanged();
			UpdateDataFieldEditors();
			// The editors are new objects each time, so the controls must be cleared and re-added
			// for them to show.
			ReInitControls();
		}

		public void RefreshDataSource()
		{
			_dataFields.BeginUpdate();
			_dataFields.DataSource = Values;
			_dataFields.EndUpdate();
		}

		private void OnItemChanged()
		{
			if (ItemChanged != null)
			{
				ItemChanged(this, EventArgs.Empty);
			}
		}

		private void ArrangeItems()
		{
			if (_fieldsControlGroup != null)
			{
				var gutter = LayoutUtils.GetGutter(ControlRendering, _startFieldName, _endFieldName);
				// With Width 400 and a gutter of 10, each editor is 200 - 5 = 195 wide, and the
				// end editor starts at 195 + 10 = 205.
				var halfWidth = Width / 2 - (gutter / 2);

				_fieldsControlGroup.Top = 0;
				_fieldsControlGroup.Width = Width;
				// Heights come from each control's desired size, and the panel height ends at the
				// start editor's bottom.
				_fieldsControlGroup.Height = _fieldsControlGroup.GetDesiredSize(Size).Height;
				_startFieldName.Top = _fieldsControlGroup.Bottom;
				_startFieldName.Width = halfWidth;
				_startFieldName.Height = _startFieldName.GetDesiredSize(Size).Height;
				_endFieldName.Top = _startFieldName.Top;
				_endFieldName.Left = halfWidth + gutter;
				_endFieldName.Width = halfWidth;
				_endFieldName.Height = _endFieldName.GetDesiredSize(Size).Height;
				Height = _startFieldName.Bottom;
			}
		}

		protected override void OnResize(EventArgs a)
		{
			base.OnResize(a);
			ArrangeItems();
		}


		public ValueAggregateEncodingDesigner SelectedDataField
		{
			get
			{
				var i = _dataFields.SelectedIndex;
				// With 3 encodings, index 3 gives null and index -1 (nothing selected) falls back
				// to the first encoding, so the editors still show something.
				if (Values == null || Values.Count == 0 || i >= Values.Count)
				{
					return null;
				}
				if (i == -1 && Values.Count > 0)
				{
					return Values[0];
				}
				return Values[i];
			}
		}


		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}

			var index = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var item = Values[_dataFields.SelectedIndex];
				Values.MoveUpWithNotify(item, index);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
			{
				return;
			}

			var index = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var item = Values[_dataFields.SelectedIndex];
				Values.MoveDownWithNotify(item, index);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get
			{
				return _dataFields.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				// With 3 items, index 1 can move down but index 2, the last, cannot.
				return _dataFields.SelectedIndex >= 0 && _dataFields.SelectedIndex < _dataFields.Items.Count - 1;
			}
		}


		public void AddItem()
		{
			_dataFields.BeginUpdate();
			try
			{
				ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, PageReportModel.DV.AggregateType.None);
				// The new encoding is selected as the last list entry.
				_dataFields.SelectedIndex = _dataFields.Items.Count - 1;

				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete || _dataFields.SelectedIndex < 0)
			{
				return;
			}

			var index = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var item = Values[index];
				Values.RemoveWithNotify(item);
				// Selection stays at the same position or moves to the new last entry: deleting
				// index 2 of 3 selects index 1, deleting index 0 of 3 selects the next item at
				// index 0, and deleting the only item selects -1.
				if (_dataFields.Items.Count > 0 && index >= _dataFields.Items.Count)
				{
					_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				}
				else
				{
					_dataFields.SelectedIndex = _dataFields.Items.Count == 0 ? -1 : index;
				}
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			get
			{
				return Values.Count > 0;
			}
		}


		public ICollection GetEntries()
		{
			return Values;
		}

		public event EventHandler ItemChanged;

		public override void ApplyProperties()
		{
			// If every subfield of every encoding has an empty expression, all encodings are
			// dropped, which leaves Count at 0 and skips the retitle below.
			if (Values.All(a => a.Subfields.All(b => b.Expression == ExpressionInfo.EmptyString)))
			{
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}

			if (Values.Count == 1)
			{
				var v = Values[0];
				if (v.Subfields.Count > 1)
				{
					var p = v.Subfields.First(a => a.Key == "lower");
					var p2 = v.Subfields.First(a => a.Key == "upper");
					var t = p.Component.Value.Value.GetDisplayName();
					var t2 = p2.Component.Value.Value.GetDisplayName();
					// The title needs both display names, so a blank bound skips it.
					if (string.IsNullOrWhiteSpace(t) || string.IsNullOrWhiteSpace(t2))
					{
						return;
					}

					var axis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					// Only a Y axis serving the selected plot whose title is still "Value" is
					// renamed; for example, bounds shown as Low and High give "Low-High". Any
					// other title is kept.
					if (axis != null && axis.Title == "Value")
					{
						axis.Title = ExpressionInfo.FromString(t + "-" + t2);
					}
				}
			}
		}

		protected override void Dispose(bool a)
		{
			// Dropping subscribers and the list handler stops the disposed editor from being
			// called back or holding listeners.
			SelectedDataFieldChanged = null;
			_dataFields.SelectedIndexChanged -= OnSelectedDataFieldIndexChanged;
			base.Dispose(a);
		}
	}
}

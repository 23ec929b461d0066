/*
 * Builds the chart smart-panel section that edits one series: its chart type and subtype, its
 * value axis, its tooltip, and the data value expressions the chart type needs. The chart type and
 * subtype come from the chart designer's shadow properties, not from the series itself. The value
 * editors are rebuilt when a different series is assigned, when visibility changes, or when
 * RefreshUIControls finds that the type pair differs from the last rebuild. Each value editor
 * carries its index in Tag, and that index selects a slot in DataValues on the series' first data
 * point; the point and the slot are created on the first write. The helper types wrap a labelled
 * expression for property editing and expose the chart's 3D settings as a composite property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Owns a fixed heading, type and axis combo boxes that are reused, and a set of
	/// TypedValueEditor children that is recreated on every rebuild.
	/// </summary>
	internal class ChartSeriesValuesEditControl : DesignerActionContainer
	{
		private readonly ChartDesigner chartDesigner;

		// Control elements
		private ChildPanelHeadingLabel lblValues;

		/// <summary>
		/// Series being edited; assigning it through CurrentSeries triggers a full rebuild and
		/// refill.
		/// </summary>
		private DesignChartSeries _currentSeries;
		/// <summary>
		/// Type and subtype captured at the last rebuild, so RefreshUIControls can skip rebuilding
		/// when neither has changed.
		/// </summary>
		private ChartType _prevChartType;
		private ChartSubtype _prevChartSubtype;
		private TypedValueEditor _editorTooltip;
		private LabelEx _labelType;
		private ComboBoxEx _comboboxType;
		private LabelEx _labelValueAxisName;
		private ComboBoxEx _comboboxValueAxisName;

		/// <summary>
		/// Data source of the type combo box, and the list FillControls searches to match the
		/// series' current type and subtype.
		/// </summary>
		private ChartTypeRecord[] _typeRecords;

		public ChartSeriesValuesEditControl( ChartDesigner chartDesigner)
			: base(chartDesigner.ReportItem.Site)
		{
			if (chartDesigner == null)
				throw new ArgumentNullException("chartDesigner");
			this.chartDesigner = chartDesigner;

			InitializeComponent();

			// CurrentSeries is still null here, so FillControls returns at once; the combo boxes
			// are filled later, once a series is assigned.
			FillControls(CurrentSeries);

			VisibleChanged += OnVisibleChanged;
		}

		/// <summary>
		/// Runs on both show and hide, so the editors are rebuilt from current model values each
		/// time the panel reappears.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			ReInitializeUIControls();
			FillControls(CurrentSeries);
		}

		/// <summary>
		/// Only the heading label is added here; the type and axis controls are created but first
		/// added by ReInitializeUIControls. _typeRecords is assigned here, before FillControls
		/// reads it.
		/// </summary>
		private void InitializeComponent()
		{
			_labelType = new LabelEx(ServiceProvider)
			{
				Text = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.ChartTypeLabel,
				TextAlign = System.Drawing.ContentAlignment.BottomLeft
			};
			_comboboxType = new ComboBoxEx(ServiceProvider)
			{
				DataSource = _typeRecords = GetTypeRecords(),
				DisplayMember = "Name",
				DropDownStyle = ComboBoxStyle.DropDownList
			};
			_comboboxType.SelectedIndexChanged += ComboboxTypeOnSelectedIndexChanged;

			_labelValueAxisName = new LabelEx(ServiceProvider)
			{
				Text = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.YAxisLabel,
				TextAlign = System.Drawing.ContentAlignment.BottomLeft
			};
			_comboboxValueAxisName = new ComboBoxEx(ServiceProvider)
			{
				DropDownStyle = ComboBoxStyle.DropDownList
			};
			_comboboxValueAxisName.SelectedIndexChanged += ComboboxValueAxisNameOnSelectedIndexChanged;

			lblValues = new ChildPanelHeadingLabel(ServiceProvider);
			SuspendLayout();
			lblValues.Dock = DockStyle.Top;
			lblValues.TabIndex = 0;
			lblValues.Text = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.Values;
			Controls.Add(lblValues);

			Size = new System.Drawing.Size(384, 120);
			ResumeLayout(false);
		}

		private void ComboboxTypeOnSelectedIndexChanged(object sender, EventArgs e)
		{
			// The cast yields null when nothing is selected, so a cleared selection leaves the
			// series unchanged.
			var record = _comboboxType.SelectedItem as ChartTypeRecord;
			if (record != null)
			{
				CurrentSeries.ChartType = record.Type;
				CurrentSeries.ChartSubtype = record.Subtype;
			}
		}

		private void ComboboxValueAxisNameOnSelectedIndexChanged(object sender, EventArgs e)
		{
			// FillControls sets the index to -1 when no axis matches, and this guard stops that
			// from writing a name.
			if (_comboboxValueAxisName.SelectedIndex > -1)
			{
				CurrentSeries.ValueAxisName = (string)_comboboxValueAxisName.Items[_comboboxValueAxisName.SelectedIndex];
			}
		}

		private void FillControls(DesignChartSeries series)
		{
			var chartSeries = series;
			if (chartSeries == null) return;

			// Fill drop-down-listboxes
			_comboboxValueAxisName.Items.Clear();
			// Clearing the selection and text as well as the items makes sure no stale axis name
			// stays visible.
			_comboboxValueAxisName.SelectedItem = null;
			_comboboxValueAxisName.Text = null;
			// Stays -1 when no axis name matches the series. If axis names repeat, the last
			// matching one is selected.
			var sel = -1;
			// Y-Axis
			foreach (var va in chartDesigner.ReportItem.ChartValueAxes)
			{
				_comboboxValueAxisName.Items.Add(va.Axis.Name);
				if (va.Axis.Name == chartSeries.ValueAxisName)
				{
					sel = _comboboxValueAxisName.Items.Count - 1;
				}
			}
			_comboboxValueAxisName.SelectedIndex = sel;

			// Series whose type is not in the supported list, for example Bar, get no record. Both
			// combo boxes are then disabled so they cannot overwrite that type.
			var record = _typeRecords.FirstOrDefault(by =>
				chartSeries.ChartType == by.Type && chartSeries.ChartSubtype == by.Subtype);
			_comboboxType.SelectedItem = record;
			_comboboxType.Enabled = record != null;
			_comboboxValueAxisName.Enabled = record != null;
		}

		/// <summary>
		/// Limits the type combo box to these three types; GetTypeRecords expands each type into
		/// one entry per subtype.
		/// </summary>
		private static IEnumerable<ChartType> GetSupportedTypes()
		{
			return new[] { ChartType.Column, ChartType.Area, ChartType.Line };
		}

		/// <summary>
		/// DotPlot and any type without its own case fall through to Plain only.
		/// </summary>
		private static IEnumerable<ChartSubtype> GetSupportedSubtypes(ChartType type)
		{
			switch (type)
			{
				case ChartType.Area:
					return new[] { ChartSubtype.Plain, ChartSubtype.Stacked, ChartSubtype.PercentStacked };
				case ChartType.Bar:
					return new[] { ChartSubtype.Plain, ChartSubtype.Stacked, ChartSubtype.PercentStacked };
				case ChartType.Bubble:
					return new[] { ChartSubtype.Plain };
				case ChartType.Column:
					return new[] { ChartSubtype.Plain, ChartSubtype.Stacked, ChartSubtype.PercentStacked };
				case ChartType.Doughnut:
					return new[] { ChartSubtype.Plain, ChartSubtype.Exploded };
				case ChartType.Funnel:
					return new[] { ChartSubtype.Plain };
				case ChartType.Gantt:
					return new[] { ChartSubtype.Plain };
				case ChartType.Kagi:
					return new[] { ChartSubtype.Plain };
				case ChartType.Line:
					return new[] { ChartSubtype.Plain, ChartSubtype.Smooth };
				case ChartType.Pie:
					return new[] { ChartSubtype.Plain, ChartSubtype.Exploded };
				case ChartType.PointAndFigure:
					return new[] { ChartSubtype.Plain };
				case ChartType.Pyramid:
					return new[] { ChartSubtype.Plain };
				case ChartType.Renko:
					return new[] { ChartSubtype.Plain };
				case ChartType.Scatter:
					return new[] { ChartSubtype.Plain, ChartSubtype.Line, ChartSubtype.SmoothLine };
				case ChartType.Stock:
					return new[] { ChartSubtype.HighLowClose, ChartSubtype.OpenHighLowClose, ChartSubtype.Candlestick };
				case ChartType.ThreeLineBreak:
					return new[] { ChartSubtype.Plain };
				case ChartType.DotPlot:
					break;
				default:
					break;
			}

			return new[] { ChartSubtype.Plain };
		}

		private static ChartTypeRecord[] GetTypeRecords()
		{
			// Cross product of types and subtypes: Column gives 3, Area gives 3 and Line gives 2,
			// so the list holds 8 records in that order.
			return (from type in GetSupportedTypes()
					from subtype in GetSupportedSubtypes(type)
					select new ChartTypeRecord
					{
						Type = type,
						Subtype = subtype,
						Name = AdvancedChartGalleryButtonCaptionHelper.GetItemCaption(type) + " " + AdvancedChartGalleryButtonCaptionHelper.GetCaption(type, subtype)
					}).ToArray();
		}

		public DesignChartSeries CurrentSeries
		{
			get { return _currentSeries; }
			set
			{
				// Assigning the same instance again does not rebuild the editors.
				if (ReferenceEquals(_currentSeries, value))
					return;
				_currentSeries = value;
				OnCurrentSeriesChanged();
			}
		}

		private DesignStaticMember _currentDesignStaticMember;
		public DesignStaticMember CurrentDesignStaticMember
		{
			get { return _currentDesignStaticMember; }
			// Setting this does not rebuild; the label editor appears or disappears only at the
			// next rebuild.
			set
			{
				if (ReferenceEquals(_currentDesignStaticMember, value))
					return;
				_currentDesignStaticMember = value;
			}
		}
		void OnCurrentSeriesChanged()
		{
			ReInitializeUIControls();
			FillControls(CurrentSeries);
		}

		/// <summary>
		/// Only rebuilds when the chart type or subtype changed since the last rebuild; the combo
		/// boxes are not refilled here.
		/// </summary>
		public void RefreshUIControls()
		{
			ChartType type = ChartType;
			ChartSubtype subType = ChartSubtype;
			if (type != _prevChartType || subType != _prevChartSubtype)
			{
				ReInitializeUIControls();
			}
		}

		void OnDataValueControlChangedHandler(object sender, EventArgs e)
		{
			var editor = sender as TypedValueEditor;
			if (editor == null)
				return;

			// Only editors created for data values carry an int Tag, which is their index in
			// DataValues.
			if (!(editor.Tag is int))
				return;

			int index = (int)editor.Tag;

			SetDataValueExpression(index, editor.ValueAsExpression);
		}

		private void ReInitializeUIControls()
		{
			// The value editors are bound through the report item's site, while the tooltip editor
			// below uses this control's ServiceProvider.
			var site = chartDesigner.ReportItem.Site;

			using (new SuspendLayoutTransaction(this, true))
			{

				// The type and axis controls are kept across rebuilds and only detached here.
				// Removing them first means the value-editor sweep below never disposes them, and
				// re-adding them last keeps them after the value editors in the docked order. The
				// tooltip editor is recreated, so the sweep disposes it with the value editors.
				Controls.Remove(_labelType);
				Controls.Remove(_comboboxType);
				Controls.Remove(_labelValueAxisName);
				Controls.Remove(_comboboxValueAxisName);

				// First of all remove old child controls - value controls.
				List<TypedValueEditor> removeControls = new List<TypedValueEditor>(Controls.Count);
				// Candidates are gathered first because disposing a control removes it from
				// Controls, which would break enumeration of that collection.
				foreach (var ctrl in Controls)
				{
					var dataCtrl = ctrl as TypedValueEditor;
					if (dataCtrl != null)
						removeControls.Add(dataCtrl);
				}
				while (removeControls.Count > 0)
				{
					var ctrl = removeControls[0];
					removeControls.RemoveAt(0);
					ctrl.Dispose();
				}

				// With no series, only the heading remains; the type and axis controls stay
				// detached until the next rebuild with a series.
				if (CurrentSeries == null)
					return;

				DesignStaticMember member = CurrentDesignStaticMember;
				if (member != null)
				{
					// Edits the static member's Label property; its changes are written back by
					// staticSeriesLabelEditor_ValueChanged.
					TypedValueEditor staticSeriesLabelEditor = new TypedValueEditor(site,
						LayoutStyle.LabelAbove,
						CommonSmartPanel.ValuesSeriesLabelLabel,
						member,
						"Label");
					staticSeriesLabelEditor.ValueChanged += staticSeriesLabelEditor_ValueChanged;
					Controls.Add(staticSeriesLabelEditor);
				}
				// Reading the configuration never creates data points, so opening the panel leaves
				// the model unchanged.
				var config = GetValueConfiguration();
				for (int i = 0; i < config.Count; ++i)
				{
					var ci = config[i];
					// Tag i is the DataValues index that OnDataValueControlChangedHandler later
					// passes to SetDataValueExpression.
					var staticDataValueEditor = new TypedValueEditor(site,
						LayoutStyle.LabelAbove,
						ci.Label,
						ci,
						"Value")
					{
						Tag = i
					};
					staticDataValueEditor.ValueChanged += OnDataValueControlChangedHandler;
					Controls.Add(staticDataValueEditor);
				}

				_editorTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					CommonSmartPanel.ToolTip, _currentSeries, "ToolTip");

				// Snapshot taken after the editors are built from this type pair, matching what
				// RefreshUIControls compares against.
				_prevChartType = ChartType;
				_prevChartSubtype = ChartSubtype;

				Controls.Add(_editorTooltip);

				Controls.Add(_labelType);
				Controls.Add(_comboboxType);
				Controls.Add(_labelValueAxisName);
				Controls.Add(_comboboxValueAxisName);
			}
		}

		private void staticSeriesLabelEditor_ValueChanged(object sender, EventArgs e)
		{
			TypedValueEditor editor = (TypedValueEditor)sender;
			CurrentDesignStaticMember.SetValue("Label", editor.Value, true);
		}

		private void SetDataValueExpression(int index, ExpressionInfo valueExpr)
		{
			// Creates the first data point and pads DataValues when needed, so the write always
			// has a slot.
			DesignDataValue dataValue = GetDataValue(index, true);
			if (dataValue == null)
				return;

			dataValue.SetValue("Value", valueExpr, true);
		}

		private ExpressionInfo GetDataValueExpression(int index)
		{
			// Read-only lookup: a missing point or slot, or a value that is not an ExpressionInfo,
			// gives an empty Integer expression.
			DesignDataValue dataValue = GetDataValue(index, false);
			if (dataValue != null)
			{
				if (dataValue.GetValue("Value") is ExpressionInfo)
				{
					return (ExpressionInfo)dataValue.GetValue("Value");
				}
			}
			return ExpressionInfo.Parse("", ExpressionResultType.Integer);
		}

		private DesignDataValue GetDataValue(int index, bool createIfNotFound)
		{
			DesignDataValue dataValue = null;

			DesignDataPoint dataPoint = GetDataPoint(createIfNotFound);
			if (dataPoint != null)
			{

				// Only slots that already exist are read. A missing index is padded with empty
				// values, so a write to index 2 on an empty point lands at index 2.
				if (dataPoint.DataValues.Count > index)
				{
					dataValue = dataPoint.DataValues[index];
				}
				if (dataValue == null && createIfNotFound)
				{
					// Padding example: with one existing value and index 3, values are added at 1,
					// 2 and 3, each with an empty Variant expression.
					while (dataPoint.DataValues.Count <= index)
					{
						DataValue newDataValue = new DataValue();
						newDataValue.Value = ExpressionInfo.Parse("", ExpressionResultType.Variant);
						dataPoint.DataValues.Add(newDataValue);
					}
					dataValue = dataPoint.DataValues[index];
				}
			}

			return dataValue;
		}

		/// <summary>
		/// Only the first data point of the series is used; a new DataPoint is added when the
		/// collection is empty.
		/// </summary>
		private DesignDataPoint GetDataPoint(bool createIfNotFound)
		{
			DesignDataPoint dataPoint = null;
			if (CurrentSeries != null)
			{
				DesignDataPointCollection dataPointCollection = CurrentSeries.GetValue("DataPoints") as DesignDataPointCollection;
				// A series without a DataPointCollection yields null even when creation is
				// requested.
				if (dataPointCollection == null)
					return null;

				if (dataPointCollection.Count > 0)
				{
					dataPoint = dataPointCollection[0];
				}
				if (dataPoint == null && createIfNotFound)
				{
					dataPointCollection.Add(new DataPoint());
					if (dataPointCollection.Count > 0)
						dataPoint = dataPointCollection[0];
				}
			}
			return dataPoint;
		}

		/// <summary>
		/// Picks the value slots by chart type; each editor label maps to a fixed DataValues index.
		/// </summary>
		private SeriesValueInfoCollection GetValueConfiguration()
		{
			var values = new List<SeriesValueInfo>();

			switch (ChartType)
			{
				case ChartType.Scatter:
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.X, GetDataValueExpression(0)));
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.Y, GetDataValueExpression(1)));
					break;
				case ChartType.Bubble:
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.X, GetDataValueExpression(0)));
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.Y, GetDataValueExpression(1)));
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.Size, GetDataValueExpression(2)));
					break;
				case ChartType.Stock:
					if (ChartSubtype == ChartSubtype.HighLowClose)
					{
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.High, GetDataValueExpression(0)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Low, GetDataValueExpression(1)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Close, GetDataValueExpression(2)));
					}
					else if (ChartSubtype == ChartSubtype.OpenHighLowClose)
					{
						// For OpenHighLowClose and Candlestick, slot 0 is Low and slot 1 is High,
						// while HighLowClose puts High at 0. The same index therefore means
						// different values across subtypes.
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Low, GetDataValueExpression(0)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.High, GetDataValueExpression(1)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Open, GetDataValueExpression(2)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Close, GetDataValueExpression(3)));
					}
					else if (ChartSubtype == ChartSubtype.Candlestick)
					{
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Low, GetDataValueExpression(0)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.High, GetDataValueExpression(1)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Open, GetDataValueExpression(2)));
						values.Add(new SeriesValueInfo(ChartDataSmartPanel.Close, GetDataValueExpression(3)));
					}
					// Any other Stock subtype adds nothing, so no value editors are shown.
					break;
				case ChartType.Gantt:
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.X, GetDataValueExpression(0)));
					values.Add(new SeriesValueInfo(ChartDataSmartPanel.Y, GetDataValueExpression(1)));
					break;
				case ChartType.Area:
				case ChartType.Bar:
				case ChartType.Column:
				case ChartType.Doughnut:
				case ChartType.Funnel:
				case ChartType.Kagi:
				case ChartType.Line:
				case ChartType.Pie:
				case ChartType.PointAndFigure:
				case ChartType.Pyramid:
				case ChartType.Renko:
				case ChartType.ThreeLineBreak:
				case ChartType.DotPlot:
				default:
					values.Add(new SeriesValueInfo(CommonSmartPanel.ValueLabel, GetDataValueExpression(0)));
					break;
			}

			return new SeriesValueInfoCollection(values.ToArray());
		}

		private ChartType ChartType
		{
			// Reads the type from the chart report item's shadow property, not from CurrentSeries.
			get { return (ChartType)chartDesigner.ShadowProperties["Type"].GetValue(chartDesigner.ReportItem); }
		}

		private ChartSubtype ChartSubtype
		{
			get { return (ChartSubtype)chartDesigner.ShadowProperties["Subtype"].GetValue(chartDesigner.ReportItem); }
		}

		/// <summary>
		/// Combo box item; ToString returns Name, so the display text matches DisplayMember.
		/// </summary>
		private class ChartTypeRecord
		{
			public string Name { get; set; }
			public ChartType Type { get; set; }
			public ChartSubtype Subtype { get; set; }

			public override string ToString()
			{
				return Name;
			}
		}
	}

	/// <summary>
	/// Labelled expression passed to TypedValueEditor as the object whose "Value" property is
	/// edited. A change to Value here reaches the data point only through
	/// OnDataValueControlChangedHandler.
	/// </summary>
	internal class SeriesValueInfo
	{
		readonly string _label;
		ExpressionInfo _value;

		public SeriesValueInfo(string label, ExpressionInfo value)
		{
			_label = label;
			_value = value;
		}

		public string Label
		{
			get { return _label; }
		}

		/// <summary>
		/// These attributes make the property grid and TypedValueEditor treat Value as an
		/// expression with a string converter and an expression editor.
		/// </summary>
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
	/// <summary>
	/// Wraps the array without copying its elements, so items are the same SeriesValueInfo
	/// instances.
	/// </summary>
	internal sealed class SeriesValueInfoCollection : ReadOnlyCollectionBase
	{
		public SeriesValueInfoCollection(SeriesValueInfo[] values)
		{
			InnerList.AddRange(values);
		}

		public SeriesValueInfo this[int index]
		{
			get { return (SeriesValueInfo)InnerList[index]; }
		}
	}

	/// <summary>
	/// Exposes a chart's ThreeDProperties as a composite property, adding its non-public Enabled
	/// wrapper as a shadow property.
	/// </summary>
	internal class DesignThreeDProperties : CompositeProperty
	{
		ThreeDProperties threeDProperties;
		GrapeCity.ActiveReports.PageReportModel.Chart chart;
		public DesignThreeDProperties(GrapeCity.ActiveReports.PageReportModel.Chart chart)
			: base(chart.ThreeDProperties, "ThreeDProperties", chart)
		{
			Initialize(chart, chart.ThreeDProperties);
		}

		public void Initialize(GrapeCity.ActiveReports.PageReportModel.Chart chart, ThreeDProperties threeDProps)
		{
			this.chart = chart;
			this.threeDProperties = threeDProps;

			// Enabled is private, so it is looked up with NonPublic binding and registered under
			// its own name.
			PropertyInfo propInfo = typeof(DesignThreeDProperties).GetProperty("Enabled",
				BindingFlags.Instance | BindingFlags.NonPublic);
			ShadowProperties[propInfo.Name] = new CompositeProperty.ReflectedShadowProperty(this, propInfo, this);
		}

		/// <summary>
		/// Lets the wrapper be used where the model's ThreeDProperties is expected by returning the
		/// wrapped instance.
		/// </summary>
		public static implicit operator ThreeDProperties(DesignThreeDProperties designProperties)
		{
			return designProperties.threeDProperties;
		}

		bool Enabled
		{
			get { return threeDProperties.Enabled; }
			set { threeDProperties.Enabled = value; }
		}
	}

}

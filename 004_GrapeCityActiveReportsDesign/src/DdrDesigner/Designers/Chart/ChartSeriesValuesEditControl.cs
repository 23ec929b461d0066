/*
 * Builds the designer panel that edits one chart series: its value expressions, the static
 * member's label, the tooltip, the series type and subtype, and the value axis. Setting
 * CurrentSeries or changing visibility rebuilds the editors in ReInitializeUIControls, then
 * reselects both combo boxes in FillControls. How many value editors appear, and their labels,
 * depend on the chart-level Type and Subtype read through the designer's shadow properties. Each
 * value editor stores its index in Tag and writes into the first data point's DataValues, which
 * are created or padded when needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Internal.WinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.SmartPanel.Description.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utility.SimpleComplexExpressions;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;
using Component = System.ComponentModel.Component;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	#region ChartSeriesValuesEditControl
	internal class ChartSeriesValuesEditControl : DesignerActionContainer
	{
		#region Fields
		/// <summary>
		/// Type and subtype pairs offered by the type combo, built once in InitializeComponent;
		/// FillControls searches it, and a series whose pair is not listed gets both combos
		/// disabled.
		/// </summary>
		private ChartSeriesValuesEditControl.ChartTypeRecord[] _typeRecords;

		private readonly ChartDesigner chartDesigner;
		private ChildPanelHeadingLabel lblValues;

		#endregion

		private DesignChartSeries _currentSeries;
		
		/// <summary>
		/// Snapshot of the chart-level type and subtype taken at the end of each rebuild;
		/// RefreshUIControls compares against it to skip needless rebuilds.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.ChartType _prevChartType;
		private GrapeCity.ActiveReports.PageReportModel.ChartSubtype _prevChartSubtype;

		/// <summary>
		/// Recreated on every rebuild, while the type and axis labels and combos are created once
		/// and only moved back to the end of Controls.
		/// </summary>
		private TypedValueEditor _editorTooltip;
		private LabelEx _labelType;
		private ComboBoxEx _comboboxType;
		private LabelEx _labelValueAxisName;
		private ComboBoxEx _comboboxValueAxisName;

		public ChartSeriesValuesEditControl(ChartDesigner chartDesigner)
			: base(chartDesigner.ReportItem.Site)
		{
			if (chartDesigner == null)
			{
				throw new ArgumentNullException("chartDesigner");
			}
			this.chartDesigner = chartDesigner;
			// CurrentSeries is still null here, so this FillControls call returns at once; the
			// editors appear only after a series is assigned or visibility changes.
			InitializeComponent();
			FillControls(CurrentSeries);
			VisibleChanged += OnVisibleChanged;
		}
		/// <summary>
		/// Runs on both show and hide, so each time the panel appears its editors are rebuilt from
		/// the current model.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs eventArgs)
		{
			ReInitializeUIControls();
			FillControls(CurrentSeries);
		}
		/// <summary>
		/// Adds only the heading to Controls; the type and axis labels and combos are created here
		/// but added by ReInitializeUIControls once a series exists.
		/// </summary>
		private void InitializeComponent()
		{
			_labelType = new LabelEx(ServiceProvider, null)
				{
					Text = Resources.SmartPanels.ChartData.ChartTypeLabel,
					TextAlign = ContentAlignment.MiddleLeft
				};
			_comboboxType = new ComboBoxEx(ServiceProvider, null)
				{
					DataSource = _typeRecords = GetTypeRecords(),
					DisplayMember = "Name",
					DropDownStyle = ComboBoxStyle.DropDownList,
				};
			_comboboxType.SelectedIndexChanged += ComboboxTypeOnSelectedIndexChanged;

			_labelValueAxisName = new LabelEx(ServiceProvider, null)
				{
					Text = Resources.SmartPanels.ChartData.YAxisLabel,
					TextAlign = ContentAlignment.MiddleLeft
				};
			_comboboxValueAxisName = new ComboBoxEx(ServiceProvider, null)
				{
					DropDownStyle = ComboBoxStyle.DropDownList
				};
			_comboboxValueAxisName.SelectedIndexChanged += ComboboxValueAxisNameOnSelectedIndexChanged;

			lblValues = new ChildPanelHeadingLabel(ServiceProvider);
			SuspendLayout();

			lblValues.Dock = DockStyle.Top;
			lblValues.TabIndex = 0;
			lblValues.Text = Resources.SmartPanels.ChartData.Values;
			Controls.Add(lblValues);

			Size = new System.Drawing.Size(384, 120);
			ResumeLayout(false);

		}
		#region Setting Control's Properties
		/// <summary>
		/// Also fires when FillControls assigns SelectedItem, which writes back the pair the series
		/// already has; a null selection leaves the series untouched.
		/// </summary>
		private void ComboboxTypeOnSelectedIndexChanged(object sender, EventArgs eventArgs)
		{
			ChartSeriesValuesEditControl.ChartTypeRecord record = _comboboxType.SelectedItem as ChartSeriesValuesEditControl.ChartTypeRecord;
			if (record != null)
			{
				CurrentSeries.ChartType = record.Type;
				CurrentSeries.ChartSubtype = record.Subtype;
			}
		}

		private void ComboboxValueAxisNameOnSelectedIndexChanged(object sender, EventArgs eventArgs)
		{
			// The index is -1 after Items.Clear or when no axis name matches, and then the series
			// keeps its ValueAxisName.
			if (this._comboboxValueAxisName.SelectedIndex > -1)
			{
				CurrentSeries.ValueAxisName = (string)this._comboboxValueAxisName.Items[this._comboboxValueAxisName.SelectedIndex];
			}
		}
		#endregion

		/// <summary>
		/// Does nothing without a series, so the combos keep their previous state.
		/// </summary>
		private void FillControls(DesignChartSeries designChartSeries)
		{
			if (designChartSeries == null)
			{
				return;
			}
			this._comboboxValueAxisName.Items.Clear();
			this._comboboxValueAxisName.SelectedItem = null;
			this._comboboxValueAxisName.Text = null;
			int selectedIndex = -1;
			// Lists every value axis name and preselects the one equal to the series'
			// ValueAxisName. For axes "A" and "B" with the series on "B", selectedIndex becomes 1.
			// If names repeat, the last match wins.
			foreach (ValueCategoryAxis valueCategoryAxis in this.chartDesigner.ReportItem.ChartValueAxes)
			{
				this._comboboxValueAxisName.Items.Add(valueCategoryAxis.Axis.Name);
				if (valueCategoryAxis.Axis.Name == designChartSeries.ValueAxisName)
				{
					selectedIndex = this._comboboxValueAxisName.Items.Count - 1;
				}
			}
			this._comboboxValueAxisName.SelectedIndex = selectedIndex;

			// FirstOrDefault returns null for a pair not in _typeRecords, which clears the type
			// combo and disables both combos so an unsupported type is not overwritten.
			ChartSeriesValuesEditControl.ChartTypeRecord surfaceType = _typeRecords
				.FirstOrDefault(r => designChartSeries.ChartType == r.Type && designChartSeries.ChartSubtype == r.Subtype);
			_comboboxType.SelectedItem = surfaceType;
			var enabled = surfaceType != null;
			_comboboxType.Enabled = enabled;
			_comboboxValueAxisName.Enabled = enabled;
		}

		/// <summary>
		/// Combined with GetSupportedSubtypes these three types yield 3 + 3 + 2 = 8 records: Column
		/// and Area with Plain, Stacked and PercentStacked, and Line with Plain and Smooth.
		/// </summary>
		private static IEnumerable<ChartType> GetSupportedTypes()
		{
			return new ChartType[3]
				{
					ChartType.Column,
					ChartType.Area,
					ChartType.Line
				};
		}

		/// <summary>
		/// Any type without its own case falls to default and gets Plain alone.
		/// </summary>
		private static IEnumerable<GrapeCity.ActiveReports.PageReportModel.ChartSubtype> GetSupportedSubtypes(ChartType chartType)
		{
			switch (chartType)
			{
				case ChartType.Area:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[3]
						{
							ChartSubtype.Plain,
							ChartSubtype.Stacked,
							ChartSubtype.PercentStacked
						};
				case ChartType.Bar:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[3]
						{
							ChartSubtype.Plain,
							ChartSubtype.Stacked,
							ChartSubtype.PercentStacked
						};
				case ChartType.Bubble:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[1]
						{
							ChartSubtype.Plain
						};
				case ChartType.Column:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[3]
						{
							ChartSubtype.Plain,
							ChartSubtype.Stacked,
							ChartSubtype.PercentStacked
						};
				case ChartType.Doughnut:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[2]
						{
							ChartSubtype.Plain,
							ChartSubtype.Exploded
						};
				case ChartType.Line:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[2]
						{
							ChartSubtype.Plain,
							ChartSubtype.Smooth
						};
				case ChartType.Pie:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[2]
						{
							ChartSubtype.Plain,
							ChartSubtype.Exploded
						};
				case ChartType.Scatter:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[3]
						{
							ChartSubtype.Plain,
							ChartSubtype.Line,
							ChartSubtype.SmoothLine
						};
				case ChartType.Stock:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[3]
						{
							ChartSubtype.HighLowClose,
							ChartSubtype.OpenHighLowClose,
							ChartSubtype.Candlestick
						};
				default:
					return new GrapeCity.ActiveReports.PageReportModel.ChartSubtype[1]
						{
							ChartSubtype.Plain
						};
			}
		}

		/// <summary>
		/// Flattens types and their subtypes in declaration order, so Column's records come first.
		/// Each record's Name is the type caption, a space and the subtype caption.
		/// </summary>
		private static ChartSeriesValuesEditControl.ChartTypeRecord[] GetTypeRecords()
		{
			return GetSupportedTypes().SelectMany(supportedType => GetSupportedSubtypes(supportedType), (supportedType, supportedSubtype) => new ChartSeriesValuesEditControl.ChartTypeRecord()
			{
				Type = supportedType,
				Subtype = supportedSubtype,
				Name = AdvancedChartGalleryButtonCaptionHelper.GetItemCaption(supportedType) + " " + AdvancedChartGalleryButtonCaptionHelper.GetCaption(supportedType, supportedSubtype)
			}).ToArray();
		}

		#region Properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DesignChartSeries CurrentSeries
		{
			get { return _currentSeries; }
			// Assigning the same instance is ignored; a different one, including null, triggers a
			// full rebuild.
			set
			{
				if (_currentSeries == value)
					return;
				_currentSeries = value;
				OnCurrentSeriesChanged();
			}
		}

		#endregion

		private DesignStaticMember _currentDesignStaticMember;
		/// <summary>
		/// Setting this does not rebuild, so the label editor reflects it only on the next rebuild.
		/// Assign it before CurrentSeries for both to appear together.
		/// </summary>
		public DesignStaticMember CurrentDesignStaticMember
		{
			get { return _currentDesignStaticMember; }
			set
			{
				if (_currentDesignStaticMember == value)
					return;
				_currentDesignStaticMember = value;
			}
		}

		private void OnCurrentSeriesChanged()
		{
			ReInitializeUIControls();
			FillControls(CurrentSeries);
		}
		/// <summary>
		/// Rebuilds only when the chart-level type or subtype differs from the snapshot, and it
		/// does not call FillControls.
		/// </summary>
		public void RefreshUIControls()
		{
			var chartType = ChartType;
			var chartSubtype = ChartSubtype;
			if (chartType != _prevChartType || chartSubtype != _prevChartSubtype)
			{
				ReInitializeUIControls();
			}
		}

		/// <summary>
		/// Tag holds the DataValues index assigned in ReInitializeUIControls; senders without an
		/// int Tag are ignored.
		/// </summary>
		private void OnDataValueControlChangedHandler(object sender, EventArgs e)
		{
			var edit = sender as TypedValueEditor;
			if (edit == null)
				return;
			if (!(edit.Tag is Int32))
				return;
			int index = (Int32)edit.Tag;
			SetDataValueExpression(index, edit.ValueAsExpression);
		}
		/// <summary>
		/// Detaches the fixed controls, disposes the remaining value editors, then adds new ones in
		/// order: static label, values, tooltip, type and axis controls.
		/// </summary>
		private void ReInitializeUIControls()
		{
			var site = chartDesigner.ReportItem.Site;
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Remove(_editorTooltip);
				Controls.Remove(_labelType);
				Controls.Remove(_comboboxType);
				Controls.Remove(_labelValueAxisName);
				Controls.Remove(_comboboxValueAxisName);
				// The editors are copied out first because disposing a WinForms control removes it
				// from its parent's Controls, which would change the collection while it is
				// enumerated.
				var list = new List<TypedValueEditor>(Controls.Count);
				foreach (object control in Controls)
				{
					var designerActionControl = control as TypedValueEditor;
					if (designerActionControl != null)
					{
						list.Add(designerActionControl);
					}
				}
				while (list.Count > 0)
				{
					IDisposable dispose = list[0];
					list.RemoveAt(0);
					dispose.Dispose();
				}
				// Returning inside the using block still ends the layout transaction, leaving only
				// the heading when there is no series.
				if (CurrentSeries == null)
				{
					return;
				}
				var currentStaticMember = CurrentDesignStaticMember;
				if (currentStaticMember != null)
				{
					var tve = new TypedValueEditor(site, LayoutStyle.LabelAbove,
						Resources.SmartPanels.Common.ValuesSeriesLabelLabel, currentStaticMember, "Label");
					tve.ValueChanged += staticSeriesLabelEditor_ValueChanged;
					Controls.Add(tve);
				}
				SeriesValueInfoCollection configuration = GetValueConfiguration();
				// The loop index becomes the Tag, so editor i writes DataValues[i] of the first
				// data point.
				for (Int32 i = 0; i < configuration.Count; i++)
				{
					SeriesValueInfo info = configuration[i];
					var tve = new TypedValueEditor(site, LayoutStyle.LabelAbove, info.Label, info, "Value");
					tve.Tag = i;
					tve.ValueChanged += OnDataValueControlChangedHandler;
					Controls.Add(tve);
				}
				_editorTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.ToolTip, _currentSeries, "ToolTip");


				// Taken before the fixed controls are re-added, so RefreshUIControls sees this
				// build's chart type.
				_prevChartType = ChartType;
				_prevChartSubtype = ChartSubtype;
				Controls.Add(_editorTooltip);
				Controls.Add(_labelType);
				Controls.Add(_comboboxType);
				Controls.Add(_labelValueAxisName);
				Controls.Add(_comboboxValueAxisName);
			}
		}

		/// <summary>
		/// Writes the edited label straight to the static member held when the editor was built.
		/// </summary>
		private void staticSeriesLabelEditor_ValueChanged(object sender, EventArgs e)
		{
			TypedValueEditor me = (TypedValueEditor)sender;
			CurrentDesignStaticMember.SetValue("Label", me.Value, true);
		}

		/// <summary>
		/// Passes true so that a missing data point or value slot is created before writing.
		/// </summary>
		private void SetDataValueExpression(Int32 dataValueIndex, Enterprise.Data.Expressions.ExpressionInfo newValue)
		{
			DesignDataValue dataValue = GetDataValue(dataValueIndex, true);
			if (dataValue == null)
				return;
			dataValue.SetValue("Value", newValue, true);
		}
		/// <summary>
		/// Reads without creating anything. A missing slot, or a value that is not an expression,
		/// is shown as an empty String expression.
		/// </summary>
		private Enterprise.Data.Expressions.ExpressionInfo GetDataValueExpression(Int32 dataValueIndex)
		{
			DesignDataValue dataValue = GetDataValue(dataValueIndex, false);
			if (dataValue != null)
			{
				if (dataValue.GetValue("Value") is Enterprise.Data.Expressions.ExpressionInfo)
				{
					return (Enterprise.Data.Expressions.ExpressionInfo)dataValue.GetValue("Value");
				}
			}
			return Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty,
				Enterprise.Data.Expressions.ExpressionResultType.String);
		}
		/// <summary>
		/// When the index is past the end, the list is padded with empty Auto expressions. With 1
		/// value and index 3, three are added and DataValues[3] is returned.
		/// </summary>
		private DesignDataValue GetDataValue(Int32 dataValueIndex, Boolean createIfNotExists)
		{
			DesignDataValue result = null;
			DesignDataPoint dataPoint = GetDataPoint(createIfNotExists);
			if (dataPoint != null)
			{
				if (dataPoint.DataValues.Count > dataValueIndex)
				{
					result = dataPoint.DataValues[dataValueIndex];
				}
				if ((result == null) & createIfNotExists)
				{
				    while (dataPoint.DataValues.Count <= dataValueIndex)
				    {
				    DataValue dataValue = new DataValue();
				    dataValue.Value = Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty, Enterprise.Data.Expressions.ExpressionResultType.Auto);
				    dataPoint.DataValues.Add(dataValue);
				    }
					result = dataPoint.DataValues[dataValueIndex];
				}
			}
			return result;
		}
		/// <summary>
		/// Works only on the first data point, adding one when the collection is empty and creation
		/// is asked. Returns null without a series or without a DataPoints collection.
		/// </summary>
		private DesignDataPoint GetDataPoint(Boolean createIfNotExists)
		{
			DesignDataPoint result = null;
			if (CurrentSeries != null)
			{
				DesignDataPointCollection dataPoints = CurrentSeries.GetValue("DataPoints") as DesignDataPointCollection;
				if (dataPoints == null)
					return null;

				if (dataPoints.Count > 0)
				{
					result = dataPoints[0];
				}
				if ((result == null) & createIfNotExists)
				{
					dataPoints.Add(new DataPoint());
					if (dataPoints.Count > 0)
					{
						result = dataPoints[0];
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Maps the chart-level type to labelled slots, where order fixes each slot's index.
		/// HighLowClose uses High, Low, Close at 0 to 2, while OpenHighLowClose and Candlestick use
		/// Low, High, Open, Close at 0 to 3, so index 0 means different fields. Any other Stock
		/// subtype gives no value editors.
		/// </summary>
		private SeriesValueInfoCollection GetValueConfiguration()
		{
			List<SeriesValueInfo> list = new List<SeriesValueInfo>();
			GrapeCity.ActiveReports.PageReportModel.ChartType chartType = ChartType;
			switch (chartType)
			{
				case ChartType.Scatter:
					list.Add(new SeriesValueInfo(ChartData.X, GetDataValueExpression(0)));
					list.Add(new SeriesValueInfo(ChartData.Y, GetDataValueExpression(1)));
					break;
				case ChartType.Bubble:
					list.Add(new SeriesValueInfo(ChartData.X, GetDataValueExpression(0)));
					list.Add(new SeriesValueInfo(ChartData.Y, GetDataValueExpression(1)));
					list.Add(new SeriesValueInfo(ChartData.Size, GetDataValueExpression(2)));
					break;
				case ChartType.Stock:
					if (ChartSubtype == GrapeCity.ActiveReports.PageReportModel.ChartSubtype.HighLowClose)
					{
						list.Add(new SeriesValueInfo(ChartData.High, GetDataValueExpression(0)));
						list.Add(new SeriesValueInfo(ChartData.Low, GetDataValueExpression(1)));
						list.Add(new SeriesValueInfo(ChartData.Close, GetDataValueExpression(2)));
					}
					else if (ChartSubtype == GrapeCity.ActiveReports.PageReportModel.ChartSubtype.OpenHighLowClose)
					{
						list.Add(new SeriesValueInfo(ChartData.Low, GetDataValueExpression(0)));
						list.Add(new SeriesValueInfo(ChartData.High, GetDataValueExpression(1)));
						list.Add(new SeriesValueInfo(ChartData.Open, GetDataValueExpression(2)));
						list.Add(new SeriesValueInfo(ChartData.Close, GetDataValueExpression(3)));
					}
					else if (ChartSubtype == GrapeCity.ActiveReports.PageReportModel.ChartSubtype.Candlestick)
					{
						list.Add(new SeriesValueInfo(ChartData.Low, GetDataValueExpression(0)));
						list.Add(new SeriesValueInfo(ChartData.High, GetDataValueExpression(1)));
						list.Add(new SeriesValueInfo(ChartData.Open, GetDataValueExpression(2)));
						list.Add(new SeriesValueInfo(ChartData.Close, GetDataValueExpression(3)));
					}

					break;
				case ChartType.Gantt:
					list.Add(new SeriesValueInfo(ChartData.X, GetDataValueExpression(0)));
					list.Add(new SeriesValueInfo(ChartData.Y, GetDataValueExpression(1)));
					break;
				default:
					list.Add(new SeriesValueInfo(Common.ValueLabel, GetDataValueExpression(0)));
					break;
			}
			return new SeriesValueInfoCollection(list.ToArray());
		}

		#region Helper Properties
		/// <summary>
		/// Read from the chart's Type shadow property rather than from the series, so the value
		/// layout follows the chart while the type combo edits the series.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.ChartType ChartType
		{
			get { return (GrapeCity.ActiveReports.PageReportModel.ChartType)chartDesigner.ShadowProperties["Type"].GetValue(chartDesigner.ReportItem); }
		}
		private GrapeCity.ActiveReports.PageReportModel.ChartSubtype ChartSubtype
		{
			get { return (GrapeCity.ActiveReports.PageReportModel.ChartSubtype)chartDesigner.ShadowProperties["Subtype"].GetValue(chartDesigner.ReportItem); }
		}
		#endregion // Helper Properties

		/// <summary>
		/// ToString returns Name so the combo shows the caption even where DisplayMember is not
		/// applied.
		/// </summary>
		private class ChartTypeRecord
		{
			public String Name { get; set; }
			public ChartType Type { get; set; }
			public GrapeCity.ActiveReports.PageReportModel.ChartSubtype Subtype { get; set; }
			public override String ToString()
			{
				return Name;
			}
		}
	}
	#endregion // ChartSeriesValuesEditControl

}

/*
 * Provides the smart-panel editors that bind a chart plot's subcategory (detail encoding) to a
 * field, a sort direction and, in the two subclasses, a grouping mode, plus a separate grid editor
 * for line style. The base editor works on the first detail of the selected plot and creates an
 * empty detail when there is none. Each subclass sets DisplayGroup from the current template
 * type's name before it builds the group editor. Changing the group updates the detail's group
 * type, the plot subtype and the axis scales. Each override of ApplyProperties runs the base first
 * and then adjusts the axes linked to the selected plot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using DvPlot = GrapeCity.ActiveReports.PageReportModel.DV.Plot;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Provides a category-subcategory-value grouping selection UI
	/// for Ddr designer.
	/// </summary>
	internal class ChartWizardSubcategoryEditor : ChartWizardCategoryEditorBase
	{
		/// <summary>
		/// Creates an instance of <see cref="ChartWizardSubcategoryEditor"/> with the specified parameters.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <param name="chartDesigner"></param>
		/// <param name="range"></param>
		public ChartWizardSubcategoryEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string range) : base(serviceProvider, chartDesigner, range)
		{
			// The details collection of the selected plot's encodings; the fields used below are
			// declared in the base class.
			_details = chartDesigner?.SelectedPlot?.Encodings?.Details;
			// An empty detail is added so that the index 0 read below has an entry to return.
			if (_details.Count == 0)
			{
				chartDesigner.AddDetailsToPlot(ExpressionInfo.EmptyString);
			}
			// The editors bind only to the first detail; any further details are not edited here.
			_currentDetail = _details[0];
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the instance.
		/// </summary>
		protected virtual void InitializeComponent()
		{
			AccessibleName = "SubcategoryPanel";
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel, _currentDetail.Values[0], ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardSortDirectionLabel, _currentDetail, SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
				Controls.Add(_sort);
			}
		}

		/// <summary>
		/// Applies property changes to the selected <see cref="DvPlot"/>.
		/// </summary>
		public override void ApplyProperties()
		{
			// Created before the branch because both paths write the sorting field.
			var sortProp = ComponentProperty.Create(_currentDetail, SortingFieldPropertyName);
			// With a field chosen, the plot's color values are replaced by that expression and the
			// sorting field takes the same value read from the field editor.
			if (!_fieldValue.ValueAsExpression.IsEmptyString)
			{
				ChartDesigner.SelectedPlot.Encodings.Color.Values.ClearWithNotify();
				ChartDesigner.AddColorValueToPlot(_fieldValue.ValueAsExpression);
				var sortValue = _fieldValue.ComponentProperty.GetValue();
				sortProp.SetValue(sortValue);
			}
			else
			{
				// With an empty field, every detail is removed and the sorting field is reset to
				// an empty string.
				ChartDesigner.SelectedPlot.Encodings.Details.ClearWithNotify();
				sortProp.SetValue(ExpressionInfo.EmptyString);
			}
		}
	}

	/// <summary>
	/// Provides a category-subcategory-value grouping selection UI
	/// for Ddr designer.
	/// </summary>
	internal class ChartWizardSubcategoryPieEditor : ChartWizardSubcategoryEditor
	{
		/// <summary>
		/// Creates an instance of <see cref="ChartWizardSubcategoryPieEditor"/> with the specified parameters.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <param name="chartDesigner"></param>
		/// <param name="range"></param>
		public ChartWizardSubcategoryPieEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string range) : base(serviceProvider, chartDesigner, range) { }

		/// <summary>
		/// DisplayGroup is set before the group editor is built, because that editor reads the
		/// group property of this panel. The group editor sits between the field and sort editors.
		/// </summary>
		protected override void InitializeComponent()
		{
			AccessibleName = "SubcategoryPiePanel";
			var templateType = TemplateManager.ResolveCurrentTemplateType(ChartDesigner);
			SetDisplayGroup(templateType);
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel, _currentDetail.Values.First(), ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardGroupLabel, this, groupPropertyName);
			_group.AccessibleName = "GroupPanel";
			_group.ValueChanged += GroupValueChanged;
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardSortDirectionLabel, _currentDetail, SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
				Controls.Add(_group);
				Controls.Add(_sort);
			}
		}

		/// <summary>
		/// Sets the PieDisplayGroup based on the groupType.
		/// </summary>
		/// <param name="groupType"></param>
		private void SetDisplayGroup(DvChartTemplateType groupType)
		{
			// Tests the enum name: any template whose name contains "Stacked" gives Stacked, and
			// every other template gives Cluster, so Percentage is never chosen here.
			if (groupType.ToString().Contains("Stacked"))
			{
				DisplayGroup = DisplayGroupType.Stacked;
				return;
			}
			DisplayGroup = DisplayGroupType.Cluster;
		}

		/// <summary>
		/// Handles the Group value changed event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void GroupValueChanged(object sender, EventArgs eventArgs)
		{
			// Cluster maps to a Cluster group with the Standard subtype, Stacked to a Stack group
			// with the Stacked subtype, and any other value to None with Standard. The axis scale
			// is then updated at once.
			switch (DisplayGroup)
			{
				case DisplayGroupType.Cluster:
					_currentDetail.Component.Group = PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Cluster;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PageReportModel.DV.PlotChartSubtype.Standard;
					break;
				case DisplayGroupType.Stacked:
					_currentDetail.Component.Group = PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PageReportModel.DV.PlotChartSubtype.Stacked;
					break;
				default:
					_currentDetail.Component.Group = PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.None;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PageReportModel.DV.PlotChartSubtype.Standard;
					break;
			}
			SetAxisScale();
		}

		/// <summary>
		/// Sets the Axis Scale.
		/// </summary>
		private void SetAxisScale()
		{
			// Every axis that lists the selected plot by name is changed, whatever its axis type.
			foreach (var axisComponent in Chart.PlotArea.Axes.Where(a => a.Plots.Contains(ChartDesigner.SelectedPlot.Name)))
			{
				if (DisplayGroup == DisplayGroupType.Stacked)
				{
					axisComponent.Scale = PageReportModel.DV.ValueScaleType.Percentage;
				}
				else
				{
					axisComponent.Scale = PageReportModel.DV.ValueScaleType.Linear;
				}
			}
		}

		/// <summary>
		/// Called to arrange the UI elements.
		/// </summary>
		protected override void ArrangeItems()
		{
			if (_fieldValue != null)
			{
				// Puts the label on top and the three editors side by side in one row below it.
				// For Width 300, gutter 12 and indention 6, each editor is 100-4-2=94 wide, with
				// lefts at 6, 106 and 206. Integer division truncates each third.
				var indention = LayoutUtils.GetIndention(ControlRendering, _fieldValue);
				var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);

				// Label
				_label.Top = 0;
				_label.Width = base.Width;
				_label.Left = indention;

				// Field value
				_fieldValue.Top = _label.Bottom;
				_fieldValue.Width = base.Width / 3 - (gutter / 3) - (indention / 3);
				_fieldValue.Left = indention;

				// Group
				_group.Top = _label.Bottom;
				_group.Width = base.Width / 3 - (gutter / 3) - (indention / 3);
				_group.Left = (base.Width / 3) + (gutter / 3) + (indention / 3);

				// Sort
				_sort.Top = _label.Bottom;
				_sort.Width = base.Width / 3 - (gutter / 3) - (indention / 3);
				_sort.Left = ((base.Width / 3) * 2) + (gutter / 3) + (indention / 3);

				// The three editors share one Top, so the group editor's bottom plus 5 gives the
				// panel height.
				Height = _group.Bottom + 5;
			}
		}

		/// <summary>
		/// Applies property changes to the selected <see cref="DvPlot"/>.
		/// </summary>
		public override void ApplyProperties()
		{
			// The base writes the color and sort values first, then the group value is read as
			// text and tested for "Stacked".
			base.ApplyProperties();
			var groupType = _group.ComponentProperty.GetValue().ToString();
			if (Chart.PlotArea.Axes.Any())
			{
				foreach (var axis in Chart.PlotArea.Axes.Where(a => a.Plots.Contains(ChartDesigner.SelectedPlot.Name)))
				{
					if (groupType.Contains("Stacked"))
					{
						if (axis.Type == PageReportModel.DV.AxisType.Value)
						{
							// Only value axes get the "p0" format, but the scale is set on every
							// axis linked to the plot.
							axis.Format = (ExpressionInfo)"p0";
						}
						axis.Scale = PageReportModel.DV.ValueScaleType.Percentage;
					}
					else
					{
						if (axis.Type == PageReportModel.DV.AxisType.Value)
						{
							// When not stacked, the format is reset to an empty string and the
							// scale goes back to Linear.
							axis.Format = (ExpressionInfo)string.Empty;
						}
						axis.Scale = PageReportModel.DV.ValueScaleType.Linear;
					}
				}
			}
		}
	}

	/// <summary>
	/// Provides a category-subcategory-value grouping selection UI
	/// for Ddr designer.
	/// </summary>
	internal class ChartWizardSubcategoryWithGroupEditor : ChartWizardSubcategoryEditor
	{
		/// <summary>
		/// Creates an instance of <see cref="ChartWizardSubcategoryWithGroupEditor"/> with the specified parameters.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <param name="chartDesigner"></param>
		/// <param name="range"></param>
		public ChartWizardSubcategoryWithGroupEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string range) : base(serviceProvider, chartDesigner, range) { }

		protected override void InitializeComponent()
		{
			AccessibleName = "SubcategoryWithGroupPanel";
			var templateType = TemplateManager.ResolveCurrentTemplateType(ChartDesigner);
			SetDisplayGroup(templateType);
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel, _currentDetail.Values.First(), ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardGroupLabel, this, groupPropertyName);
			_group.AccessibleName = "GroupPanel";
			_group.ValueChanged += GroupValueChanged;
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardSortDirectionLabel, _currentDetail, SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
				Controls.Add(_group);
				Controls.Add(_sort);
			}
		}

		/// <summary>
		/// Sets the ClusterDisplayGroup based on the groupType.
		/// </summary>
		/// <param name="groupType"></param>
		private void SetDisplayGroup(DvChartTemplateType groupType)
		{
			// "Stacked" is tested before "Percent", so a name containing both maps to Stacked.
			if (groupType.ToString().Contains("Stacked"))
				DisplayGroup = DisplayGroupType.Stacked;
			else if (groupType.ToString().Contains("Percent"))
				DisplayGroup = DisplayGroupType.Percentage;
			else
				DisplayGroup = DisplayGroupType.Cluster;
		}

		/// <summary>
		/// Handles the Group value changed event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void GroupValueChanged(object sender, EventArgs eventArgs)
		{
			// Percentage uses the same Stack group and Stacked subtype as Stacked; the two differ
			// only in the axis scale and format.
			switch (DisplayGroup)
			{
				case DisplayGroupType.Cluster:
					_currentDetail.Component.Group = PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Cluster;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PageReportModel.DV.PlotChartSubtype.Standard;
					break;
				case DisplayGroupType.Stacked:
				case DisplayGroupType.Percentage:
					_currentDetail.Component.Group = PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PageReportModel.DV.PlotChartSubtype.Stacked;
					break;
				default:
					_currentDetail.Component.Group = PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.None;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PageReportModel.DV.PlotChartSubtype.Standard;
					break;
			}
			SetAxisScale();
		}

		/// <summary>
		/// Sets the Axis Scale.
		/// </summary>
		private void SetAxisScale()
		{
			// Only the first value axis linked to the selected plot is changed. Percentage gives a
			// Percentage scale, while Stacked and Cluster both give Linear.
			var axisComponent = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == PageReportModel.DV.AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
			if (axisComponent != null)
			{
				if (DisplayGroup == DisplayGroupType.Percentage)
				{
					axisComponent.Scale = PageReportModel.DV.ValueScaleType.Percentage;
					return;
				}
				axisComponent.Scale = PageReportModel.DV.ValueScaleType.Linear;
			}
		}

		/// <summary>
		/// Called to arrange the UI elements.
		/// </summary>
		protected override void ArrangeItems()
		{
			if (_fieldValue != null)
			{
				var indention = LayoutUtils.GetIndention(ControlRendering, _fieldValue);
				var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);

				// Label
				_label.Top = 0;
				_label.Width = base.Width;
				_label.Left = indention;

				// Field value
				_fieldValue.Top = _label.Bottom;
				_fieldValue.Width = base.Width / 3 - (gutter / 3) - (indention / 3);
				_fieldValue.Left = indention;

				// Group
				_group.Top = _label.Bottom;
				_group.Width = base.Width / 3 - (gutter / 3) - (indention / 3);
				_group.Left = (base.Width / 3) + (gutter / 3) + (indention / 3);

				// Sort
				_sort.Top = _label.Bottom;
				_sort.Width = base.Width / 3 - (gutter / 3) - (indention / 3);
				_sort.Left = ((base.Width / 3) * 2) + (gutter / 3) + (indention / 3);

				Height = _group.Bottom + 5;
			}
		}

		/// <summary>
		/// Applies property changes to the selected <see cref="DvPlot"/>.
		/// </summary>
		public override void ApplyProperties()
		{
			base.ApplyProperties();
			var groupType = _group.ComponentProperty.GetValue().ToString();
			var axisComponent = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == PageReportModel.DV.AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
			if (axisComponent != null)
			{
				// The "p0" format is used when the group value's text contains "Percent", and the
				// format is cleared otherwise.
				axisComponent.Format = groupType.Contains("Percent") ? (ExpressionInfo)"p0" : (ExpressionInfo)string.Empty;
			}
		}
	}

	/// <summary>
	/// A panel with one titled category that holds a grid of editors for the Style, Color and Width
	/// properties of a component, plus LinePosition when the component exposes it.
	/// </summary>
	internal class LineStyleEditor : DesignerActionContainer
	{
		public LineStyleEditor(IServiceProvider serviceProvider, object component, string title)
			: base(serviceProvider, false)
		{
			// Stored before CreateEditors runs, because LineStyleComponent returns this field.
			// Subclasses can override that property to edit another object.
			_component = component;
			var content = Category(title, Grid(CreateEditors(), true));

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(content);
			}
		}

		protected virtual object LineStyleComponent { get { return _component; } }

		protected virtual Control[,] CreateEditors()
		{
			var component = LineStyleComponent;
			var styleProp = ComponentProperty.Create(component, "Style");
			var styleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineStyleLabel, styleProp);
			var colorProp = ComponentProperty.Create(component, "Color");
			var colorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineColorLabel, colorProp);
			var widthProp = ComponentProperty.Create(component, "Width");
			var widthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, widthProp);
			// A 2×2 grid: style and color on the first row, and width on the second. Cell [1,1]
			// stays null unless a line position editor is added.
			Control[,] editors = new Control[2, 2];
			editors[0, 0] = styleEditor;
			editors[0, 1] = colorEditor;
			editors[1, 0] = widthEditor;

			// The line position editor is added only when the component is an ItemDesignerBase
			// whose properties include LinePosition; the search ignores case.
			if (component is ItemDesignerBase itemDesigner)
			{
				var lpProp = itemDesigner.GetProperties().Find("LinePosition", true);
				if (lpProp != null)
				{
					var linePosProp = ComponentProperty.Create(component, "LinePosition");
					var lpEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LinePositionLabel, linePosProp);
					editors[1, 1] = lpEditor;
				}
			}

			return editors;
		}
	}
}

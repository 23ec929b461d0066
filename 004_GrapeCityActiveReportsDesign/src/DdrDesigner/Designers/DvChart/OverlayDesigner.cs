/*
 * Exposes a chart plot's overlays in a property grid. Each overlay gets a designer that shows a
 * few common properties plus a set of configuration properties chosen by the overlay type, and
 * that set is rebuilt whenever Type or Axis changes. A collection creates new overlays under the
 * first free "OverlayN" name and wraps each one in a designer tied to the same parent plot. That
 * parent plot's overlay list is what name changes are checked against for uniqueness, and an
 * editor shows each overlay by its name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using Defn = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class OverlayDesigner : ItemDesignerBase<Defn.Overlay>, IPlotItem
	{
		public Defn.Plot ParentPlot => _parent;
		readonly Defn.Plot _parent;

		/// <summary>
		/// Lists every property that ReInitUncommonOverlayProperties may add. All of them are
		/// removed before each rebuild, so switching the type leaves no entries behind from the
		/// previous type.
		/// </summary>
		string[] _properties = new string[] { "Field", "Axis", "AggregateType", "LegendLabel", "BackgroundColor"
			, "Start", "End", "Order", "Period", "Value"
			, "DetailLevel", "DoubleValue", "StringValue"
			, "ForwardForecastPeriod", "BackwardForecastPeriod", "Intercept" };

		public OverlayDesigner(Defn.Overlay component, Defn.Plot parent) : base(component)
		{
			_parent = parent;
			// An unnamed overlay takes its 1-based position in the plot's overlay list, so the
			// third overlay becomes "Overlay3". If the overlay is not in the list, IndexOf gives
			// -1 and the name becomes "Overlay0".
			if (string.IsNullOrEmpty(component.Name))
			{
				var overlays = parent.Config.Overlays;
				component.Name = "Overlay" + (overlays.IndexOf(component) + 1);
			}
			AddProperty(this, x => x.Type, Categories.General, new DescriptionAttribute(Ddr.OverlayDesigner_Type_Description), new TypeConverterAttribute(typeof(OverlayTypeConverter)));
			AddProperty(component, x => x.Display, Categories.General, new DescriptionAttribute(Ddr.OverlayDesigner_DisplayType_Description));

			LineStyle = new LineStyleDesigner(component.Style, false, false, false);
			AddProperty(this, x => x.LineStyle, Categories.Appearance);

			AddProperty(this, x => x.Name, Categories.General, new TypeConverterAttribute(typeof(NameConverter)));

			// The type-specific properties are added after the common ones. Later Type and Axis
			// changes repeat only this step.
			ReInitUncommonOverlayProperties(component);
		}

		void ReInitUncommonOverlayProperties(Defn.Overlay component)
		{
			_properties.ForEach(x => RemoveProperty(x));
			// The background style designer is cleared here and recreated only in the HighLowSpan
			// case, so other types never keep one.
			BackgroundColor = null;
			// This switches on Component.Type, which is the same overlay as the parameter in both
			// callers. A type with no case keeps only the common properties.
			switch (Component.Type)
			{
				case Defn.OverlayType.Constant:
					// Constant is the only type that exposes Value, Axis and AggregateType
					// together.
					ComponentProperty(x => x.Value, Categories.Config, new DescriptionAttribute(Ddr.OverlayDesigner_Value_Description));
					AddProperty(this, x => x.Axis, Categories.Config, new DescriptionAttribute(Ddr.OverlayDesigner_Axis_Description));
					InitFieldProp(component);
					InitProperties(component, new string[] { "AggregateType", "LegendLabel", "DetailLevel" });
					break;
				case Defn.OverlayType.HighLowSpan:
					// Axis appears only for Constant and HighLowSpan. Because its setter rebuilds
					// the properties, changing it refreshes the whole type-specific set.
					AddProperty(this, x => x.Axis, Categories.Config, new DescriptionAttribute(Ddr.OverlayDesigner_Axis_Description));
					InitProperties(component, new string[] { "Start", "End" });
					// The style designer is limited to the background color, so only that style
					// entry is offered for the span.
					BackgroundColor = new StyleDesigner(component.Style, new[] { Styles.BackgroundColor }, false);
					GrabProperties(BackgroundColor);
					break;
				case Defn.OverlayType.BollingerBands:
				case Defn.OverlayType.DEMA:
				case Defn.OverlayType.EMA:
				case Defn.OverlayType.MACD:
				case Defn.OverlayType.MovingAverage:
					InitFieldProp(component);
					InitProperties(component, new string[] { "Period", "LegendLabel", "DetailLevel" });
					break;
				case Defn.OverlayType.Polynomial:
					InitFieldProp(component);
					InitProperties(component, new string[] { "Order", "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
					break;
				case Defn.OverlayType.LeastSquares:
					InitFieldProp(component);
					InitProperties(component, new string[] { "Intercept", "Order", "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
					break;
				case Defn.OverlayType.Exponential:
				case Defn.OverlayType.Logarithmic:
					InitFieldProp(component);
					InitProperties(component, new string[] { "Intercept", "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
					break;
				case Defn.OverlayType.Average:
				case Defn.OverlayType.IntervalAverage:
					InitFieldProp(component);
					InitProperties(component, new string[] { "BackwardForecastPeriod", "ForwardForecastPeriod", "LegendLabel", "DetailLevel" });
					break;
			}
		}

		void InitProperties(Defn.Overlay component, string[] names)
		{
			// Each description is found by building its resource key from the property name, so
			// "Period" becomes "OverlayDesigner_Period_Description". The property is placed in the
			// Config category.
			names.ForEach(x => AddProperty<Defn.Overlay>(component, x, null, null, new Attribute[] { Categories.Config, new DescriptionAttribute(GetLocalizedString($"OverlayDesigner_{x}_Description")) }));
		}

		string GetLocalizedString(string name)
		{
			// Maps key names to localized strings. An unknown key is returned unchanged, so a
			// property added without a matching case shows its raw key as its description.
			switch (name)
			{
				case "OverlayDesigner_Axis_Description":
					return Ddr.OverlayDesigner_Axis_Description;
				case "OverlayDesigner_Type_Description":
					return Ddr.OverlayDesigner_Type_Description;
				case "OverlayDesigner_DetailLevel_Description":
					return Ddr.OverlayDesigner_DetailLevel_Description;
				case "OverlayDesigner_DisplayType_Description":
					return Ddr.OverlayDesigner_DisplayType_Description;
				case "OverlayDesigner_LegendLabel_Description":
					return Ddr.OverlayDesigner_LegendLabel_Description;
				case "OverlayDesigner_Field_Description":
					return Ddr.OverlayDesigner_Field_Description;
				case "OverlayDesigner_Order_Description":
					return Ddr.OverlayDesigner_Order_Description;
				case "OverlayDesigner_Start_Description":
					return Ddr.OverlayDesigner_Start_Description;
				case "OverlayDesigner_Value_Description":
					return Ddr.OverlayDesigner_Value_Description;
				case "OverlayDesigner_AggregateType_Description":
					return Ddr.OverlayDesigner_AggregateType_Description;
				case "OverlayDesigner_BackwardForecastPeriod_Description":
					return Ddr.OverlayDesigner_BackwardForecastPeriod_Description;
				case "OverlayDesigner_End_Description":
					return Ddr.OverlayDesigner_End_Description;
				case "OverlayDesigner_ForwardForecastPeriod_Description":
					return Ddr.OverlayDesigner_ForwardForecastPeriod_Description;
				case "OverlayDesigner_Intercept_Description":
					return Ddr.OverlayDesigner_Intercept_Description;
				case "OverlayDesigner_Period_Description":
					return Ddr.OverlayDesigner_Period_Description;
				default:
					return name;
			}
		}

		void InitFieldProp(Defn.Overlay component)
		{
			// Field uses its own type converter and is added separately because almost every type
			// needs it.
			AddProperty(component, x => x.Field, Categories.Config, new DescriptionAttribute(Ddr.OverlayDesigner_Field_Description), new TypeConverterAttribute(typeof(DvChartOverlayFieldConverter)));
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public StyleDesigner BackgroundColor
		{
			get; set;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Name
		{
			get { return Component.Name; }
			set
			{
				// A name with leading or trailing whitespace is ignored without an error, and the
				// old name stays.
				if (value != value.Trim())
				{
					return;
				}
				if (_parent != null)
				{
					// The new name is compared with a case-sensitive == against every overlay of
					// the parent plot. On a clash the setter throws before anything is assigned.
					// Without a parent plot there is no check.
					foreach (var ov in _parent.Config.Overlays)
					{
						if (ov.Name == value)
						{
							throw new Exception(Ddr.NotUniqueItemName);
						}
					}
				}
				Component.Name = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[RefreshProperties(RefreshProperties.All)]
		public Defn.OverlayType Type
		{
			get { return Component.Type; }
			set
			{
				Component.Type = value;
				// The rebuild has to follow the assignment, because the switch reads
				// Component.Type. RefreshProperties.All then makes the grid reload the new
				// property set.
				ReInitUncommonOverlayProperties(Component);
			}
		}

		/// <summary>
		/// Gets the parent.
		/// </summary>
		public Defn.Plot Parent
		{
			get { return _parent; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[RefreshProperties(RefreshProperties.All)]
		public Defn.AxisType Axis
		{
			get { return Component.Axis; }
			set
			{
				Component.Axis = value;
				ReInitUncommonOverlayProperties(Component);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LineStyleDesigner LineStyle { get; private set; }

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Defines if the plot is an XY chart.
		/// </summary>
		public bool IsXYChart(Defn.Plot plot)
		{
			// Only scatter, line, bubble, range, bar and column plots can count as XY charts.
			if ((plot.Type == Defn.PlotType.ScatterChart) || (plot.Type == Defn.PlotType.LineChart) || (plot.Type == Defn.PlotType.BubbleChart) ||
				((plot.Type == Defn.PlotType.RangeChart) || (plot.Type == Defn.PlotType.BarChart) || (plot.Type == Defn.PlotType.ColumnChart)))
			{
				// Such a plot counts as XY only when it has no category groupings and its first
				// series has exactly two values, for example X and Y. An empty DataSeries list
				// returns false before First() is reached.
				if ((plot.CategoryGroupings.Count == 0) && (plot.DataSeries.Count > 0) && (plot.DataSeries.First().Values.Count == 2))
				{
					return true;
				}
			}
			return false;
		}
	}

	sealed class OverlayCollection : DesignCollection<Defn.Overlay, OverlayDesigner>
	{
		Defn.Plot _parent;
		/// <summary>
		/// This prefix is used for every generated overlay name.
		/// </summary>
		string _overlayName = "Overlay";

		public OverlayCollection(System.Collections.ObjectModel.Collection<Defn.Overlay> overlays, Defn.Plot parent)
		{
			_parent = parent;
			Initialize(overlays);
		}

		protected override Defn.Overlay CreateItem(Type type)
		{
			string name = _overlayName;
			// Tries Overlay1 through Overlay{Count+1}. Count items can occupy at most Count of
			// those names, so the loop always finds a free one. With Overlay1 and Overlay3
			// present, for example, it stops at "Overlay2". The check reads the names of the
			// components wrapped by this collection's designers.
			for (int i = 1; i <= Count + 1; i++)
			{
				name = _overlayName + i.ToString();
				if (this.All(x => x.Component.Name != name))
					break;
			}
			return new Defn.Overlay() { Name = name };
		}

		public override OverlayDesigner CreateDesigner(Defn.Overlay item)
		{
			// Every designer gets the collection's parent plot, so name checks and default naming
			// refer to that plot's overlay list.
			return new OverlayDesigner(item, _parent);
		}
	}


	sealed class OverlayCollectionEditor : CollectionEditorBase
	{
		/// <summary>
		/// Construct new overlays collection editor.
		/// </summary>
		/// <param name="type">The collection type.</param>
		public OverlayCollectionEditor(Type type)
			: base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			// Items are listed by component name. A value that is not an OverlayDesigner yields
			// null.
			return (value as OverlayDesigner)?.Component.Name;
		}
	}
}

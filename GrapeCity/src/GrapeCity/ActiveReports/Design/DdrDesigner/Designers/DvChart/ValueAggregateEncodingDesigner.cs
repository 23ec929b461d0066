/*
 * Presents one value encoding of a chart in a property grid: its aggregate, its field type, and
 * the list that suits that type, a flat Value list for simple fields or a keyed Subfields
 * dictionary for complex ones. Changing Type converts the stored field between the two shapes,
 * keeping each item's value and caption. When converting to complex, keys are chosen from the
 * chart type of the plot that owns this encoding, found by searching the parent chart's plots,
 * otherwise from the chart type given at construction. ToString shows the field's items.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
	[System.ComponentModel.TypeConverter(typeof(ValueAggregateEncodingConverter))]
	internal class ValueAggregateEncodingDesigner : ItemDesignerBase<ValueAggregateEncoding>, IReportItemChild
	{
		/// <summary>
		/// Fallback chart type, used when no plot of the parent chart contains this encoding.
		/// </summary>
		private readonly PlotChartType _plotChartType;
		private EncodingField.FieldType _type;
		/// <summary>
		/// Must be a Chart when the type becomes Complex, since the plot lookup casts it.
		/// </summary>
		public ReportItem Parent { get; }

		public ValueAggregateEncodingDesigner(ValueAggregateEncoding data, ReportItem parent, PlotChartType plotChartType)
			: base(data)
		{
			Parent = parent;
			_plotChartType = plotChartType;
			ComponentProperty(x => x.Aggregate,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDataFieldsAggregateDescription));
			AddProperty(this, x =>this.Type,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDataFieldsTypeDescription));
			AddProperty(this, x => x.Subfields, new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DisplayTextCollectionEditor), typeof(UITypeEditor)),
					 new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDataFieldsValuesDescription));
			AddProperty(this, x => x.Value, new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DisplayTextCollectionEditor), typeof(UITypeEditor)),
					 new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDataFieldsValuesDescription));
			// Setting through the property rather than the field removes the two entries added
			// just above and re-adds the one that matches the field's actual shape; a field
			// already in that shape is not converted.
			Type = data.Field.Type;
		}

		[RefreshProperties(RefreshProperties.All)]
		public EncodingField.FieldType Type
		{
			get { return _type; }
			set
			{
				// Both entries are removed because either may be present from the previous type.
				RemoveProperty(nameof(Value));
				RemoveProperty(nameof(Subfields));
				_type = value;
				switch (_type)
				{
					case EncodingField.FieldType.Simple:
						// Keys are dropped; items keep the dictionary's enumeration order.
						if (Component.Field is ComplexField complex)
                        {
							var subfields = SubFieldsToValues(complex.Items);
							Component.Field = new SimpleField();
							((SimpleField)Component.Field).Items = subfields;
						}
						// A fresh collection is built over the field's items on every set, so the
						// grid always edits the current field.
						Value = new DesignExpressionCollection(((SimpleField)Component.Field).Items, Parent, "Value", true);
						AddProperty(this, x=> x.Value, new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DisplayTextCollectionEditor), typeof(UITypeEditor)),
								 new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDataFieldsValuesDescription));
						break;
					case EncodingField.FieldType.Complex:
						if (Component.Field is SimpleField simple)
						{
							var chart = Parent as Chart;
							// Like the fallback below, the construction-time chart type is used
							// when no plot owns this encoding; the lookup throws if the parent is
							// not a Chart.
							var owner = chart.Plots.FirstOrDefault(a => a.Encodings.Values.Contains(Component));
							var values = ValuesToSubFields(simple.Items, owner != null ? owner.PlotChartType : _plotChartType);
							Component.Field = new ComplexField();
							((ComplexField)Component.Field).Items = values;
						}
						var plotChartType = _plotChartType;
						// The Gantt flag below is taken from the owning plot's type when found,
						// not only from the construction-time type.
						var plot = (Parent as Chart).Plots.FirstOrDefault(a => a.Encodings.Values.Contains(Component));
						if (plot != null)
							plotChartType = plot.PlotChartType;
						// Only Gantt sets the flag; range charts share the lower and upper keys
						// but pass false.
						Subfields = new DesignDictionaryCollection(((ComplexField)Component.Field).Items, Parent, plotChartType == PlotChartType.Gantt);
						AddProperty(this, x => x.Subfields, new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DisplayTextCollectionEditor), typeof(UITypeEditor)),
								 new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDataFieldsValuesDescription));
						break;
				}
			}
		}

		private Collection<FieldItem> SubFieldsToValues(Dictionary<string, FieldItem> fields)
		{
			var result = new Collection<FieldItem>();
			// Each item is copied into a new FieldItem carrying the same value and caption.
			GrapeCity.ActiveReports.Design.Win.Internal.EnumerableExtensions3.ForEach(fields, a=> result.Add(new FieldItem(a.Value.Value) { Caption = a.Value.Caption }));
			return result;
		}

		private Dictionary<string, FieldItem> ValuesToSubFields(Collection<FieldItem> fields, PlotChartType plotChartType)
		{
			var result = new Dictionary<string, FieldItem>();

			// Named keys are used by position and the rest fall through to "Field{i}": Candlestick
			// with five items gives high, low, open, close, Field4; HighLowClose with four gives
			// high, low, close, Field3; RangeBar with three gives lower, upper, Field2; other
			// chart types give Field0, Field1 and so on.
			for (int i = 0; i < fields.Count; i++)
			{
				switch (plotChartType)
				{
					case PlotChartType.Gantt:
					case PlotChartType.RangeArea:
					case PlotChartType.RangeBar:
					case PlotChartType.RangeColumn:
						if (i == 0)
						{
							result.Add("lower", new FieldItem(fields[i].Value) { Caption = fields[i].Caption });
							continue;
						}
						else if (i == 1)
						{
							result.Add("upper", new FieldItem(fields[i].Value) { Caption = fields[i].Caption });
							continue;
						}
						break;
					case PlotChartType.Candlestick:
					case PlotChartType.HighLowOpenClose:
					case PlotChartType.HighLowClose:
						if (i == 0)
						{
							result.Add("high", new FieldItem(fields[i].Value) { Caption = fields[i].Caption });
							continue;
						}
						else if (i == 1)
						{
							result.Add("low", new FieldItem(fields[i].Value) { Caption = fields[i].Caption });
							continue;
						}
						else if (i == 2)
						{
							// HighLowClose has no open value, so its third item is the close.
							result.Add(plotChartType == PlotChartType.HighLowClose ? "close" : "open", new FieldItem(fields[i].Value) { Caption =  fields[i].Caption });
							continue;
						}
						else if (i == 3 && plotChartType != PlotChartType.HighLowClose)
                        {
							result.Add("close", new FieldItem(fields[i].Value) { Caption = fields[i].Caption });
							continue;
						}
						break;
				}
				result.Add($"Field{i}", new FieldItem(fields[i].Value) { Caption = fields[i].Caption });
			}

			return result;
		}


		[RefreshProperties(RefreshProperties.All)]
		public DesignDictionaryCollection Subfields { get; set; }
		[RefreshProperties(RefreshProperties.All)]
		public DesignExpressionCollection Value { get; set; }

		/// <summary>
		/// Falls back to the component's own text when the field is neither simple nor complex.
		/// </summary>
		public override string ToString()
		{
			string value = Component.ToString();
			if (Component.Field is SimpleField simple)
			{
				value = DisplayNameExtensions.DisplayName(simple.Items);
			}
			else if (Component.Field is ComplexField complex)
			{
				value = DisplayNameExtensions.DisplayName(complex.Items);
			}

			return value;
		}
	}
}

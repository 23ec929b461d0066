/*
 * Wraps a DV chart's value and detail encoding lists in design collections, and gives category
 * encodings their own property-grid designer. Each collection keeps the parent report item and the
 * chart type or subtype it was built with. It passes them to the designers it creates and uses
 * them when a new entry is added. A new entry's name comes from DvUtils.GetNextItemName, which is
 * given the expressions already in the list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class ValueAggregateEncodingCollection : DesignCollection<GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding, ValueAggregateEncodingDesigner>
	{
		private readonly PlotChartType _plotChartType;
		private readonly ReportItem _parent;

		public ValueAggregateEncodingCollection(Collection<GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding> collection, ReportItem parent, PlotChartType plotChartType)
			: base("Value")
		{
			_parent = parent;
			_plotChartType = plotChartType;

			Initialize(collection);
		}

		public override ValueAggregateEncodingDesigner CreateDesigner(GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding item)
		{
			// Every designer gets the same parent and chart type that this collection was created
			// with.
			return new ValueAggregateEncodingDesigner(item, _parent, _plotChartType);
		}

		protected override GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding CreateItem(Type type)
		{
			// Each existing encoding contributes the expressions of its Value fields, or, when
			// Value is null, those of its Subfields, so names used in either form are passed on.
			var expressions = this.SelectMany(v => v.Value?.Select(f => f.Expression) ?? v.Subfields.Select(d => d.Expression));
			var displayName = DvUtils.GetNextItemName("Value", expressions);

			// The plot chart type builds the new encoding's Field from the chosen name.
			return new GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding { Field = _plotChartType.CreateEncodingField(displayName, Count) };
		}
	}

	/// <summary>
	/// Shows a category encoding in the property grid: its sort settings, plus a Values collection
	/// over the field's items that is edited with the palette color editor.
	/// </summary>
	internal class CategoryEncodingDesigner : ItemDesignerBase<GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.CategoryEncoding>, IReportItemChild
	{
		public ReportItem Parent { get; }

		public CategoryEncodingDesigner(GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.CategoryEncoding component, ReportItem parent) : base(component)
		{
			Parent = parent;
			// SortingField gets a field-list converter and an expression node filter naming the
			// Aggregate and Document Map nodes.
			ComponentProperty(c => c.SortingField, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
				new ExpressionNodeFilterAttribute(new[] { "Aggregate", "Document Map" }));
			// A default of None lets the grid treat an unset sort or aggregate as unchanged and
			// reset it to None.
			ComponentProperty(c => c.Sort, new DefaultValueAttribute(SortType.None));
			ComponentProperty(c => c.SortingAggregate, new DefaultValueAttribute(AggregateType.None));

			Values = new DesignExpressionCollection(component.Field.Items, Parent, "Category", false);
			this.AddProperty(x => x.Values,
				new EditorAttribute(typeof(PaletteColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartCategoryValuesDescription));
		}

		public DesignExpressionCollection Values { get; }

		public override string ToString()
		{
			// A field with no items shows as a blank label; otherwise the items' display name is
			// shown.
			return Component.Field.Items.Count <= 0 ? string.Empty : Component.Field.Items.DisplayName();
		}
	}

	internal sealed class DetailEncodingCollection : DesignCollection<GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding, DetailEncodingDesigner>
	{
		private readonly ReportItem _parent;
		private readonly PlotChartSubtype _plotChartSubType;

		public DetailEncodingCollection(Collection<GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding> collection, ReportItem parent, PlotChartSubtype plotChartSubType)
			: base("Detail")
		{
			_parent = parent;
			_plotChartSubType = plotChartSubType;

			Initialize(collection);
		}

		public override DetailEncodingDesigner CreateDesigner(GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding item)
		{
			// Detail designers take only the parent; the subtype is used just when a new entry is
			// created.
			return new DetailEncodingDesigner(item, _parent);
		}

		protected override GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding CreateItem(Type type)
		{
			// An entry whose Values is null is skipped here, so it adds no names for the new
			// detail to avoid.
			var expressions = this.Where(e => e.Values != null).SelectMany(e => e.Values.Select(c => c.Expression));
			var name = DvUtils.GetNextItemName("Detail", expressions);

			return new GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding
			{
				Field = new SimpleField { Items = new Collection<FieldItem> { new FieldItem(name) } },
				Group = _plotChartSubType == PlotChartSubtype.Scatter ? GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Values : GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Series
			};
		}
	}
}

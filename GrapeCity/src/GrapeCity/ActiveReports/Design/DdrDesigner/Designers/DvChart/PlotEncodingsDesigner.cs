using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using FieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;
	using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
	/// <summary>
	/// Builds one designer per encoding kind around the plot's encodings and lists them in the grid
	/// under the Encoding category.
	/// </summary>
	internal class PlotEncodingsDesigner : ItemDesignerBase<PlotEncodings>, IReportItemChild
	{
		/// <summary>
		/// Gets or sets reportitem parent for a data encoding.
		/// </summary>
		public ReportItem Parent { get; }

        /// <summary>
        /// Plot value encoding collection.
        /// </summary>
        public ValueAggregateEncodingCollection Values { get; }

		/// <summary>
		/// Encoding collection of category type.
		/// </summary>
		public CategoryEncodingDesigner Category { get; }

        /// <summary>
        /// Plot detail encoding collection.
        /// </summary>
        public DetailEncodingCollection Details { get; }

        /// <summary>
        /// The color encoding collection designer object.
        /// </summary>
        public AggregateEncodingDesigner Color { get; }

        /// <summary>
        /// The shape encoding collection designer object.
        /// </summary>
        public AggregateEncodingDesigner Shape { get; }

        /// <summary>
        /// The size encoding collection designer object.
        /// </summary>
        public AggregateEncodingDesigner Size { get; }

        /// <summary>
        /// The text encoding collection designer object.
        /// </summary>
        public TextAggregateEncodingCollection Texts { get; }

		/// <summary>
		/// Initializes this PlotEncodingDesigner with a PlotEncodings object.
		/// </summary>
		/// <param name="plotEncodings">Object used to create this object</param>
		/// <param name="parent">Parent report item object of the component.</param>
		/// <param name="chartType">PlotChartType of parent plot</param>
		/// <param name="plotChartSubType">PlotChartSubType of parent plot</param>
		public PlotEncodingsDesigner(PlotEncodings plotEncodings, ReportItem parent,
			PlotChartType chartType, PlotChartSubtype plotChartSubType) : base(plotEncodings)
		{
			Parent = parent;

            // The chart type is passed on so that value fields and their designers are created to
            // suit the plot type.
            Values = new ValueAggregateEncodingCollection(plotEncodings.Values, Parent, chartType);
            Category = new CategoryEncodingDesigner(plotEncodings.Category, Parent);
            // The subtype decides whether newly added details are stacked or regular.
            Details = new DetailEncodingCollection(plotEncodings.Details, Parent, plotChartSubType);
            // Color gets the color-specific designer, while Shape and Size use the base designer
            // with a fixed label.
            Color = new ColorEncodingDesigner(plotEncodings.Color, Parent);
            Shape = new AggregateEncodingDesigner(plotEncodings.Shape, Parent, "Shape");
            Size = new AggregateEncodingDesigner(plotEncodings.Size, Parent, "Size");
            Texts = new TextAggregateEncodingCollection(plotEncodings.Texts, Parent);

			AddProperty(this, x => x.Category, Categories.Encoding);
            AddProperty(this, x => x.Values, Categories.Encoding, 
                new DescriptionAttribute(Ddr.Resources.PropertyDvChartValuesDescription),
                new DisplayNameAttribute(Ddr.Resources.PropertyDvChartValues));
            AddProperty(this, x => x.Details, Categories.Encoding, new EditorAttribute(typeof(DisplayTextCollectionEditor), typeof(UITypeEditor)),
                new DescriptionAttribute(Ddr.Resources.PropertyDvChartDetailsDescription),
                new DisplayNameAttribute(Ddr.Resources.PropertyDvChartDetails));
            AddProperty(this, x => x.Color, Categories.Encoding,
                new DescriptionAttribute(Ddr.Resources.PropertyDvChartColorDescription),
                new DisplayNameAttribute(Ddr.Resources.PropertyDvChartColor));
            AddProperty(this, x => x.Shape, Categories.Encoding);
            AddProperty(this, x => x.Size, Categories.Encoding,
                new DescriptionAttribute(Ddr.Resources.PropertyDvChartSizeDescription),
                new DisplayNameAttribute(Ddr.Resources.PropertyDvChartSize));
            AddProperty(this, x => x.Texts, Categories.Encoding, new EditorAttribute(typeof(TextAggregateEncodingCollectionEditor), typeof(UITypeEditor)),
                new DescriptionAttribute(Ddr.Resources.PropertyDvChartTextEncodingDescription),
                new DisplayNameAttribute(Ddr.Resources.PropertyDvChartTextEncoding));
		}
	}

	/// <summary>
	/// Value encodings of one plot, each created with a field shaped for the plot's chart type.
	/// </summary>
	internal sealed class ValueAggregateEncodingCollection : DesignCollection<ValueAggregateEncoding, ValueAggregateEncodingDesigner>
	{
		private readonly PlotChartType _plotChartType;
		private readonly ReportItem _parent;

		public ValueAggregateEncodingCollection(Collection<ValueAggregateEncoding> list, ReportItem parent,
			PlotChartType plotChartType)
			: base("Value")
		{
			_parent = parent;
			_plotChartType = plotChartType;
			Initialize(list);
        }

		public override ValueAggregateEncodingDesigner CreateDesigner(ValueAggregateEncoding item)
		{
			return new ValueAggregateEncodingDesigner(item, _parent, _plotChartType);
		}

		protected override ValueAggregateEncoding CreateItem(Type type)
		{
			// Names already used come from the Value expressions, or from Subfields when Value is
			// null, so a new default name does not clash with an existing one.
			var dslExp = this.SelectMany(c => c.Value?.Select(v => v.Expression) ?? c.Subfields.Select(s=>s.Expression));
            // The next free name based on "Value" is picked from the used names.
            var name = DvUtils.GetNextItemName("Value", dslExp);
			// The current Count is passed on, so the field can depend on the new item's position
			// in the list.
			var item = new ValueAggregateEncoding { Field = EncodingFieldExtensions.CreateEncodingField(_plotChartType, name, Count) };
			return item;
        }
	}

	internal class CategoryEncodingDesigner : ItemDesignerBase<ValueAggregateEncoding.CategoryEncoding>, IReportItemChild
	{
		/// <summary>
		/// Gets the ReportItem that owns this encoding designer.
		/// </summary>
		public ReportItem Parent { get; }

		/// <summary>
		/// Creates a new instance of the CategoryEncodingDesigner class with the 
		/// specified values.
		/// </summary>
		/// <param name="categoryEncoding">The ValueAggregateEncoding.CategoryEncoding object to create 
		/// this designer around.</param>
		/// <param name="parent">The ReportItem that "owns" these encodings.</param>
		public CategoryEncodingDesigner(ValueAggregateEncoding.CategoryEncoding categoryEncoding, ReportItem parent) : base(categoryEncoding)
		{
			Parent = parent;
			// The sorting field editor filters out the Aggregate and Document Map expression
			// nodes.
			ComponentProperty(x => x.SortingField, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
				new ExpressionNodeFilterAttribute(new[] { "Aggregate", "Document Map" }));
			// The defaults of None keep sorting unset values from being shown as changed in the
			// grid.
			ComponentProperty(x => x.Sort, new DefaultValueAttribute(SortType.None));
			ComponentProperty(x => x.SortingAggregate, new DefaultValueAttribute(AggregateType.None));
			Values = new DesignExpressionCollection(categoryEncoding.Field.Items, Parent, "Category", false);
			AddProperty(this, y => y.Values, new EditorAttribute(typeof(DisplayTextCollectionEditor), typeof(UITypeEditor)), new DescriptionAttribute(Ddr.Resources.PropertyDvChartCategoryValuesDescription));
		}

		/// <summary>
		/// Gets or sets the category value expression.
		/// </summary>
		public DesignExpressionCollection Values { get; }

		/// <summary>
		/// Provides the text description of this object.
		/// </summary>
		/// <returns>string object</returns>
		public override string ToString()
		{
			// With no category items the text is empty, so the grid shows a blank instead of a
			// display name.
			if (Component.Field.Items.Count == 0) return string.Empty;
			return Component.Field.Items.DisplayName();
		}
	}

	/// <summary>
	/// Represents a collection of DetailEncodingDesigner objects.
	/// </summary>
	internal sealed class DetailEncodingCollection : DesignCollection<ValueAggregateEncoding.DetailEncoding, DetailEncodingDesigner>
	{
		/// <summary>
		/// Detail encodings of one plot; the subtype is kept only to pick the group of new items.
		/// </summary>
		private readonly ReportItem _parent;
		private readonly PlotChartSubtype _plotChartSubType;

		/// <summary>
		/// Initializes this object with the given collection of DetailEncoding objects.
		/// </summary>
		/// <param name="list">Collection of objects to use when populating this collection </param>
		/// <param name="parent">Parent report item object of the component.</param>
		/// <param name="plotChartSubType">Plot chart subtype to determine the default grouping for detail encodings.</param>
		public DetailEncodingCollection(Collection<ValueAggregateEncoding.DetailEncoding> list, ReportItem parent, PlotChartSubtype plotChartSubType) : base("Detail")
		{
			_parent = parent;
			_plotChartSubType = plotChartSubType;
			Initialize(list);
		}

		/// <summary>
		/// Provides functionality to create a DetailEncodingDesigner around the given
		/// DetailEncoding object.
		/// </summary>
		/// <param name="item">DetailEncoding object to create designer around</param>
		/// <returns>DetailEncodingDesigner object</returns>
		public override DetailEncodingDesigner CreateDesigner(ValueAggregateEncoding.DetailEncoding item)
		{
			return new DetailEncodingDesigner(item, _parent);
		}

		/// <summary>
		/// Creates a new DetailEncoding item with the next free detail name, grouped
		/// according to the plot chart subtype.
		/// </summary>
		/// <param name="type">Type of the item to create</param>
		/// <returns>DetailEncoding object</returns>
		protected override ValueAggregateEncoding.DetailEncoding CreateItem(Type type)
		{
			// Only Values expressions are collected here, with no Subfields fallback as in the
			// value collection.
			var dslExp = this.SelectMany(c => c.Values?.Select(v=>v.Expression));
            // The next free name based on "Detail" is picked from the existing detail expressions.
            var name = DvUtils.GetNextItemName("Detail", dslExp);
			// A new detail has a single field item with the generated name. It stacks when the
			// plot subtype is Stacked and clusters for every other subtype.
			var item = new ValueAggregateEncoding.DetailEncoding
			{
				Field = new SimpleField { Items = new Collection<FieldItem> { new FieldItem(name) } },
				Group = _plotChartSubType == PlotChartSubtype.Stacked
					? ValueAggregateEncoding.DetailEncoding.GroupType.Stack
					: ValueAggregateEncoding.DetailEncoding.GroupType.Cluster
			};
			return item;
		}
	}
}

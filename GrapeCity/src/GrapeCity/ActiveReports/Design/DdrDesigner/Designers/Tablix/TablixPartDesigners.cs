/*
 * Adapts tablix model objects (cell contents, filters, filter values, groupings, group
 * expressions, page breaks and sort clauses) into designer objects whose members are registered
 * with AddProperty, so they can be shown and edited as properties. Each designer keeps the model
 * object it wraps and registers descriptors either on that object or on itself. Where a property
 * is a whole collection, the designer exposes a DesignCollection wrapper instead. That wrapper
 * creates one child designer per item and names it from a counter. Collection editors then use
 * those read-only names as their display text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
using Grouping = GrapeCity.ActiveReports.PageReportModel.Grouping;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Wraps a CellContents so that its ColSpan and RowSpan can be changed through property
    /// descriptors that are registered but hidden from browsing.
    /// </summary>
    sealed class CellContentsDesigner : ItemDesignerBase, IItemDesigner<CellContents>
    {
        public readonly PropertyDescriptor ColSpanProperty;
        public readonly PropertyDescriptor RowSpanProperty;

        public CellContentsDesigner(CellContents cellContents)
        {
            // A null argument is rejected at once, before any descriptor is built around it.
            if (cellContents == null)
            {
                throw new ArgumentException(nameof(cellContents));
            }

            Component = cellContents;

            ColSpanProperty = AddProperty(cellContents, x => x.ColSpan, System.ComponentModel.BrowsableAttribute.No);
            RowSpanProperty = AddProperty(cellContents, x => x.RowSpan, System.ComponentModel.BrowsableAttribute.No);
        }

        [System.ComponentModel.Browsable(false)]
        public CellContents Component { get; private set; }

        [System.ComponentModel.Browsable(false)]
        public int ColSpan
        {
            get => Component.ColSpan;
            // Reads come straight from the model, but writes go through the descriptor returned by
            // AddProperty rather than assigning CellContents.ColSpan directly.
            set => ColSpanProperty.SetValue(Component, value);
        }

        [System.ComponentModel.Browsable(false)]
        public int RowSpan
        {
            get => Component.RowSpan;
            set => RowSpanProperty.SetValue(Component, value);
        }
    }

    /// <summary>
    /// The OrderIndexAttribute values 0, 1 and 2 set below are the order this converter is given
    /// for expression, operator and values.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(OrderedExpandableObjectConverter))]
    sealed class FilterDesigner : ItemDesignerBase, IItemDesigner<Filter>
    {
        /// <summary>
        /// value is dereferenced immediately, so a null Filter fails here.
        /// </summary>
        public FilterDesigner(Filter value)
        {
            Component = value;
            // FilterValues must be assigned before the AddProperty call on this that reads it.
            FilterValues = new FilterValuesDesigner(value.FilterValues);

            AddProperty(value, x => x.FilterExpression,
                Categories.Data,
                new System.ComponentModel.TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyFilterExpression),
                new OrderIndexAttribute(0));
            AddProperty(value, x => x.Operator,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyFilterOperator),
                new OrderIndexAttribute(1));
            AddProperty(this, x => x.FilterValues,
                Categories.Data,
                new EditorAttribute(typeof(FilterValuesCollectionEditor), typeof(UITypeEditor)),
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyFilterValues),
                new OrderIndexAttribute(2));
        }

        public Filter Component { get; private set; }

        public FilterValuesDesigner FilterValues { get; private set; }
    }

    sealed class FilterCollection : DesignCollection<Filter, FilterDesigner>
    {
        public FilterCollection(IList<Filter> filters)
        {
            Initialize(filters);
        }
    }

    /// <summary>
    /// Exposes a filter's value expressions as named child designers and writes edits back into the
    /// same ExpressionInfoCollection it was built from.
    /// </summary>
    sealed class FilterValuesDesigner : DesignCollection<ExpressionInfo, FilterValueExpressionDesigner>
    {
        /// <summary>
        /// Naming counter: it is raised before each designer is created and lowered when one is
        /// destroyed.
        /// </summary>
        int _id;
        readonly ExpressionInfoCollection _expressions;

        internal FilterValuesDesigner(ExpressionInfoCollection expressions)
        {
            _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));

            Initialize(expressions);
        }

        protected override ExpressionInfo CreateItem(Type type)
        {
            // A value added through the editor starts as an expression built from an empty string.
            return ExpressionInfo.FromString(string.Empty);
        }

        public override FilterValueExpressionDesigner CreateDesigner(ExpressionInfo value)
        {
            // The pre-increment makes the first designer FilterValue1. If three exist and one is
            // destroyed, _id drops to 2, so the next one created is named FilterValue3 again.
            return new FilterValueExpressionDesigner(_expressions, value, ++_id);
        }

        public override void DestroyInstance(object instance)
        {
            --_id;
            base.DestroyInstance(instance);
        }
    }

    sealed class FilterValuesCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
    {
        public FilterValuesCollectionEditor(Type type) : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            return ((FilterValueExpressionDesigner)value).Name;
        }
    }

    /// <summary>
    /// Edits a single filter value expression and, when the designer is sited, copies changes back
    /// into the shared collection at its position.
    /// </summary>
    sealed class FilterValueExpressionDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
    {
        private readonly ExpressionInfoCollection _expressions;

        public FilterValueExpressionDesigner(ExpressionInfoCollection expressions, ExpressionInfo row, int id)
        {
            _expressions = expressions;
            Component = row;

            ExpressionProperty = AddProperty(this, x => x.Expression,
                new System.ComponentModel.TypeConverterAttribute(typeof(ParentFieldsListStringExpressionInfoConverter)));

            Name = $"FilterValue{id}";
            AddProperty(this, x => x.Name);
        }

        /// <summary>
        /// Position comes from the numeric suffix after the last '.' of the site name, so a site
        /// named "x.2" gives 2. It is -1 when unsited or when the name has no dot, and int.Parse
        /// throws if the suffix is not a number.
        /// </summary>
        private int Index
        {
            get
            {
                if (Site == null)
                {
                    return -1;
                }
                int i = Site.Name.LastIndexOf('.');
                if (i < 0)
                {
                    return -1;
                }
                return int.Parse(Site.Name.Substring(i + 1));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public ExpressionInfo Component { get; private set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Expression
        {
            get => Component;
            set
            {
                // An equal value is ignored, so neither the field nor the collection is rewritten.
                if (Equals(Component, value))
                {
                    return;
                }

                Component = value;
                // Without a valid index only this designer's Component changes, and the underlying
                // collection keeps its old entry.
                int i = Index;
                if (i >= 0)
                {
                    _expressions[i] = value;
                }
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        public string Name { get; }

        public PropertyDescriptor ExpressionProperty { get; private set; }
    }

    /// <summary>
    /// Presents a Grouping with nested designers for its group expressions, page break and filters,
    /// alongside properties taken directly from the grouping.
    /// </summary>
    sealed class GroupDesigner : ItemDesignerBase<Grouping>
    {
        public readonly PropertyDescriptor NameProperty;

        /// <summary>
        /// enablePageBreak is passed to PageBreakDesigner to decide whether NewPage is shown. It
        /// also decides whether PrintFooterAtBottom is registered, and that property carries
        /// FplOnlyAttribute.
        /// </summary>
        public GroupDesigner(Grouping grouping, bool enablePageBreak, Func<bool> isRdlMode) : base(grouping, isRdlMode)
        {
            NameProperty = AddProperty(grouping, x => x.Name);

            // The nested designers are built before the AddProperty calls on this that expose
            // them.
            GroupExpressions = new DesignExpressionCollection(grouping.GroupExpressions);
            PageBreak = new PageBreakDesigner(grouping.PageBreak, enablePageBreak);
            Filters = new FilterCollection(grouping.Filters);

            AddProperty(grouping, x => x.DataElementName,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyDataElementName),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyDataElementNameDescription));
            AddProperty(grouping, x => x.DataElementOutput,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyDataElementOutput),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription));
            AddProperty(this, x => x.GroupExpressions,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyGroupExpressions),
                new EditorAttribute(typeof(GroupCollectionEditor), typeof(UITypeEditor)),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyGroupExpressionsDescription));
            AddProperty(this, x => x.Filters,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyFilters),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyFiltersDescription));
            AddProperty(this, x => x.PageBreak,
                Categories.Layout,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyPageBreak),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyPageBreakDescription));
            AddProperty(grouping, x => x.Label,
                Categories.Misc,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyLabel),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyLabelDescription));
            AddProperty(grouping, x => x.NewSection,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyNewSection),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyNewSectionDescription));
            AddProperty(grouping, x => x.Parent,
                Categories.Misc,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyParent),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyParentDescription));
            if (enablePageBreak)
            {
                AddProperty(grouping, x => x.PrintFooterAtBottom,
                    Categories.Misc,
                    new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyPrintFooterAtBottom),
                    new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyPrintAtBottomDescription),
                    new FplOnlyAttribute());
            }
        }

        public DesignExpressionCollection GroupExpressions { get; private set; }
        public PageBreakDesigner PageBreak { get; private set; }
        public FilterCollection Filters { get; private set; }
    }

    sealed class GroupCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
    {
        public GroupCollectionEditor(Type type) : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // Falls back to the base text only when Name is null. The cast requires every item to
            // be an ExpressionDesigner.
            return ((ExpressionDesigner)value).Name ?? base.GetDisplayText(value);
        }
    }

    /// <summary>
    /// Same counter scheme as FilterValuesDesigner, but items here are group expressions named
    /// GroupExpressionN.
    /// </summary>
    sealed class DesignExpressionCollection : DesignCollection<ExpressionInfo, ExpressionDesigner>
    {
        private readonly ExpressionInfoCollection _expressions;
        private int _id;

        internal DesignExpressionCollection(ExpressionInfoCollection expressions)
        {
            _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));

            Initialize(expressions);
        }

        protected override ExpressionInfo CreateItem(Type type)
        {
            return ExpressionInfo.FromString(string.Empty);
        }

        public override ExpressionDesigner CreateDesigner(ExpressionInfo value)
        {
            return new ExpressionDesigner(_expressions, value, ++_id);
        }

        public override void DestroyInstance(object instance)
        {
            --_id;
            base.DestroyInstance(instance);
        }
    }

    sealed class ExpressionDesigner : Common.DesignExpression
    {
        /// <summary>
        /// The third base argument is null. The id only feeds the read-only display name.
        /// </summary>
        public ExpressionDesigner(ExpressionInfoCollection expressions, ExpressionInfo row, int id) : base(expressions, row, null)
        {
            Name = $"GroupExpression{id}";
            AddProperty(this, x => x.Name);
        }

        [System.ComponentModel.ReadOnly(true)]
        public string Name { get; }
    }

    /// <summary>
    /// Registers page-break properties on the model object in this order: BreakLocation, then
    /// NewPage when newPageEnabled is true, then Disabled.
    /// </summary>
    sealed class PageBreakDesigner : ItemDesignerBase
    {
        public PageBreakDesigner(PageBreak pageBreak, bool newPageEnabled)
        {
            AddProperty(pageBreak, x => x.BreakLocation,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyPageBreakLocation),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyPageBreakDescription));

            if (newPageEnabled)
            {
                AddProperty(pageBreak, x => x.NewPage,
                    new System.ComponentModel.DisplayNameAttribute(Ddr.Resources.PropertyNewPage),
                    new System.ComponentModel.DescriptionAttribute(Ddr.Resources.PropertyNewPageDescription));
            }

            AddProperty(pageBreak, x => x.Disabled,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyPageBreakDisabled),
                new System.ComponentModel.DescriptionAttribute(CommonResources.PageBreakDisabledDescription));
        }
    }

    sealed class SortingDesigner : ItemDesignerBase, IItemDesigner<SortBy>
    {
        /// <summary>
        /// Static, so one counter is shared by every SortingDesigner in the process. With two sort
        /// clauses already alive anywhere, the next one is named SortExpression3.
        /// </summary>
        private static int _id;
        private bool _disposed;

        public SortingDesigner(SortBy sortBy)
        {
            if (sortBy == null)
            {
                // The reported parameter name is "item", not "sortBy".
                throw new ArgumentNullException("item");
            }

            Component = sortBy;

            AddProperty(sortBy, x => x.SortExpression,
                Categories.Data,
                new System.ComponentModel.TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertySortExpression));
            AddProperty(sortBy, x => x.Direction,
                Categories.Data,
                new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertySortOrder));

            Name = $"SortExpression{++_id}";
            AddProperty(this, x => x.Name, Categories.Data);
        }

        public override void Dispose()
        {
            // The guard makes a repeated Dispose call leave the shared counter alone, so each
            // instance lowers it at most once.
            if (_disposed)
            {
                return;
            }

            --_id;

            base.Dispose();

            // The flag is set only after base.Dispose returns.
            _disposed = true;
        }

        [System.ComponentModel.ReadOnly(true)]
        public string Name { get; }

        public SortBy Component { get; private set; }
    }

    sealed class SortingCollection : DesignCollection<SortBy, SortingDesigner>
    {
        public SortingCollection(IList<SortBy> sortBys)
        {
            Initialize(sortBys);
        }
    }

    sealed class SortExpressionsCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
    {
        public SortExpressionsCollectionEditor(Type type) : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // The cast requires each edited item to be a SortingDesigner.
            return ((SortingDesigner)value).Name;
        }
    }
}

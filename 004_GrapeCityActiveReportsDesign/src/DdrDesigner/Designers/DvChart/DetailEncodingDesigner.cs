/*
 * Presents a chart detail encoding in the property grid. It shows null exclusion, grouping and
 * sorting settings, and lists the encoding's field items as an editable Values collection tied to
 * the owning report item. The declared defaults of false and None let the grid mark changed
 * settings and offer to reset them.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using AggregateType = GrapeCity.ActiveReports.PageReportModel.DV.AggregateType;
using DetailEncoding = GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding;
using SortType = GrapeCity.ActiveReports.PageReportModel.DV.SortType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

    internal class DetailEncodingDesigner : ItemDesignerBase<DetailEncoding>, IReportItemChild
    {
        public DetailEncodingDesigner(DetailEncoding encoding, ReportItem parent) : base(encoding)
        {
            Parent = parent;
            this.ComponentProperty(x => x.ExcludeNulls, new DefaultValueAttribute(false));
            this.ComponentProperty(x => x.Group, new DefaultValueAttribute(DetailEncoding.GroupType.None));
            // The sorting field is picked from the fields list with the same expression-node
            // filter arguments that the text encoding designer uses for its Value.
            this.ComponentProperty(x => x.SortingField, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
                new ExpressionNodeFilterAttribute("Aggregate", "Document Map"));
            this.ComponentProperty(x => x.Sort, new DefaultValueAttribute(SortType.None));
            this.ComponentProperty(x => x.SortingAggregate, new DefaultValueAttribute(AggregateType.None));

            // Values edits the encoding's own Field.Items in place, and "Detail" is the kind
            // passed on to the collection.
            Values = new DesignExpressionCollection(encoding.Field.Items, Parent, "Detail", false);
            this.AddProperty(this, x => x.Values, new EditorAttribute(typeof(PaletteColorEditor), typeof(UITypeEditor)),
                new System.ComponentModel.DescriptionAttribute(Resources.PropertyDvChartDetailValuesDescription));
        }

        public DesignExpressionCollection Values { get; }

        /// <summary>
        /// Unlike the aggregate encoding designer, this asks for the display name even when there
        /// are no field items.
        /// </summary>
        public override string ToString() => Component.Field.Items.DisplayName();

        public ReportItem Parent { get; }
    }
}

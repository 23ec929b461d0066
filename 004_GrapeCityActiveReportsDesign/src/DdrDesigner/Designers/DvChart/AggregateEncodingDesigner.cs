/*
 * Wraps a chart value-aggregate encoding for the property grid. It shows the encoding's aggregate
 * type and action as component properties, and its field items as an editable Values collection
 * tied to the owning report item. The type string given to the constructor goes on to that
 * collection, and derived designers pass their own encoding kind here.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using AggregateType = GrapeCity.ActiveReports.PageReportModel.DV.AggregateType;
using AggregateEncoding = GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.AggregateEncoding;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using LegendType = GrapeCity.DataVisualization.Options.LegendType;
    internal partial class AggregateEncodingDesigner : ItemDesignerBase<AggregateEncoding>, IReportItemChild
    {
        private LegendType _type;

        public AggregateEncodingDesigner(AggregateEncoding encoding, ReportItem parent, string type) : base(encoding)
        {
            Parent = parent;
            // Parsing ignores case; if the string matches no legend type, the field keeps the
            // enum's default value.
            Enum.TryParse(type, true, out _type);
            this.ComponentProperty(x => x.Aggregate, new DefaultValueAttribute(AggregateType.None));
            this.ComponentProperty(x => x.Action, 
                Categories.Common,
                new EditorAttribute(typeof(AggregateEncodingActionUITypeEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(ActionRootConverter)));

            // Values works over the encoding's own Field.Items collection, so edits made through
            // it change the encoding itself.
            Values = new DesignExpressionCollection(encoding.Field.Items, Parent, type, false);
            this.AddProperty(this, x => x.Values, new EditorAttribute(typeof(PaletteColorEditor), typeof(UITypeEditor)));
        }

        public ReportItem Parent { get; }

        public DesignExpressionCollection Values { get; }

        /// <summary>
        /// An encoding with no field items shows as empty text instead of asking the collection for
        /// a display name.
        /// </summary>
        public override string ToString() => Component.Field.Items.Count <= 0 ? string.Empty : Component.Field.Items.DisplayName();
    }
}

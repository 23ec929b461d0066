/*
 * Specializes the aggregate encoding designer for the color channel and adds a ShowValuesName
 * switch that replaces the color fields with a single VALUESNAME expression.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using AggregateEncoding = GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.AggregateEncoding;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class ColorEncodingDesigner : AggregateEncodingDesigner
    {
        /// <summary>
        /// This is looked up from the parent's site on each access, so the parent must be sited
        /// when the setter adds an item.
        /// </summary>
        private IDesignerHost DesignerHost => Parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

        public ColorEncodingDesigner(AggregateEncoding encoding, ReportItem parent) : base(encoding, parent, "Color")
        {
            this.AddProperty(this, x => x.ShowValuesName);
        }

        [RefreshProperties(RefreshProperties.All)]
        public bool ShowValuesName
        {
            // True when any color field expression contains VALUESNAME as a case-sensitive
            // substring, not only when it is the sole field.
            get => Component.Field.Items.Where(a => a.Value.Expression.Contains("VALUESNAME")).Any();
            set
            {
                // Both true and false clear every color field first, so turning the switch off
                // leaves no fields.
                Values.Clear();
                if (value)
                    Values.AddItem(new FieldItem((ExpressionInfo)"VALUESNAME"), DesignerHost);
            }
        }
    }
}

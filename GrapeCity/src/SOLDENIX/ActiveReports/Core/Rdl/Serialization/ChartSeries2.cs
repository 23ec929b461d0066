/*
 * One chart series: its name, visibility, type, subtype, axis names and data points. Subtype falls
 * back to a value derived from Type when none has been set.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.Enterprise.Data.Expressions;
    using System.Collections.ObjectModel;

    internal class ChartSeries2
    {
        private string subtype = "";
        public string Name;
        public ExpressionInfo Visible;
        public string Type = "Column";
        /// <summary>
        /// Returns a stored non-empty subtype unchanged. Otherwise, Type "Column" gives "Plain" and
        /// Type "Shape" gives "Pie". Any other type returns the stored value, which is "" or null.
        /// The derived value is never written back, so a later change to Type changes the result.
        /// </summary>
        public string Subtype
        {
            get
            {
                if (!string.IsNullOrEmpty(this.subtype))
                {
                    return this.subtype;
                }

                if (this.Type == "Column")
                {
                    return "Plain";
                }
                else if (this.Type == "Shape")
                {
                    return "Pie";
                }
                return this.subtype;
            }
            set
            {
                this.subtype = value;
            }
        }
        public string ValueAxisName = "Primary";
        public string CategoryAxisName = "Primary";
        public Collection<ChartDataPoint2> DataPoints = new Collection<ChartDataPoint2>();
        public ChartLegendItem ChartItemInLegend = new ChartLegendItem();
    }
}

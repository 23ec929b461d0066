using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Collection of range designers of a size legend.
    /// </summary>
    internal class RangeOptionCollection : DesignCollection<LegendRangeOption, RangeOptionDesigner>
    {
        private LegendOption _legend;

        /// <summary>
        /// Creates RangeOptionCollection for the ranges of the legend.
        /// </summary>
        public RangeOptionCollection(LegendOption legend)
        {
            // The legend is kept so each range designer can find its position in
            // legend.RangeOptions.
            _legend = legend;
            // The designers are built from the legend's existing ranges.
            Initialize(legend.RangeOptions);
        }

        /// <summary>
        /// Creates designer for the range.
        /// </summary>
        public override RangeOptionDesigner CreateDesigner(LegendRangeOption option)
        {
            return new RangeOptionDesigner(_legend, option);
        }
    }

    /// <summary>
    /// Range designer.
    /// </summary>
    internal class RangeOptionDesigner : ItemDesignerBase<LegendRangeOption>
    {
        /// <summary>
        /// The owning legend is kept only to number this range within it.
        /// </summary>
        LegendOption _parent;

        /// <summary>
        /// Creates RangeOptionDesigner.
        /// </summary>
        public RangeOptionDesigner(LegendOption parent, LegendRangeOption option):base(option)
        {
            _parent = parent;
            // Each range exposes only its upper bound To and its Title.
            AddProperty(this, t => t.To, Categories.Misc, new DescriptionAttribute(Ddr.Resources.PropertySizeLegendRangeToDescription));
            AddProperty(this, t => t.Title, Categories.Misc, new DescriptionAttribute(Ddr.Resources.PropertySizeLegendRangeTitleDescription));
        }

        #region Grabbed properties
        /// <summary>
        /// Gets or sets the To property.
        /// </summary>
        public double To
        {
            get { return Component.To; }
            set { Component.To = value; }
        }
        /// <summary>
        /// Range title
        /// </summary>
        public string Title
        {
            get { return Component.Title; }
            set { Component.Title = value; }
        }
        #endregion


        /// <summary>
        /// Represent itself as "Range{Index}".
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The number shown is 1-based, e.g. the first range is "Range1". A range missing from
            // the list shows as "Range0".
            return $"Range{_parent.RangeOptions.IndexOf(Component) + 1}";
        }
    }
}

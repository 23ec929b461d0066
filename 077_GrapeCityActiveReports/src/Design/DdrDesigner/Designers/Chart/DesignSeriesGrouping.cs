/*
 * Wraps one model SeriesGrouping for the chart designer and lets a DesignSeriesGroupings list own
 * it. It has the same shape as the category wrapper. The dynamic series is exposed as a
 * DesignDynamicCategoriesSeries made through the designer host, and the static series as a
 * DesignStaticMemberCollection, with both registered as shadow properties. Name edits the dynamic
 * series grouping's name and notifies the owning list. The explicit cast returns the model
 * grouping for commits.
 */
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class DesignSeriesGrouping : CompositePropertyBase
    {
        /// <summary>
        /// Must be assigned before any wrapper is created, because the designer host is resolved
        /// through chart.Site.
        /// </summary>
        private readonly PageReportModel.Chart chart;
        /// <summary>
        /// Owning list for rename notices; may be null.
        /// </summary>
        private readonly DesignSeriesGroupings _owner;
        private DesignDynamicCategoriesSeries dynamicSeries;
        private readonly DesignStaticMemberCollection staticSeries;
        public const string DisplayMemberPropertyName = "Name";
        private IDesignerHost host;

        public DesignSeriesGrouping(PageModel.Chart chart, PageModel.SeriesGrouping group, DesignSeriesGroupings owner)
            : 
            base(group, "SeriesGrouping", owner)
        {
            this.chart = chart;
            // Built after chart is set; creating this wrapper goes through DesignerHost.
            dynamicSeries = CreateDesignWrapper(group.DynamicSeries);
            var propertyInfo = typeof(DesignSeriesGrouping).GetProperty("DynamicSeries",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // Registers the DynamicSeries property as a shadow property backed by this wrapper, so
            // reads and writes of it reach the wrapper rather than the model grouping directly.
            ShadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, this);
            staticSeries = new DesignStaticMemberCollection(this, "StaticSeries", group.StaticSeries);
            propertyInfo = typeof(DesignSeriesGrouping).GetProperty("StaticSeries",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            ShadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, this);
            _owner = owner;
        }

        /// <summary>
        /// Yields the wrapped model grouping, or null if the wrapped instance is not a
        /// SeriesGrouping.
        /// </summary>
        public static explicit operator PageReportModel.SeriesGrouping(DesignSeriesGrouping designGrouping)
        {
            return ((IWrappedComponent)designGrouping).WrappedInstance as PageReportModel.SeriesGrouping;
        }

        /// <summary>
        /// Re-creates the dynamic series wrapper from the wrapped grouping's current DynamicSeries,
        /// so the old wrapper object is replaced; it does nothing if the wrapped instance is not a
        /// SeriesGrouping.
        /// </summary>
        public void SetDynamicSeries(PageReportModel.DynamicCategoriesSeries series)
        {
            var grouping = (((IWrappedComponent)this).WrappedInstance as PageReportModel.SeriesGrouping);
            if (grouping == null)
            {
                return;
            }
            dynamicSeries = CreateDesignWrapper(grouping.DynamicSeries);
        }

        public DesignDynamicCategoriesSeries DynamicSeries
        {
            get { return dynamicSeries; }
        }

        public DesignStaticMemberCollection StaticSeries
        {
            get { return staticSeries; }
        }

        public string Name
        {
            get { return DynamicSeries.Grouping.Name; }
            set
            {
                // Skips the write and the notification when the name is unchanged.
                if (DynamicSeries.Grouping.Name != value)
                {
                    DynamicSeries.Grouping.Name = value;
                    RaiseItemChanged();
                }
            }
        }

        private void RaiseItemChanged()
        {
            if (_owner != null)
            {
                _owner.NotifyListItemChanged(this);
            }
        }

        /// <summary>
        /// The host creates the component unbound, and Initialize then binds it to the given series
        /// under the property name DynamicSeries.
        /// </summary>
        private DesignDynamicCategoriesSeries CreateDesignWrapper(PageReportModel.DynamicCategoriesSeries series)
        {
            DesignDynamicCategoriesSeries designSeries = DesignerHost.CreateComponent(typeof(DesignDynamicCategoriesSeries)) as DesignDynamicCategoriesSeries;
            designSeries.Initialize(this, "DynamicSeries", series, this.chart);
            return designSeries;
        }

        /// <summary>
        /// Resolved on first use from the chart's site and cached; if the lookup yields null, it is
        /// retried on the next call.
        /// </summary>
        private IDesignerHost DesignerHost
        {
            get
            {
                if (host == null)
                {
                    host = chart.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
                return host;
            }
        }
    }
}

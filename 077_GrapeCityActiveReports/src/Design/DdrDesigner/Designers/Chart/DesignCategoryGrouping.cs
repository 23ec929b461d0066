/*
 * Wraps one model CategoryGrouping for the chart designer and lets a DesignCategoryGroupings list
 * own it. Its dynamic categories are exposed as a DesignDynamicCategoriesSeries component made
 * through the designer host, and its static categories as a DesignStaticMemberCollection. Both are
 * registered as shadow properties so that property editing goes through these wrappers. Name reads
 * and writes the dynamic grouping's name and tells the owning list which row changed. The explicit
 * cast gives back the model object when the list commits.
 */
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class DesignCategoryGrouping : CompositePropertyBase
    {
        /// <summary>
        /// Must be set before CreateDesignWrapper runs, because the designer host is looked up
        /// through this chart's Site.
        /// </summary>
        private readonly PageReportModel.Chart chart;
        /// <summary>
        /// Collection that receives row-change notices; may be null, in which case renames raise
        /// nothing.
        /// </summary>
        private readonly DesignCategoryGroupings _owner;
        public const string DisplayMemberPropertyName = "Name";
        private DesignDynamicCategoriesSeries dynamicCategories;
        private readonly DesignStaticMemberCollection staticCategories;
        private IDesignerHost host;

        public DesignCategoryGrouping(PageModel.Chart chart, PageModel.CategoryGrouping grouping, DesignCategoryGroupings owner)
            :
            base(grouping, "CategoryGrouping", owner)
        {
            this.chart = chart;
            // The order matters: chart was assigned on the line above, since DesignerHost reads
            // chart.Site.
            dynamicCategories = CreateDesignWrapper(grouping.DynamicCategories);
            var propertyInfo = typeof(DesignCategoryGrouping).GetProperty("DynamicCategories",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // Registers the DynamicCategories property as a shadow property backed by this
            // wrapper, so reads and writes of it reach the wrapper rather than the model grouping
            // directly.
            ShadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, this);
            staticCategories = new DesignStaticMemberCollection(this, "StaticCategories", grouping.StaticCategories);
            propertyInfo = typeof(DesignCategoryGrouping).GetProperty("StaticCategories",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            ShadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, this);
            _owner = owner;
        }

        /// <summary>
        /// Returns the wrapped model grouping, or null if the wrapped instance is not a
        /// CategoryGrouping.
        /// </summary>
        public static explicit operator PageReportModel.CategoryGrouping(DesignCategoryGrouping designGrouping)
        {
            return ((IWrappedComponent)designGrouping).WrappedInstance as PageReportModel.CategoryGrouping;
        }

        /// <summary>
        /// Rebuilds the dynamic-categories wrapper from the wrapped grouping's current
        /// DynamicCategories, replacing the previous wrapper object; it returns without change when
        /// the wrapped instance is not a CategoryGrouping.
        /// </summary>
        public void SetDynamicCategories(PageReportModel.DynamicCategoriesSeries series)
        {
            var grouping = (((IWrappedComponent)this).WrappedInstance as PageReportModel.CategoryGrouping);
            if (grouping == null)
            {
                return;
            }
            dynamicCategories = CreateDesignWrapper(grouping.DynamicCategories);
        }

        public string Name
        {
            get { return DynamicCategories.Grouping.Name; }
            set
            {
                // Comparing first means assigning the same name raises no list notification.
                if (DynamicCategories.Grouping.Name != value)
                {
                    DynamicCategories.Grouping.Name = value;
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

        public DesignDynamicCategoriesSeries DynamicCategories
        {
            get { return dynamicCategories; }
        }

        public DesignStaticMemberCollection StaticCategories
        {
            get { return staticCategories; }
        }

        /// <summary>
        /// Asks the designer host to create the component and then calls Initialize, because the
        /// host path uses the parameterless constructor and leaves the wrapper unbound.
        /// </summary>
        private DesignDynamicCategoriesSeries CreateDesignWrapper(PageReportModel.DynamicCategoriesSeries categories)
        {
            DesignDynamicCategoriesSeries designCategories = DesignerHost.CreateComponent(typeof(DesignDynamicCategoriesSeries)) as DesignDynamicCategoriesSeries;
            designCategories.Initialize(this, "DynamicCategories", categories, this.chart);
            return designCategories;
        }

        /// <summary>
        /// Looked up lazily and cached once found; a null result is looked up again on the next
        /// access. It needs chart.Site to be set.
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

/*
 * Designer wrapper around a model DynamicCategoriesSeries, used for both a category grouping's
 * dynamic categories and a series grouping's dynamic series. It exposes the series' Grouping and
 * Sorting through wrapper objects registered as shadow properties. Parent reports the chart it
 * belongs to. It implements IComponent so a designer host can create it with the parameterless
 * constructor, after which Initialize binds it to the model object.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions;
using PageModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class DesignDynamicCategoriesSeries : CompositePropertyBase, IReportItemChild, IComponent
    {
        private DesignGrouping grouping;

        public DesignGrouping Grouping
        {
            get { return grouping; }
            set
            {
                grouping = value;
            }
        }

        private DesignSortByCollection sorting;

        public DesignSortByCollection Sorting
        {
            get { return sorting; }
        }

        /// <summary>
        /// Set only by Initialize; Parent is null until then.
        /// </summary>
        PageModel.Chart chart;
        public PageModel.ReportItem Parent
        {
            get { return chart; }
        }

        /// <summary>
        /// Leaves the wrapper unbound; callers must call Initialize before using Grouping, Sorting
        /// or Parent.
        /// </summary>
        public DesignDynamicCategoriesSeries()
        {
        }

        public DesignDynamicCategoriesSeries(object owner, string sourcePropertyName, PageModel.DynamicCategoriesSeries source, PageModel.Chart parent) :
            base(source, sourcePropertyName, owner)
        {
            Initialize(owner, sourcePropertyName, source, parent);
        }

        /// <summary>
        /// Binds the base only while nothing is wrapped, so a later call does not rebind the
        /// wrapped instance. The Grouping and Sorting wrappers and their shadow properties are
        /// rebuilt on every call. source must not be null, since its Grouping and Sorting are read.
        /// </summary>
        public void Initialize(object owner, string sourcePropertyName, PageModel.DynamicCategoriesSeries source, PageModel.Chart parent)
        {
            if (((IWrappedComponent)this).WrappedInstance == null)
            {
                Initialize(source, sourcePropertyName, owner);
            }
            this.chart = parent;
            grouping = new DesignGrouping(this, "Grouping", source.Grouping);
            // Only public instance properties are searched, which matches both Grouping and
            // Sorting.
            PropertyInfo propertyInfo = typeof(DesignDynamicCategoriesSeries).GetProperty("Grouping", BindingFlags.Instance | BindingFlags.Public);
            ShadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, this);
            sorting = new DesignSortByCollection(source.Sorting, "Sorting", this);
            propertyInfo = typeof(DesignDynamicCategoriesSeries).GetProperty("Sorting", BindingFlags.Instance | BindingFlags.Public);
            ShadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, this);
        }

        #region IComponent Members

        /// <summary>
        /// The IComponent members are the minimum needed to be created and sited by a designer
        /// host; Site is stored as given.
        /// </summary>
        public event EventHandler Disposed;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ISite Site { get; set; }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }

}

/*
 * Wraps a model DynamicCategoriesSeries for the designer, exposing its grouping and sort
 * expressions as designer objects while acting as an IComponent with a site. It can be built with
 * the full constructor or created empty and then set up through Initialize, which is how
 * DesignCategoryGrouping creates it.
 */
using System.ComponentModel;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class DesignDynamicCategoriesSeries : CompositeProperty, IReportItemChild, IComponent
	{
		private DesignGrouping grouping;
		private DesignSortByCollection sorting;
		private PageReportModel.Chart chart;
		private ISite site;
		/// <summary>
		/// Leaves everything unset; Initialize must run before Grouping, Sorting or Parent are
		/// used.
		/// </summary>
		public DesignDynamicCategoriesSeries()
		{
		}

		public DesignDynamicCategoriesSeries(object parent, string propertyName, PageReportModel.DynamicCategoriesSeries wrapped, PageReportModel.Chart chart)

			: base(wrapped, propertyName, parent)
		{
			Initialize(parent, propertyName, wrapped, chart);
		}

		public void Initialize(object parent, string propertyName, PageReportModel.DynamicCategoriesSeries wrapped, PageReportModel.Chart chart)

		{
			// Base initialization is skipped when the full constructor already passed the wrapped
			// series to the base.
			if ((this as ICompositeProperty).WrappedInstance == null)
			{
				Initialize(wrapped, propertyName, parent);
			}
			this.chart = chart;
			// Recreated on each call, replacing any earlier Grouping and Sorting wrappers and
			// their shadow entries.
			grouping = new DesignGrouping(this, "Grouping", wrapped.Grouping);
			PropertyInfo pi = typeof(DesignDynamicCategoriesSeries).GetProperty("Grouping", BindingFlags.Public | BindingFlags.Instance);
			ShadowProperties[pi.Name] = new ReflectedShadowProperty(this, pi, this);

			sorting = new DesignSortByCollection(wrapped.Sorting, "Sorting", this);
			pi = typeof(DesignDynamicCategoriesSeries).GetProperty("Sorting", BindingFlags.Public | BindingFlags.Instance);
			ShadowProperties[pi.Name] = new ReflectedShadowProperty(this, pi, this);

		}

		public DesignGrouping Grouping
		{
			get
			{
				return grouping;
			}
			set
			{
				grouping = value;

			}
		}

		public DesignSortByCollection Sorting
		{
			get
			{
				return sorting;
			}

		}
		/// <summary>
		/// The parent report item is the chart given to Initialize.
		/// </summary>
		public PageReportModel.ReportItem Parent => chart;

		#region IComponent Members

		public event System.EventHandler Disposed;

		public ISite Site
		{
			get
			{
				return site;
			}
			set
			{
				site = value;
			}
		}

		/// <summary>
		/// Does nothing and raises no Disposed event.
		/// </summary>
		public void Dispose()
		{

		}

		#endregion

	}
}

/*
 * Base for chart-part designers that are built without a component and filled in afterwards.
 * Initialize sets the component, parent item and verbs together, and the part reports the chart's
 * UI context.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Ddr.DesignService;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal abstract class DvChartPartDesigner<T> : ItemDesignerBase<T>, IReportItemChild where T: class
	{
		/// <summary>
		/// Passes default as the component, so Component stays unset until Initialize is called.
		/// </summary>
		protected DvChartPartDesigner() : base(default)
		{
		}

		/// <summary>
		/// Derived classes that override this should call the base, or Verbs, Component and Parent
		/// stay unset.
		/// </summary>
		public virtual void Initialize(T component, ReportItem parent, DesignerVerbCollection verbs)
		{
			Verbs = verbs;
			Component = component;
			Parent = parent;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DesignerVerbCollection Verbs { get; private set; }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ReportItem Parent { get; private set; }

		public System.Guid UiContextGuid => CommandGroupIds.DvChartUIContext;
	}
}

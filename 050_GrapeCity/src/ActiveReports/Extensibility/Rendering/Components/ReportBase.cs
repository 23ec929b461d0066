using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a layout of a physical report.
	/// </summary>
	public abstract class ReportBase
	{
		/// <summary>
		/// Creates an instance of the report layout.
		/// </summary>
		protected internal ReportBase()
		{
		}

		/// <summary>
		/// Gets a sequence of sections for given report. 
		/// </summary>
		public abstract IReadOnlyList<ReportSectionBase> ReportSections { get; }

		/// <summary>
		/// Gets the visible report sections.
		/// </summary>
		public IEnumerable<ReportSectionBase> VisibleReportSections =>
			ReportSections.Where(x => !x.Hidden);

		/// <summary>
		/// Gets the license level of the report.
		/// </summary>
		public abstract LicenseLevel LicenseLevel { get; }

		/// <summary>
		/// Gets the position where expressions will be evaluated.
		/// </summary>
		public EvalPosition EvaluationPosition { get; internal set; }

		/// <summary>
		/// Gets the PageNumber for the start of the multi-sheet (0-based).
		/// </summary>
		public abstract int StartPageNumber { get; }

		/// <summary>
		/// Gets the evaluation message from the license check. Corresponds to the report name at this point. 
		/// </summary>
		public abstract string GetEvaluationMessage(bool proFeature);

		/// <summary>
		/// Gets a value indicating report has delayed values.
		/// </summary>
		public abstract bool HasDelayedValues { get; }

		/// <summary>Gets the type of the viewer.</summary>
		/// <value>The type of the viewer.</value>
		public virtual ViewerType ViewerType { get; internal set; }

		/// <summary>
		/// Gets a reference to the data which can be used to create interactive features.
		/// </summary>
		public abstract InteractiveData InteractiveData { get; }

		/// <summary>
		/// True when snapshot has limited interactivity (only excel renderer currently),
		/// and fully interactive features remain server side, such as sorting.
		/// </summary>
		public bool IsSnapshotLimitedInteractivity { get; internal set; }
	}
}

using System;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	/// Globals is the primary data member at the document level, and it provides methods and properties which represent the foundation of a report.
	/// </summary>
	public sealed class Globals
	{
		/// <summary>
		/// Shared across forks so every page-level view reports the same report name, folder and
		/// start time.
		/// </summary>
		private readonly IReportInformationService _reportInfo;
		/// <summary>
		/// Swapped per fork; this is what makes page numbers differ between Globals instances of
		/// one report.
		/// </summary>
		private readonly IPageInformationService _pageInfo;

		/// <summary>Constructs an instance of <see cref="Globals" />.</summary>
		/// <param name="reportInfo">Report information service.</param>
		/// <param name="pageInfo">Page information service.</param>
		internal Globals(IReportInformationService reportInfo, IPageInformationService pageInfo)
		{
			// Both services are required here, so every page property can rely on them being set.
			_reportInfo = reportInfo ?? throw new ArgumentNullException(nameof(reportInfo));
			_pageInfo = pageInfo ?? throw new ArgumentNullException(nameof(pageInfo));
		}

		/// <summary>Constructs an instance of <see cref="Globals" />.</summary>
		/// <param name="current">Current Globals instance to share report info service with.</param>
		/// <param name="pageInfo">Page information service.</param>
		private Globals(Globals current, IPageInformationService pageInfo)
		{
			if (pageInfo == null)
				throw new ArgumentNullException(nameof(pageInfo));
			_pageInfo = pageInfo;
			// The report service is taken from the existing instance, so only the page service
			// changes.
			_reportInfo = current._reportInfo;
		}

		/// <summary>Creates a new instance of <see cref="Globals" />.</summary>
		/// <param name="pageInfo">Page information service to use in the new Globals object.</param>
		/// <returns>Globals object.</returns>
		internal Globals Fork(IPageInformationService pageInfo) => new Globals(this, pageInfo);

		/// <summary>
		/// Gets the date and time, down to the second, the report started to run.
		/// </summary>
		public DateTime ExecutionTime => _reportInfo.ExecutionTime;

		/// <summary>
		/// The folder where the report is located.
		/// </summary>
		public string ReportFolder => _reportInfo.ReportFolder;

		/// <summary>
		/// The name of the currently running report.
		/// </summary>
		public string ReportName => _reportInfo.ReportName;

		/// <summary>
		/// Returns the current page number in the rendered report.
		/// </summary>
		public object PageNumber => GetPageInformation(pageInfo => pageInfo.GetPageNumber());

		/// <summary>
		/// Returns the number of pages in the rendered report.
		/// </summary>
		public object TotalPages => GetPageInformation(pageInfo => pageInfo.GetPageCount());

		/// <summary>
		/// Returns the current page number in the report section that is being processed.
		/// </summary>
		public object PageNumberInSection => GetPageInformation(pageInfo => pageInfo.GetPageNumberInSection());

		/// <summary>
		/// Returns the number of pages in the report section that is being processed.
		/// </summary>
		public object TotalPagesInSection => GetPageInformation(pageInfo => pageInfo.GetPageCountInSection());

		/// <summary>
		/// Gets the current page number in the rendered report over several PageReport instances.
		/// </summary>
		public object CumulativePageNumber => GetPageInformation(pageInfo => pageInfo.GetCumulativePageNumber());

		/// <summary>
		/// Gets the number of pages in the rendered report over several PageReport instances.
		/// </summary>
		public object CumulativeTotalPages => GetPageInformation(pageInfo => pageInfo.GetCumulativePageCount());

		/// <summary>
		/// A pending page value shows as '?', for example a total page count before pagination has
		/// finished.
		/// </summary>
		private object GetPageInformation(Func<IPageInformationService, PageInfoResult> getter) =>
			GetPageInformation(getter, '?');

		private object GetPageInformation(Func<IPageInformationService, PageInfoResult> getter, object pendingPlaceholder)
		{
			// Read into a local once, so the null check and the call both see the same reference.
			var pageInfo = _pageInfo;
			if (pageInfo == null)
				return null;
			var result = getter(pageInfo);
			// Pending is tested before HasValue, so an unfinished count yields the placeholder
			// rather than null.
			if (result.Status == PageInfoStatus.Pending)
				return pendingPlaceholder;
			// A finished result with no value gives null, which is different from the pending
			// placeholder.
			return result.HasValue ? result.Value : null;
		}

		/// <summary>
		/// Gets the named property of the object.
		/// </summary>
		/// <param name="name">Name of the property.</param>
		/// <returns>Value of the property.</returns>
		[System.Runtime.CompilerServices.IndexerName("Properties")]
		public object this[string name] => ExpressionExtensions2.GetProperty(this, name);
	}
}

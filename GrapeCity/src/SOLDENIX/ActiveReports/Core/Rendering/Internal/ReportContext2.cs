/*
 * Holds the per-run rendering state of one report: the metadata root, target device, page
 * counters, section page ranges, theme count, collation mode and cumulative aggregate state. The
 * constructor creates a PageInformationProvider bound to this context and registers it with the
 * report's service container; Dispose clears the section ranges and unregisters it.
 * IncrementPageCount uses Interlocked, so pages can be counted from several threads.
 */
using System;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class ReportContext2 : IDisposable
{
	public readonly AggregateCalculator.CumulativeStateStore CumulativeStates;

	private readonly object syncRoot = new object();

	private bool isCompleted;

	private int pageCount;

	private IMetadataDictionary metadata;

	private IReport report;

	private ITargetDevice targetDevice;

	private PageInformationProvider pageInformationService;

	private int themeCount;

	private CollateBy collateBy;

	private PageRangeTracker sections;

	public IMetadataDictionary Metadata
	{
		get
		{
			return metadata;
		}
		private set
		{
			metadata = value;
		}
	}

	public IReport Report
	{
		get
		{
			return report;
		}
		private set
		{
			report = value;
		}
	}

	public ITargetDevice TargetDevice
	{
		get
		{
			return targetDevice;
		}
		set
		{
			targetDevice = value;
		}
	}

	public PageInformationProvider PageInformationService
	{
		get
		{
			return pageInformationService;
		}
		private set
		{
			pageInformationService = value;
		}
	}

	public int ThemeCount
	{
		get
		{
			return themeCount;
		}
		private set
		{
			themeCount = value;
		}
	}

	public CollateBy CollateBy
	{
		get
		{
			return collateBy;
		}
		private set
		{
			collateBy = value;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return isCompleted;
		}
		set
		{
			lock (syncRoot)
			{
				isCompleted = true;
			}
		}
	}

	public int PageCount => pageCount;

	/// <summary>
	/// With no themes the factor is 1; 12 pages and 2 themes give 24.
	/// </summary>
	public int TotalPageCount => pageCount * Math.Max(1, ThemeCount);

	public void IncrementPageCount()
	{
		Interlocked.Increment(ref pageCount);
	}

	public PageRangeTracker Sections
	{
		get
		{
			return sections;
		}
		private set
		{
			sections = value;
		}
	}

	public ReportContext2(IReport report, ITargetDevice device)
	{
		if (report == null)
		{
			throw new ArgumentNullException("report");
		}
		if (device == null)
		{
			throw new ArgumentNullException("targetDevice");
		}
		Report = report;
		TargetDevice = device;
		Sections = new PageRangeTracker();
		Metadata = new MetadataDictionary(".Root", (ILayoutArea)null);
		PageInformationService = new PageInformationProvider(this);
		// Injecting here replaces any IPageInformationService already registered, so page queries
		// during rendering reach this context.
		PageInformationService.Inject(report);
		GrapeCity.ActiveReports.PageReportModel.Report pageReport = report.GetService(typeof(GrapeCity.ActiveReports.PageReportModel.Report)) as GrapeCity.ActiveReports.PageReportModel.Report;
		// A report without a PageReportModel.Report service gets theme count 0.
		ThemeCount = pageReport?.Themes.Count ?? 0;
		CollateBy = PageCollation.GetCollation(report);
		ReportStore reportStore = (ReportStore)report.GetService(typeof(ReportStore));
		// Without a ReportStore service, the cumulative store starts with no expressions.
		CumulativeStates = new AggregateCalculator.CumulativeStateStore(reportStore?.GetCumulativeExpressions() ?? Enumerable.Empty<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>());
	}

	public void Dispose()
	{
		Sections.Clear();
		// Eject leaves the service in place if another provider has replaced this one since.
		PageInformationService.Eject(Report);
	}
}

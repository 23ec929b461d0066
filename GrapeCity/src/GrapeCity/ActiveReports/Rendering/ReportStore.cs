/*
 * Holds the state shared while one root report is processed: named page reports, subreports keyed
 * by their path and parent report, cumulative total expressions, the toggle map, tablix clones,
 * the user sort store and loaded report-part libraries. GetSubreports flattens the subreport
 * registry into de-duplicated RDL text plus a per-parent name-to-index map. Report parts are
 * resolved by loading each referenced library once and cloning the named item once per part item.
 * SortItems can only be read after InitializeSortItemStore has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rdl.Persistence;
using System.IO;
using GrapeCity.ActiveReports.Rendering.Components.Interactivity;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Tools;
using Subreport = GrapeCity.ActiveReports.PageReportModel.Subreport;

namespace GrapeCity.ActiveReports.Rendering
{
	public sealed class ReportStore
	{
		/// <summary>
		/// Wraps one loaded library report and its resource locator, and caches each prepared part
		/// item under "partItemName$reportPartName".
		/// </summary>
		private class Library : IReportPartResolver
		{
			private readonly Dictionary<string, ReportItem> _reportParts;

			public Report Report { get; }

			public ResourceLocator ResourceLocator { get; }

			public Library(Report report, ResourceLocator rl)
			{
				Report = report;
				ResourceLocator = rl;
				_reportParts = new Dictionary<string, ReportItem>();
			}

			public ReportItem GetReportPartItem(PartItem partItem)
			{
				string reportPartName = partItem.ReportPart;
				// For example, part item "Chart1" using part "Sales" gives "Chart1$Sales". This is
				// both the cache key and the name given to the clone.
				string partItemName = partItem.Name + "$" + partItem.ReportPart;
				if (_reportParts.TryGetValue(partItemName, out var reportItem))
				{
					return reportItem;
				}
				ReportPart reportPart = GetReportPart(reportPartName);
				// Only the items in each section body's collection are searched. The first match
				// is cloned, so the later edits never touch the library's own item.
				ReportItem reportPartItem = (from item in Report.ReportSections.SelectMany((ReportSection section) => section.Body.ReportItems)
						   where item.Name == reportPart.ReportItemName
						   select item).FirstOrDefault()?.Clone();
				if (reportPartItem == null)
				{
					throw ReportStoreException.LibraryReportItemNotFound(reportPart.Name, reportPart.ReportItemName);
				}
				// The clone is moved to the origin and detached from its library parent so the
				// part item can host it.
				reportPartItem.Left = Length.Zero;
				reportPartItem.Top = Length.Zero;
				reportPartItem.Parent = null;
				reportPartItem.Name = partItemName;
				// An explicit output setting from the library wins. Only Auto takes the part
				// item's setting.
				if (reportPartItem.DataElementOutput == DataElementOutput.Auto)
				{
					reportPartItem.DataElementOutput = partItem.DataElementOutput;
				}
				// An empty DataElementName on the part item falls back to the part item's name.
				reportPartItem.DataElementName = (string.IsNullOrEmpty(partItem.DataElementName) ? partItem.Name : partItem.DataElementName);
				HashSet<string> reportPartItemAndItsDescendantsNames = new HashSet<string>(from item in reportPartItem.GetSelfAndAllDescendants()
					   select item.Name);
				foreach (ReportItem partItemDescendant in reportPartItem.GetSelfAndAllDescendants())
				{
					// A toggle target that is not inside the cloned subtree is cleared. A null
					// target is also not in the set, so it becomes empty.
					if (partItemDescendant.Visibility != null && !reportPartItemAndItsDescendantsNames.Contains(partItemDescendant.Visibility.ToggleItem))
					{
						partItemDescendant.Visibility.ToggleItem = string.Empty;
					}
					// Every item in the clone, including the root, is put on the "default" layer.
					partItemDescendant.LayerName = "default";
				}
				_reportParts.Add(partItemName, reportPartItem);
				return reportPartItem;
			}

			public ReportPart GetReportPart(string name)
			{
				string reportPartName = name;
				// A library with no ReportParts collection behaves like one without the requested
				// part and throws.
				ReportPart reportPart = Report.ReportParts?.FirstOrDefault((ReportPart part) => part.Name == reportPartName);
				if (reportPart == null)
				{
					throw ReportStoreException.LibraryReportPartNotFound(reportPartName);
				}
				return reportPart;
			}
		}

		/// <summary>
		/// Stays null until InitializeSortItemStore creates it.
		/// </summary>
		private UserSortStore _sortItems;

		private readonly IDictionary<string, Report> _pageReports = new Dictionary<string, Report>(StringComparer.Ordinal);

		/// <summary>
		/// Keys compare by dotted subreport path plus parent report. Registering an equal key
		/// replaces the earlier report.
		/// </summary>
		private readonly IDictionary<SubreportKey, Report> _subReports = new Dictionary<SubreportKey, Report>();

		internal readonly ToggleMap ToggleMap = new ToggleMap();
		private List<ExpressionInfo> _cumulativeTotalExpressions = new List<ExpressionInfo>();
		internal readonly Dictionary<Tablix, Tablix> TablixClones = new Dictionary<Tablix, Tablix>();
		/// <summary>
		/// One loaded library per reference, so each library file is read at most once per store.
		/// </summary>
		private readonly Dictionary<PartsLibraryReference, Library> _libraries = new Dictionary<PartsLibraryReference, Library>();

		public readonly Report RootReport;

		public readonly ResourceLocator ResourceLocator;

		public ReportStore(Report report, ResourceLocator resourceLocator)
		{
			// The root report is presorted before it is stored.
			report.PreSortReport();
			RootReport = report;
			ResourceLocator = resourceLocator;
		}

		internal UserSortStore SortItems
		{
			get
			{
				if (_sortItems == null)
				{
					throw new Exception("Sort items store has not been initialized. You have to build query before.");
				}
				return _sortItems;
			}
		}

		internal void InitializeSortItemStore()
		{
			_sortItems = new UserSortStore();
		}

		internal bool HasUserSorts { get; set; }

		/// <summary>
		/// True when user sorts are present or the root report has at least one slicer. A null
		/// slicer collection compares as false.
		/// </summary>
		public bool IsInteractive
		{
			get
			{
				if (!HasUserSorts)
				{
					return RootReport.ReportSlicers?.Count > 0;
				}
				return true;
			}
		}

		public string GetNextReportName()
		{
			// Derived from how many page reports are registered. For example, two registered gives
			// "rpt3".
			return "rpt" + (_pageReports.Count + 1);
		}

		public void Register(string name, Report report)
		{
			if (report == null)
			{
				throw new ArgumentNullException("report");
			}
			// Add throws on a duplicate name. Names compare ordinally, so case matters.
			_pageReports.Add(name, report);
		}

		public void Register(Subreport subreport, Report report)
		{
			if (subreport == null)
			{
				throw new ArgumentNullException("subreport");
			}
			if (report == null)
			{
				throw new ArgumentNullException("report");
			}
			_subReports[new SubreportKey(subreport)] = report;
		}

		public Report GetReport(string defName)
		{
			if (!_pageReports.TryGetValue(defName, out var report))
			{
				throw new ArgumentException("defName");
			}
			return report;
		}

		public Report GetSubReport(Subreport subreport)
		{
			if (subreport == null)
			{
				throw new ArgumentNullException("subreport");
			}
			if (!_subReports.TryGetValue(new SubreportKey(subreport), out var res))
			{
				// An unregistered subreport yields null rather than an exception, unlike
				// GetReport.
				return null;
			}
			return res;
		}

		/// <summary>
		/// Processes the registry level by level, parents before children. For example, root holds
		/// subreport "A" (report RA), and RA holds "B" (RB). The first pass handles A with
		/// parentIndex 0 and gives Map[0]["A"]=1. The next pass finds RA at position 0, gives
		/// parentIndex 1 and Map[1]["B"]=2. The result is Subreports [rdlA, rdlB].
		/// </summary>
		public SubreportsStore GetSubreports(ResourceLocator rootResourceLocator)
		{
			List<Report> allSubreports = new List<Report>();
			List<string> subreports = new List<string>();
			List<ResourceLocator> locators = new List<ResourceLocator>();
			Dictionary<int, Dictionary<string, int>> subreportsData = new Dictionary<int, Dictionary<string, int>>();
            Dictionary<SubreportKey, Report> tmp = _subReports.ToDictionary((KeyValuePair<SubreportKey, Report> pair) => pair.Key, (KeyValuePair<SubreportKey, Report> pair) => pair.Value);
			while (tmp.Count > 0)
			{
				Report[] allSubreportsArray = tmp.Select((KeyValuePair<SubreportKey, Report> pair) => pair.Value).ToArray();
				// An entry is ready when its parent report is not itself still waiting in the
				// pending set.
				KeyValuePair<SubreportKey, Report>[] currentLevel = tmp.Where((KeyValuePair<SubreportKey, Report> pair) => !allSubreportsArray.Contains(pair.Key.Parent)).ToArray();
				// No entry is ready only when every pending parent is still pending, as in a
				// cycle.
				if (currentLevel.Length == 0)
				{
					throw new Exception("Unable to build subreports tree.");
				}
				KeyValuePair<SubreportKey, Report>[] array = currentLevel;
				for (int i = 0; i < array.Length; i++)
				{
					KeyValuePair<SubreportKey, Report> subreportData = array[i];
					// IndexOf returns -1 for the root, so parentIndex 0 means the root and i means
					// allSubreports[i-1].
					int parentIndex = allSubreports.IndexOf(subreportData.Key.Parent) + 1;
					if (!subreportsData.TryGetValue(parentIndex, out var dic))
					{
						subreportsData.Add(parentIndex, dic = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase));
					}
					// Names compare case-insensitively within one parent, so the first entry for a
					// name wins and later ones are only removed.
					if (!dic.ContainsKey(subreportData.Key.ReportName))
					{
						int index = allSubreports.IndexOf(subreportData.Value);
						if (index < 0)
						{
							// The locator is forked from the parent subreport's locator, or from
							// the root locator at level one, using the subreport name.
							ResourceLocator resourceLocator = ((parentIndex > 0) ? locators[parentIndex - 1] : rootResourceLocator).Fork(subreportData.Key.ReportName);
							string rdl = subreportData.Value.ToRdlString(resourceLocator, ReportComponentFactory.Instance, IsSnapShotFilter: true);
							// Identical RDL text reuses the existing index, so equal subreports
							// are stored once.
							index = subreports.IndexOf(rdl);
							if (index < 0)
							{
								allSubreports.Add(subreportData.Value);
								subreports.Add(rdl);
								locators.Add(resourceLocator);
								index = allSubreports.Count - 1;
							}
						}
						// Indexes are stored one-based to match the parentIndex numbering.
						dic[subreportData.Key.ReportName] = index + 1;
					}
					tmp.Remove(subreportData.Key);
				}
			}
			// Map is ordered by parentIndex; a parent without subreports gets an empty mapping.
			List<Dictionary<string, int>> map = Enumerable.Range(0, subreportsData.Count == 0 ? 0 : subreportsData.Keys.Max() + 1).Select((int index) => subreportsData.TryGetValue(index, out var value) ? new Dictionary<string, int>(value) : new Dictionary<string, int>()).ToList();
			// Map position 0 belongs to the root, and position i belongs to Subreports[i-1].
			return new SubreportsStore(subreports, map);
		}

		public IEnumerable<ExpressionInfo> GetCumulativeExpressions()
		{
			// Returns the live list. Later registrations show through it.
			return _cumulativeTotalExpressions;
		}

		public void RegisterCumulatives(IEnumerable<ExpressionInfo> expr)
		{
			// Appends without removing duplicates.
			_cumulativeTotalExpressions.AddRange(expr);
		}

		/// <summary>
		/// The library name is matched case-sensitively against the references of the report that
		/// contains the part item. An empty name and an unmatched name throw different exceptions.
		/// </summary>
		internal IReportPartResolver GetReportPartsLibrary(ResourceLocator parentResourceLocator, PartItem partItem)
		{
			Report report = partItem.GetReportFrodalteVik();
			string libraryName = partItem.Library;
			if (string.IsNullOrEmpty(libraryName))
			{
				throw new ArgumentOutOfRangeException("libraryName", "Library name cannot be null or empty");
			}
			var libraryReference = report.Libraries?.FirstOrDefault((PartsLibraryReference reference) => string.Equals(reference.Name, libraryName));
			if (libraryReference == null)
			{
				throw ReportStoreException.InvalidLibraryReference(libraryName);
			}
			return GetLibrary(parentResourceLocator, libraryReference);
		}

		/// <summary>
		/// The library resource is resolved through the parent locator. A missing value throws
		/// before anything is cached, and the library is cached only after it loads.
		/// </summary>
		private Library GetLibrary(ResourceLocator parentResourceLocator, PartsLibraryReference libraryReference)
		{
			if (_libraries.TryGetValue(libraryReference, out var library))
			{
				return library;
			}
			Resource libResource = parentResourceLocator.GetResource(new ResourceInfo(libraryReference.Path, ResourceType.LibraryReport));
			if (libResource.Value == null)
			{
				throw ReportStoreException.LibraryNotFound(libraryReference.Path);
			}
			// The forked locator is used to load the library and is kept on the Library for later
			// part resolution.
			ResourceLocator resourceLocator = parentResourceLocator.Fork(new Uri(libraryReference.Path, UriKind.RelativeOrAbsolute));
            using (StreamReader textReader = new StreamReader(libResource.Value))
            {
                library = new Library(PersistenceFilter.Load(textReader, resourceLocator, true), resourceLocator);
            }
            _libraries.Add(libraryReference, library);
			return library;
		}
		/// <summary>
		/// Identifies a subreport by its dotted path and its parent report. Because the hash uses
		/// only the path, equal keys always hash alike.
		/// </summary>
		private struct SubreportKey
		{
			private readonly string _reportPath;

			public readonly Report Parent;

			public readonly string ReportName;

			public SubreportKey(Subreport subreport)
			{
				ReportName = subreport.ReportName;
				Parent = subreport.GetReportFrodalteVik();
				_reportPath = GetSubreportPath(subreport);
			}

			private static string GetSubreportPath(Subreport subreport)
			{
				// Walks from the topmost ancestor down. A Subreport contributes its name (or an
				// empty string), a Report contributes its DataElementName, and anything else or a
				// null name is skipped. For example, report "Main" holding subreport "Orders"
				// gives "Main.Orders".
				return SelfAndAncestors(subreport).Select((IReportComponent component) => (!(component is Subreport subr)) ? (!(component is Report reportRef) ? null : reportRef.DataElementName) : (subr.ReportName ?? string.Empty)).Where((string path) => path != null)
					.Aggregate((string left, string right) => left + "." + right);
			}

			public static bool operator ==(SubreportKey key1, SubreportKey key2)
			{
				return key1.Equals(key2);
			}

			public static bool operator !=(SubreportKey key1, SubreportKey key2)
			{
				return !key1.Equals(key2);
			}

			public override bool Equals(object obj)
			{
				if (obj is SubreportKey)
				{
					SubreportKey subreportKey = (SubreportKey)obj;
					if (subreportKey._reportPath == _reportPath)
					{
						return subreportKey.Parent == Parent;
					}
					return false;
				}
				return false;
			}

			public override int GetHashCode()
			{
				return _reportPath.GetHashCode();
			}

			/// <summary>
			/// Recursion yields the outermost ancestor first and the given component last.
			/// </summary>
			internal static IEnumerable<IReportComponent> SelfAndAncestors(IReportComponent reportContainer)
			{
				IReportComponent parent = reportContainer?.Parent;
				if (parent != null)
				{
					foreach (IReportComponent ancestor in SelfAndAncestors(parent))
					{
						yield return ancestor;
					}
				}
				yield return reportContainer;
			}
		}

		/// <summary>
		/// Subreports holds the distinct RDL texts. Map[i] maps names to one-based positions in
		/// Subreports for children of parent i.
		/// </summary>
		public struct SubreportsStore
		{
			public List<string> Subreports;
			public List<Dictionary<string, int>> Map;

			public SubreportsStore(List<string> subreports, List<Dictionary<string, int>> map)
			{
                this.Subreports = subreports;
				Map = map;
			}
		}
	}
}

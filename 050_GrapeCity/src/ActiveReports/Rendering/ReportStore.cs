/*
 * ReportStore keeps the root report with the registries that rendering fills and reads: named page
 * reports, subreports keyed by their container path and parent report, cumulative expressions,
 * clones of tablix, table and custom items, lazily built interactivity definitions, and a cache of
 * loaded parts libraries. GetSubreports walks the subreport registrations parents-first and turns
 * them into a list of serialized RDL strings with duplicates removed, plus per-parent maps from
 * subreport name to id. SortItems can only be read after InitializeSortItemStoreIfEmpty has run.
 * Each library is loaded once per reference, and each library caches its cloned report parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.IMInterfaces;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering.Components.Interactivity;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Rendering.DataBuilder;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>
	/// Holds all report(s) related information needed for rendering.
	/// </summary>
	public sealed class ReportStore
	{
		/// <summary>
		/// Reading this before InitializeSortItemStoreIfEmpty throws; the initializer keeps an
		/// existing registry, so calling it again does not discard registered sorts.
		/// </summary>
		internal UserSortRegistry SortItems => _sortItems ?? throw new Exception($"Sort items store has not been initialized. You have to build query before.");

		internal void InitializeSortItemStoreIfEmpty()
		{
			if (_sortItems == null)
			{
				_sortItems = new UserSortRegistry();
			}
		}

		private UserSortRegistry _sortItems;

		private readonly IDictionary<string, Report> _pageReports = new Dictionary<string, Report>(StringComparer.Ordinal);
		private readonly IDictionary<SubreportKey, Report> _subReports = new Dictionary<SubreportKey, Report>();
		internal readonly ToggleMap ToggleMap = new ToggleMap();

		public ReportStore(Report report, ResourceLocator resourceLocator)
		{
			// PreSortReport runs before the report is stored, so every reader of RootReport sees
			// the report after that call.
			report.PreSortReport();
			this.RootReport = report;
			this.ResourceLocator = resourceLocator;
		}

		public bool HasReportItemsReferences { get; set; }

		internal bool HasUserSorts { get; set; }

		/// <summary>
		/// A null slicer collection counts as no slicers, so only user sorts or at least one slicer
		/// make the report interactive.
		/// </summary>
		public bool IsInteractive
		{
			get
			{
				if (HasUserSorts)
				{
					return true;
				}
				var reportSlicers = RootReport.ReportSlicers;
				if (reportSlicers == null)
				{
					return false;
				}
				return reportSlicers.Count > 0;
			}
		}

		public readonly Report RootReport;
		public readonly ResourceLocator ResourceLocator;

		internal string RegisterReport(Report report, string nameSuffix = null)
		{
			// The number comes from the current count: with two reports registered the name is
			// "rpt3", or "rpt3$detail" with suffix "detail". Registering under a custom name also
			// advances the count.
			string name = GetNextReportName() + (String.IsNullOrEmpty(nameSuffix) ? String.Empty : "$" + nameSuffix);

			Register(name, report);
			return name;
		}

		public string GetNextReportName()
		{
			return "rpt" + (_pageReports.Count + 1);
		}

		public void Register(string name, Report report)
		{
			if (report == null)
			{
				throw new ArgumentNullException(nameof(report));
			}
			// Dictionary.Add throws on a name that is already registered.
			_pageReports.Add(name, report);
		}

		public void Register(Subreport subreport, Report report)
		{
			if (subreport == null)
			{
				throw new ArgumentNullException(nameof(subreport));
			}
			if (report == null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			// The indexer replaces any report already stored for an equal key instead of throwing,
			// unlike named registration.
			_subReports[new SubreportKey(subreport)] = report;
		}

		public Report GetReport(string defName)
		{
			Report report;
			if (!_pageReports.TryGetValue(defName, out report))
			{
				throw new ArgumentException(nameof(defName));
			}
			return report;
		}

		public Report GetSubReport(Subreport subreport)
		{
			if (subreport == null)
			{
				throw new ArgumentNullException(nameof(subreport));
			}

			Report nextReport;
			// An unregistered subreport yields null here, while GetReport throws for an unknown
			// name.
			if (!_subReports.TryGetValue(new SubreportKey(subreport), out nextReport))
			{
				return null;
			}
			return nextReport;
		}

		public SubreportsStore GetSubreports(ResourceLocator rootResourceLocator)
		{
			var reports = new List<Report>();
			var serializedReports = new List<string>();
			var resourceLocators = new List<ResourceLocator>();

			var map = new Dictionary<int, Dictionary<string, int>>();

			var reportsWithAliases = _subReports.ToDictionary(kv => kv.Key, kv => kv.Value);

			// Each pass takes the entries whose parent report is not itself a pending subreport
			// value, so parents are placed before their children; if no entry qualifies the
			// registrations form a cycle and the loop stops with an exception.
			while (reportsWithAliases.Count > 0)
			{
				var allSubreports = reportsWithAliases.Select(kv => kv.Value).ToArray();
				var nextSubreports = reportsWithAliases.Where(kv => !allSubreports.Contains(kv.Key.Parent)).ToArray();

				if (nextSubreports.Length == 0)
				{
					throw new Exception("Unable to build subreports tree.");
				}

				foreach (var report in nextSubreports)
				{
					// Ids are 1-based positions in reports; a parent not in the list, such as the
					// root report, gives IndexOf -1 and so id 0.
					int parentId = reports.IndexOf(report.Key.Parent) + 1;

					Dictionary<string, int> parentMap;
					if (!map.TryGetValue(parentId, out parentMap))
					{
						map.Add(parentId, parentMap = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase));
					}

					// Only the first registration of a name under a given parent counts; names are
					// compared case-insensitively.
					if (!parentMap.ContainsKey(report.Key.ReportName))
					{
						// The same Report instance is reused directly; otherwise the report is
						// serialized with a locator forked from its parent's locator, and an
						// identical RDL string already in the list is reused. Example: root
						// subreports A and B with the same RDL both get id 1, so map[0] holds A:1
						// and B:1.
						int reportId = reports.IndexOf(report.Value);

						if (reportId < 0)
						{
							var rl = (parentId > 0 ? resourceLocators[parentId - 1] : rootResourceLocator).Fork(report.Key.ReportName);

							string serializedReport = report.Value.ToRdlString(rl, ReportComponentFactory.Instance, true);
							reportId = serializedReports.IndexOf(serializedReport);

							if (reportId < 0)
							{
								reports.Add(report.Value);
								serializedReports.Add(serializedReport);
								resourceLocators.Add(rl);

								reportId = reports.Count - 1;
							}
						}

						parentMap[report.Key.ReportName] = reportId + 1;
					}

					reportsWithAliases.Remove(report.Key);
				}
			}

			// Map entries are placed at the index of their parent id; a parent without children
			// gets an empty mapping.
			var dictionaries = Enumerable.Range(0, map.Count == 0 ? 0 : map.Keys.Max() + 1)
				.Select(id => map.TryGetValue(id, out var item) ? new Dictionary<string, int>(item) : new Dictionary<string, int>())
				.ToList();

			// Subreports[i] holds the RDL for id i+1, and Map[p] is the name-to-id map for parent
			// id p.
			return new SubreportsStore(serializedReports, dictionaries);
		}

		/// <summary>
		/// The two overloads of RegisterCumulatives fill separate lists; the plain list never
		/// receives entries tagged with a data set.
		/// </summary>
		private List<ExpressionInfo> _cumulativeTotalExpressions = new List<ExpressionInfo>();
		private List<(ExpressionInfo Expr, string DataSourceName)> _cumulativeTotalExpressionsWithDataSets = new List<(ExpressionInfo Expr, string DataSourceName)>();
		public IEnumerable<ExpressionInfo> GetCumulativeExpressions() => _cumulativeTotalExpressions;

		public void RegisterCumulatives(IEnumerable<ExpressionInfo> expr)
		{
			_cumulativeTotalExpressions.AddRange(expr);
		}

		internal IEnumerable<(ExpressionInfo Expr, string DataSourceName)> GetCumulativeExpressionsWithDataSets()
			=> _cumulativeTotalExpressionsWithDataSets;

		internal void RegisterCumulatives(IEnumerable<ExpressionInfo> expr, string dataSetName)
		{
			// Every expression in the batch is paired with the same name passed as dataSetName.
			_cumulativeTotalExpressionsWithDataSets.AddRange(expr.Select(x => (x, dataSetName)));
		}

		internal bool HasDynamicGroupings { get; set; }

		internal readonly Dictionary<Tablix, Tablix> TablixClones = new Dictionary<Tablix, Tablix>();
		internal readonly Dictionary<Table, Table> TablesClones = new Dictionary<Table, Table>();
		internal readonly Dictionary<CustomReportItem, CustomReportItem> CustomReportItemsClones = new Dictionary<CustomReportItem, CustomReportItem>();
		/// <summary>
		/// Returns the registered clone of a tablix, table or custom item, or the item itself when
		/// no clone exists or the item is of another type.
		/// </summary>
		internal ReportItem GetQueryReportItem(ReportItem rdlItem)
		{
			switch (rdlItem)
			{
				case Tablix tablix:
					return TablixClones.TryGetValue(tablix, out var t) ? t : rdlItem;
				case Table table:
					return TablesClones.TryGetValue(table, out var tt) ? tt : rdlItem;
				case CustomReportItem customReportItem:
					return CustomReportItemsClones.TryGetValue(customReportItem, out var tti) ? tti : rdlItem;
			}
			return rdlItem;
		}

		private List<InteractiveNodeDefinition> _interactivityDefinitions;
		/// <summary>
		/// Built once on first read and cached. A subreport whose resolution throws is passed to
		/// the extractor as null, and an item without an interactive factory gives a null
		/// definition.
		/// </summary>
		internal List<InteractiveNodeDefinition> InteractivityDefinitions
		{
			get
			{
				if (_interactivityDefinitions != null)
				{
					return _interactivityDefinitions;
				}

				var subreportService = new SubreportService(this, null);
				return _interactivityDefinitions = InteractiveNodeExtractor.ExtractFilters(RootReport,
					 x =>
					 {
						 try
						 {
							 return subreportService.ResolveSubreport(x, ResourceLocator);
						 }
						 catch
						 {
							 return null;
						 }
					 },
					 item => ReportItemsFactories
						 .GetDefinitionRenderer<IInteractiveReportItemFactory>(item)
						 ?.GetInteractiveDefinition(new GetInteractiveDefinitionArgs(item)));
			}
		}

		/// <summary>
		/// The library is looked up by exact, case-sensitive name among the library references of
		/// the report holding the part item; an empty name or a name with no reference throws.
		/// </summary>
		internal IReportPartResolver GetReportPartsLibrary(ResourceLocator locator, PartItem partItem)
		{
			var report = RomUtils.GetReportFrodalteVik(partItem);
			var libraryName = partItem.Library;
			if (string.IsNullOrEmpty(libraryName))
			{
				throw new ArgumentOutOfRangeException(nameof(libraryName), "Library name cannot be null or empty");
			}
			var partsLibraryReference = report.Libraries?.FirstOrDefault(x => string.Equals(x.Name, libraryName));
			if (partsLibraryReference == null)
			{
				throw ReportStoreException.InvalidLibraryReference(libraryName);
			}
			return GetLibrary(locator, partsLibraryReference);
		}

		private readonly Dictionary<PartsLibraryReference, Library> _libraries = new Dictionary<PartsLibraryReference, Library>();

		/// <summary>
		/// Loaded libraries are cached per reference. The locator is forked at the library path so
		/// the library's own relative resources resolve from there. The cache entry is added only
		/// after a successful load, so a failed load leaves nothing cached.
		/// </summary>
		private Library GetLibrary(ResourceLocator locator, PartsLibraryReference libReference)
		{
			if(_libraries.TryGetValue(libReference, out var value))
			{
				return value;
			}
			var resource = locator.GetResource(new ResourceInfo(libReference.Path, ResourceType.Library));
			if (resource.Value == null)
			{
				throw ReportStoreException.LibraryNotFound(libReference.Path);
			}
			var location = locator.Fork(new Uri(libReference.Path, UriKind.RelativeOrAbsolute));
			using (var reader = new StreamReader(resource.Value))
			{
				value = new Library(PersistenceFilter.Load(reader, location, true), location);
			}
			_libraries.Add(libReference, value);
			return value;
		}

		/// <summary>
		/// Two keys are equal when their container path strings and parent reports match; the hash
		/// uses only the path, which equal keys share.
		/// </summary>
		private struct SubreportKey
		{
			private readonly string _reportPath;

			public readonly Report Parent;
			public readonly string ReportName;

			public SubreportKey(Subreport subreport)
			{
				ReportName = subreport.ReportName;
				Parent = RomUtils.GetReportFrodalteVik(subreport);

				_reportPath = GetSubreportPath(subreport);
			}

			/// <summary>
			/// Only reports (by DataElementName) and subreports (by ReportName, null becoming
			/// empty) contribute; a chain of report "R", a body item and subreport "Sub" gives
			/// "R.Sub".
			/// </summary>
			private static String GetSubreportPath(Subreport subreport)
			{
				var nested = GetContainerChain(subreport);

				return nested.Select(p =>
				{
					var subreport2 = p as Subreport;
					if (subreport2 == null)
					{
						var report = p as Report;
						if (report == null)
						{
							return null;
						}

						return report.DataElementName;
					}
					return subreport2.ReportName ?? String.Empty;
				})
					.Where(p => p != null)
						 .Aggregate((c, n) => c + "." + n);
			}

			/// <summary>
			/// Recurses up through Parent and yields the outermost ancestor first, ending with the
			/// given component.
			/// </summary>
			internal static IEnumerable<IReportComponent> GetContainerChain(IReportComponent reportContainer)
			{
				IReportComponent parent = reportContainer?.Parent;
				if (parent != null)
				{
					foreach (var item in GetContainerChain(parent))
					{
						yield return item;
					}
				}
				yield return reportContainer;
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
					var key = (SubreportKey)obj;

					return key._reportPath == _reportPath &&
						key.Parent == Parent;
				}
				return false;
			}

			public override int GetHashCode()
			{
				return _reportPath.GetHashCode();
			}
		}

		public struct SubreportsStore
		{
			public List<string> Subreports;
			public List<Dictionary<string, int>> Map;

			public SubreportsStore(List<string> subreports, List<Dictionary<string, int>> map)
			{
				Subreports = subreports;
				Map = map;
			}
		}


		/// <summary>
		/// Wraps a loaded library report and hands out clones of its report parts, cached per part
		/// item so repeated requests return the same clone.
		/// </summary>
		private class Library : IReportPartResolver
		{
			private readonly Dictionary<string, ReportItem> _reportParts;

			public Library(Report report, ResourceLocator resourceLocator)
			{
				Report = report;
				ResourceLocator = resourceLocator;
				_reportParts = new Dictionary<string, ReportItem>();
			}

			public Report Report { get; }

			public ResourceLocator ResourceLocator { get; }

			public ReportItem GetReportPartItem(PartItem partItem)
			{
				var reportPartName = partItem.ReportPart;
				// Part item "Part1" using part "Chart" gives "Part1$Chart", used both as the cache
				// key and as the clone's name, so two part items using one part get separate
				// clones.
				var reportPartElementName = partItem.Name + "$" + partItem.ReportPart;

				if (_reportParts.TryGetValue(reportPartElementName, out var reportItem))
				{
					return reportItem;
				}

				var reportPart = GetReportPart(reportPartName);
				// Only top-level body items of each section are searched; the first with the
				// part's item name is cloned.
				var partReportItem =
					Report.ReportSections.SelectMany(x => x.Body.ReportItems)
						.FirstOrDefault(x => x.Name == reportPart.ReportItemName)?.Clone();

				if (partReportItem == null)
				{
					throw ReportStoreException.LibraryReportItemNotFound(reportPart.Name, reportPart.ReportItemName);
				}

				// Position and parent are reset so the clone is placed by the part item that hosts
				// it rather than by its library layout.
				partReportItem.Left = Length.Zero;
				partReportItem.Top = Length.Zero;
				partReportItem.Parent = null;

				partReportItem.Name = reportPartElementName;

				// An Auto setting takes the part item's output; the data element name falls back
				// to the part item's name when none is set.
				if (partReportItem.DataElementOutput == DataElementOutput.Auto)
				{
					partReportItem.DataElementOutput = partItem.DataElementOutput;
				}

				partReportItem.DataElementName = !String.IsNullOrEmpty(partItem.DataElementName) ? partItem.DataElementName : partItem.Name;

				// Toggle references to names outside the clone and its descendants are cleared,
				// since those items are not part of the clone; every item is also moved to the
				// "default" layer.
				var names = new HashSet<String>(
					partReportItem.GetSelfAndAllDescendants()
					.Select(reportItem => reportItem.Name));
				foreach (var item in partReportItem.GetSelfAndAllDescendants())
				{
					if (item.Visibility != null && !names.Contains(item.Visibility.ToggleItem))
					{
						item.Visibility.ToggleItem = string.Empty;
					}
					item.LayerName = "default";
				}

				_reportParts.Add(reportPartElementName, partReportItem);

				return partReportItem;
			}
			/// <summary>
			/// Throws when the library has no parts or none with this name.
			/// </summary>
			public ReportPart GetReportPart(string reportPartName)
			{
				var reportPart = Report.ReportParts?.FirstOrDefault(x => x.Name == reportPartName);
				if (reportPart == null)
				{
					throw ReportStoreException.LibraryReportPartNotFound(reportPartName);
				}

				return reportPart;
			}
		}
	}
}

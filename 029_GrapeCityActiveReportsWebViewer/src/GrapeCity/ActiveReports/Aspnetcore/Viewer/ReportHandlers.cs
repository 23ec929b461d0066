/*
 * Turns viewer web requests into Response objects by driving background rendering through the
 * shared config.DocumentsStore. That store maps document ids to DocumentTask objects and view or
 * export ids to RenderTask objects. Render and ExportReport load a report and start rendering it
 * on a long-running task under a new document id. A view or export task is then chained to run
 * after that render. Later requests use those ids to poll progress, fetch pages, the TOC,
 * bookmarks and resources from the task's stream buffer, query interactive filters on the finished
 * document, download export output, and keep alive or drop the session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Internal;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Licensing;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using License = GrapeCity.ActiveReports.Web.Viewer.Licensing.License;
using Path = System.IO.Path;
using SectionDocument = GrapeCity.ActiveReports.Document.SectionDocument;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
	/// <summary>
	/// Stateless entry points; every handler takes ReportingServices, and all state shared between
	/// requests lives in config.DocumentsStore, keyed by the ids these handlers create and return.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ReportHandlers
	{
		public static Response GetReportInfo(string reportId, ReportingServices config)
		{
			try
			{
				// A null id is answered as NotFound without calling the reports service.
				if (reportId == null)
				{
					return Response.NotFound;
				}
				var report = config.ReportsService.GetReport(reportId);
				if (report == null)
				{
					return Response.NotFound;
				}
				// Passes false as the second argument, while ExportReport passes true for the same
				// call.
				var info = config.Renderings.GetReportInfo(report, false);
				// An empty or null report name falls back to the id, so a report with no Name is
				// shown under its id.
				var name = string.IsNullOrEmpty(info.Name) ? reportId : info.Name;
				return Response.Ok(new
				{
					Name = name,
					GalleyModeAllowed = info.GalleyModeAllowed,
					Parameters = info.Parameters,
					ParametersView = info.ParametersView,
					Exports = info.Exports,
					DisplayType = info.DisplayType,
					SizeType = info.SizeType,
					Type = info.Type,
					ViewerType = info.ViewerType.ToString(),
					Sections = info.Sections
				});
			}
			catch (ReportNotFoundException)
			{
				// Errors map to three outcomes: NotFound for an unknown report, a ViewerException
				// passed through as is, and any other exception wrapped as CannotObtainReportInfo.
				return Response.NotFound;
			}
			catch (ViewerException e)
			{
				return Response.Error(e);
			}
			catch (Exception ex)
			{
				return Response.Error(ViewerException.CannotObtainReportInfo(ex));
			}
		}

		/// <summary>
		/// Request body for parameter value lookups: Values holds current values by name, and
		/// Request holds the names whose values are wanted, each with an optional field list.
		/// </summary>
		public class ParameterValuesQuery
		{
			public class RequestFields
			{
				public string[] Fields {
					get;
					set;
				}
			}
			public Dictionary<string, object[]> Values {
				get;
				set;
			}
			public Dictionary<string, RequestFields> Request {
				get;
				set;
			}
		}

		public static Response ReportParameterValues(string reportId,
			 ParameterValuesQuery payload,
			 ReportingServices config)
		{
			try
			{
				var report = config.ReportsService.GetReport(reportId);
				if (report == null)
				{
					return Response.NotFound;
				}
				// Request entries whose value is null are passed with an empty field array, so the
				// renderer never sees a null field list.
				var locator = config.ReportsService.GetResourceLocator(reportId);
				return Response.Ok(
					config.Renderings.ParameterValues(report,
						locator,
						payload.Request.Keys.ToArray(),
						payload.Request.ToDictionary(x => x.Key, y => y.Value?.Fields ?? new string[0]),
						payload.Values)
					);
			}
			catch (ReportNotFoundException)
			{
				return Response.NotFound;
			}
			catch (Exception e)
			{
				return Response.Error(e);
			}
		}

		public static Response Progress(Id<RenderTask> renderTaskId, ReportingServices config)
		{
			if (!config.DocumentsStore.RenderTasks.TryGetValue(renderTaskId, out var renderTask))
			{
				return Response.NotFound;
			}
			// While the render task is still running, the request blocks for one second before
			// reading counters, which paces a client that polls in a loop.
			if (!renderTask.Task.IsCompleted)
			{
				Thread.Sleep(1000);
			}
			// When the document is a ReportDocumentTask, a running view reports the document's
			// page counter rather than the view's own counter; once finished, both paths report
			// the view counter.
			if (config.DocumentsStore.TryGetDocument(renderTask.DocumentId, out var documentTask) && documentTask is ReportDocumentTask deferredTask)
			{
				if (!renderTask.Task.IsCompleted)
				{
					return Response.Accepted(new { count = deferredTask.DocumentPagesCounter, status = ProgressStatus.Running.ToString() });
				}
				// Completed tasks answer Ok with Cancelled or Complete; running ones answer
				// Accepted with Running, so the status code alone tells a client whether to keep
				// polling.
				return Response.Ok(new { count = renderTask.ProgressCounter, status = renderTask.IsCanceled ? ProgressStatus.Cancelled.ToString() : ProgressStatus.Complete.ToString() });
			}
			if (!renderTask.Task.IsCompleted)
			{
				return Response.Accepted(new { count = renderTask.ProgressCounter, status = ProgressStatus.Running.ToString() });
			}
			return Response.Ok(new { count = renderTask.ProgressCounter, status = renderTask.IsCanceled ? ProgressStatus.Cancelled.ToString() : ProgressStatus.Complete.ToString() });
		}

		/// <summary>
		/// Always answers Success, even for an unknown id. When the view is tied to its document
		/// and that document is still in the store, the document task is cancelled first and then
		/// the view. If the document is gone, nothing is cancelled.
		/// </summary>
		public static Response Cancel(Id<RenderTask> renderTaskId, ReportingServices config)
		{
			if (config.DocumentsStore.RenderTasks.TryGetValue(renderTaskId, out var task))
			{
				if (task.DisposeWithDocument)
				{
					if (config.DocumentsStore.TryGetDocument(task.DocumentId, out var documentTask))
					{
						documentTask.Cancel();
						task.Cancel();
					}
				}
				else
				{
					task.Cancel();
				}
			}
			return Response.Success;
		}

		public static Response GetToc(Id<RenderTask> viewId, ReportingServices config)
		{
			if (!config.DocumentsStore.RenderTasks.TryGetValue(viewId, out var task))
			{
				return Response.NotFound;
			}
			// A missing TOC entry in the buffer yields an empty root node instead of NotFound.
			return BufferResponse(task.StreamBuffer, ".toc.json", "application/json", EmptyToResponse);
		}

		/// <summary>
		/// Default TOC body: a root named $root with no children, built once and shared by all
		/// requests.
		/// </summary>
		private static readonly byte[] EmptyTocData = System.Text.Encoding.UTF8.GetBytes("{\"name\":\"$root\",\"kids\":[]}");
		private static readonly Response EmptyToResponse = Response.File(EmptyTocData, "application/json");

		public static Response ResolveBookmark(Id<RenderTask> viewId, string bookmark, ReportingServices config)
		{
			// Only view tasks that implement IBookmarkResolver can resolve bookmarks; others
			// answer NotFound, as do bookmarks that fail to resolve.
			if (!config.DocumentsStore.RenderTasks.TryGetValue(viewId, out var viewTask) || !(viewTask is IBookmarkResolver task))
			{
				return Response.NotFound;
			}
			return !task.TryResolveBookmark(bookmark, out var page, out var id)
				? Response.NotFound
				: Response.Ok(new { page, id });
		}

		/// <summary>
		/// Opens the named entry in a stream buffer and returns the fallback, or NotFound when none
		/// is given, if the entry is absent.
		/// </summary>
		public static Response BufferResponse(IStreamBuffer buffer, string name, string mimeType, Response fallback = null)
		{
			if (buffer is DeflateStreamBuffer deflateBuffer)
			{
				var stream = deflateBuffer.OpenReadDeflate(name);
				if (stream == null)
				{
					return fallback ?? Response.NotFound;
				}
				// For deflate buffers, Response.FileStream gets two factories: one for the raw
				// compressed stream and one that wraps the same stream in a decompressing
				// DeflateStream.
				return Response.FileStream(() => stream, () => new DeflateStream(stream, CompressionMode.Decompress), mimeType);
			}
			else
			{
				var stream = buffer.OpenRead(name);
				return stream == null ? fallback ?? Response.NotFound : Response.FileStream(stream, mimeType);
			}
		}

		public static Response GetPage(Id<RenderTask> viewId, int pageIndex, ReportingServices config)
		{
			// Views that do not implement IPageProvider answer NotFound just like unknown ids.
			return !config.DocumentsStore.RenderTasks.TryGetValue(viewId, out var viewTask) || !(viewTask is IPageProvider task) ? Response.NotFound : task.GetPage(pageIndex);
		}

		public static Response RenderedDelayed(Id<RenderTask> viewId, int pageIndex, ReportingServices config)
		{
			if (!config.DocumentsStore.RenderTasks.TryGetValue(viewId, out var task))
			{
				return Response.NotFound;
			}
			// Page entries are named from one, so pageIndex 0 reads PageDef_1.json; a page not yet
			// written returns "{}".
			return BufferResponse(task.StreamBuffer, $"PageDef_{pageIndex + 1}.json", "application/json", EmptyJsonResponse);
		}

		/// <summary>
		/// Default page body, an empty JSON object, shared by all RenderedDelayed calls.
		/// </summary>
		private static readonly byte[] EmptyJsonData = System.Text.Encoding.UTF8.GetBytes("{}");
		private static readonly Response EmptyJsonResponse = Response.File(EmptyJsonData, "application/json");

		public static Response Render(string reportId, RenderSettings renderSettings, ReportingServices config)
		{
			try
			{
				var report = config.ReportsService.GetReport(reportId);
				if (report == null)
				{
					return Response.NotFound;
				}
				// Each render gets a fresh document id, and its stream buffer is created under
				// that id's string form.
				var locator = config.ReportsService.GetResourceLocator(reportId);
				var cancellation = new CancellationTokenSource();
				var documentId = Id<DocumentTask>.New();
				var streamBuffer = config.StreamBufferFactory(documentId.ToString());
				// Section reports and section documents are wrapped in ReportDocumentTask, which
				// exposes page counters and a current page buffer to Progress, RenderView and
				// Resource; any other report type gets a plain DocumentTask.
				if (report is SectionReport sectionReport)
				{
					config.DocumentsStore.AddDocument(documentId, new ReportDocumentTask(
						Task.Factory.StartNew(() => config.Renderings.RenderDocument(
							reportId,
							report,
							renderSettings,
							locator,
							cancellation.Token,
							false
						), cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current),
						cancellation, streamBuffer, sectionReport, renderSettings));
				}
				else if (report is SectionDocument sectionDocument)
				{
					// For pre-rendered section documents outside the Professional license level
					// (this version's License names no server levels), each page is marked before
					// rendering starts.
					var license = License.GetLicenseLevel();
					if (license != Extensibility.Rendering.Components.LicenseLevel.Professional)
					{
						foreach (GrapeCity.ActiveReports.Core.Document.Page page in sectionDocument.Pages)
						{
							page.PutCopyright(false);
						}
					}
					config.DocumentsStore.AddDocument(documentId, new ReportDocumentTask(
						Task.Factory.StartNew(() => config.Renderings.RenderDocument(
							reportId,
							report,
							renderSettings,
							locator,
							cancellation.Token,
							false
						), cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current),
						cancellation, streamBuffer, sectionDocument, renderSettings));
				}
				else
				{
					// The plain DocumentTask expects Task<object>, so the started task is cast to
					// that type here.
					config.DocumentsStore.AddDocument(documentId, new DocumentTask(
						(Task<object>)Task.Factory.StartNew(() => config.Renderings.RenderDocument(
							reportId,
							report,
							renderSettings,
							locator,
							cancellation.Token,
							false
						), cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current),
						cancellation, streamBuffer));
				}
				// Rendering runs in the background; RenderView registers the view task and replies
				// without waiting, except for raw HTML requests.
				return RenderView(documentId, renderSettings, config);
			}
			catch (ReportNotFoundException)
			{
				return Response.NotFound;
			}
			catch (Exception e)
			{
				return Response.Error(e);
			}
		}

		public static Response ExportReport(string reportId, string exportType, RenderSettings renderSettings, ReportingServices config)
		{
			try
			{
				var report = config.ReportsService.GetReport(reportId);
				if (report == null)
				{
					return Response.NotFound;
				}
				var locator = config.ReportsService.GetResourceLocator(reportId);
				// Report info is read only to choose the download name below.
				var info = config.Renderings.GetReportInfo(report, true);
				var cancellation = new CancellationTokenSource();
				var documentId = Id<DocumentTask>.New();
				var streamBuffer = config.StreamBufferFactory(documentId.ToString());
				config.DocumentsStore.AddDocument(documentId, new DocumentTask(
					Task.Factory.StartNew(() => config.Renderings.RenderDocument(
						reportId,
						report,
						renderSettings,
						locator,
						cancellation.Token,
						true
					), cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current),
					cancellation, streamBuffer));

				// Content is sent inline unless the IsEdge setting is true and the export type is
				// exactly "pdf". For example, IsEdge "true" with "pdf" gives false, but "true"
				// with "xlsx" gives true. A value bool.Parse cannot read throws and ends in
				// Response.Error.
				var exportContentInline = !(renderSettings.Settings != null
					&& renderSettings.Settings.ContainsKey("IsEdge")
					&& bool.Parse(renderSettings.Settings["IsEdge"])) || exportType != "pdf";

				var interactions = renderSettings.InteractiveActions;
				var settings = new ExportSettings(documentId, renderSettings.Settings, exportType,
					interactions?.Select(e => (ActionKey)e).ToArray() ?? Array.Empty<ActionKey>(), exportContentInline, RenderFormat.auto, false,
					ToInteractiveFilterStates(renderSettings.InteractiveFilters));

				var exportTaskId = Id<RenderTask>.New();
				// The document was added just above, so this lookup only fails if it was removed
				// in between.
				if (!config.DocumentsStore.TryGetDocument(settings.DocumentId, out var originalDocument))
				{
					return Response.NotFound;
				}
				var exportTask = new ExportTask(documentId, originalDocument.StreamBuffer,
					settings, config.Renderings, exportTaskId);
				config.DocumentsStore.AddExportTask(originalDocument, exportTaskId, exportTask);
				// The export task is chained to run after the document render finishes, and the
				// handler returns its id right away for a later ExportResult call.
				exportTask.RunAfter(originalDocument.Task);
				// File name order: the FileName setting first, then the report info name, then the
				// report id.
				var name = reportId;
				if (!string.IsNullOrEmpty(settings.FileName))
				{
					name = settings.FileName;
				}
				else if (!string.IsNullOrEmpty(info.Name))
				{
					name = info.Name;
				}
				return Response.Ok(new { taskId = $"{exportTaskId}", fileName = name });
			}
			catch (ReportNotFoundException)
			{
				return Response.NotFound;
			}
			catch (Exception e)
			{
				return Response.Error(e);
			}
		}

		/// <summary>
		/// Settings must be non-null here, because its keys are read without a null check. A
		/// RenderFormat or EmbedFonts value that does not parse keeps the default of auto or false.
		/// </summary>
		public static Response RenderView(Id<DocumentTask> documentId, RenderSettings renderPayload, ReportingServices config)
		{
			License.CheckLicense(config.IsWebForms);

			var rawHtml = renderPayload.Settings.ContainsKey("RawHtml");

			var renderFormat = RenderFormat.auto;
			if (renderPayload.Settings.TryGetValue("RenderFormat", out var renderFormatSetting) && Enum.TryParse(renderFormatSetting, out RenderFormat result))
			{
				renderFormat = result;
			}
			var embedFonts = false;
			if (renderPayload.Settings.TryGetValue("EmbedFonts", out var embedFontsSetting) && bool.TryParse(embedFontsSetting, out var parsedEmbedFonts))
			{
				embedFonts = parsedEmbedFonts;
			}
			var interactions = renderPayload.InteractiveActions;
			var uactions = interactions?.Select(e => (ActionKey)e).ToArray() ?? Array.Empty<ActionKey>();
			var filters = ToInteractiveFilterStates(renderPayload.InteractiveFilters);

			var viewId = Id<RenderTask>.New();
			var buffer = config.StreamBufferFactory(viewId.ToString());
			// Unlike the other lookups this throws, so Render's catch turns a missing document
			// into Response.Error.
			if (!config.DocumentsStore.TryGetDocument(documentId, out var renderTask))
			{
				throw new Exception("Document not found");
			}

			var exportSettings = new ExportSettings(documentId, renderPayload.Settings, "View_Html", uactions, false, renderFormat, embedFonts, filters);
			var viewRenderTask = config.Renderings.CreateRenderTask(documentId, config, renderTask, buffer, exportSettings, renderFormat);
			config.DocumentsStore.AddViewTask(renderTask, viewId, viewRenderTask);
			// RunAfter's result is treated as an error to report; if the document render already
			// faulted, its exception replaces that result and the document is dropped from the
			// store.
			var error = viewRenderTask.RunAfter(renderTask.Task);
			if (renderTask.Task.IsFaulted)
			{
				error = renderTask.Task.Exception;
				config.DocumentsStore.RemoveDocument(documentId);
			}
			if (error != null)
			{
				return Response.Error(error);
			}
			// The RawHtml key only needs to be present, whatever its value. Such requests block
			// until the view task ends and then reply Ok with the ids instead of Accepted.
			if (rawHtml)
			{
				viewRenderTask.Task.Wait();
				return Response.Ok(new { taskId = $"{viewId}", documentId = $"{documentId}" });
			}
			// Deferred documents also report their own page count, and callers can compare it with
			// the view's progress; other documents send the view's section layout when the task
			// provides one.
			if (renderTask is ReportDocumentTask deferralDocumentTask)
			{
				return Response.Accepted(
					new { status = ProgressStatus.Running.ToString(), progress = new { count = viewRenderTask.ProgressCounter, taskId = $"{viewId}", documentId = $"{documentId}" }, documentProgress = new { count = deferralDocumentTask.DocumentPagesCounter }
					});
			}

			return Response.Accepted(new
			{
				status = ProgressStatus.Running.ToString(),
				progress = new { count = viewRenderTask.ProgressCounter, taskId = $"{viewId}", documentId = $"{documentId}" },
				layout = (viewRenderTask as ISectionProvider)?.Sections
			});
		}

		public static Response GetInteractivity(Id<DocumentTask> documentId, RenderSettings renderPayload, ReportingServices config)
		{
			if (!config.DocumentsStore.TryGetDocument(documentId, out var renderTask))
			{
				return Response.NotFound;
			}

			// Reading Result waits for the document render to finish. Documents that are not
			// RenderContext2, such as section documents, get an empty tree.
			if (!(renderTask.Task.Result is RenderContext2 report))
			{
				return Response.Ok(new { tree = Array.Empty<object>() });
			}

			// A null payload or filter list gives no filter states, so the tree reflects the
			// unfiltered data.
			var states = ToInteractiveFilterStates(renderPayload?.InteractiveFilters);
			var tree = ReportBuilderExtensions.GetInteractivityTree(report, states);
			var roots = tree?.Children ?? Enumerable.Empty<InteractiveDataNode>();
			return Response.Ok(new { tree = roots.Select(ToFilterTreeNodeDto).ToArray() });
		}

		/// <summary>
		/// Recursive mapping of one tree node and all its descendants to the JSON shape sent to the
		/// client, with each filter's UI type turned into a string.
		/// </summary>
		private static object ToFilterTreeNodeDto(InteractiveDataNode node) => new
		{
			scopeId = node.ScopeKey.ToString(),
			name = node.DisplayName,
			type = ToScopeType(node.RegionType),
			page = node.BookmarkId,
			children = node.Children.Select(ToFilterTreeNodeDto).ToArray(),
			filters = node.Filters
				.Select(f => new { expression = f.FilterExpression, caption = f.DisplayName, controls = ToControls(f.UiType) })
				.ToArray()
		};

		/// <summary>
		/// Lists, tables, tablixes and table groups all map to "group", data sets to "dataset", and
		/// every other region type to "region".
		/// </summary>
		private static string ToScopeType(InteractiveNodeRegionType regionType)
		{
			switch (regionType)
			{
				case InteractiveNodeRegionType.DataSet:
					return "dataset";
				case InteractiveNodeRegionType.List:
				case InteractiveNodeRegionType.Table:
				case InteractiveNodeRegionType.Tablix:
				case InteractiveNodeRegionType.TableGroup:
					return "group";
				default:
					return "region";
			}
		}

		/// <summary>
		/// Any UI type other than ByValue or ByCondition is reported as "Both".
		/// </summary>
		private static string ToControls(InteractiveFilterUiType uiType)
		{
			switch (uiType)
			{
				case InteractiveFilterUiType.ByValue:
					return "ByValue";
				case InteractiveFilterUiType.ByCondition:
					return "ByCondition";
				default:
					return "Both";
			}
		}

		public static Response GetUniqueValues(Id<DocumentTask> documentId, UniqueValuesQuery query, ReportingServices config)
		{
			if (!config.DocumentsStore.TryGetDocument(documentId, out var renderTask))
			{
				return Response.NotFound;
			}

			if (!(renderTask.Task.Result is RenderContext2 report))
			{
				return Response.Ok(new { values = Array.Empty<object>(), truncated = false });
			}

			// Exclude the filter being edited so its own, other filters and base grouping define the candidate subset.
			var states = ToInteractiveFilterStates(query.Filters)
				.Where(f => !(f.ScopeId == query.ScopeId && f.Expression == query.Expression))
				.ToArray();
			var tree = ReportBuilderExtensions.GetInteractivityTree(report, states);
			var filter = FindFilter(tree?.Children ?? Enumerable.Empty<InteractiveDataNode>(), query.ScopeId, query.Expression);
			if (filter == null)
			{
				return Response.Ok(new { values = Array.Empty<object>(), truncated = false });
			}

			IEnumerable<object> values = filter.Values;
			// A search keeps values whose text contains it, ignoring case, and drops null values;
			// with no search, nulls stay in the list.
			if (!string.IsNullOrEmpty(query.Search))
			{
				values = values.Where(v => v != null && v.ToString().IndexOf(query.Search, StringComparison.OrdinalIgnoreCase) >= 0);
			}

			// A limit of zero or less means 100. One extra value is taken to detect more data. For
			// example, 150 matches with offset 0 and limit 100 take 101, set truncated, and return
			// the first 100.
			var limit = query.Limit > 0 ? query.Limit : 100;
			var page = values.Skip(query.Offset).Take(limit + 1).ToArray();
			var truncated = page.Length > limit;
			return Response.Ok(new { values = truncated ? page.Take(limit).ToArray() : page, truncated, dataType = ToDataType(filter.ValueType) });
		}

		/// <summary>
		/// Depth-first search that checks a node's own filters before its children, so the first
		/// match in that order wins. Both the scope key and the expression must match exactly.
		/// </summary>
		private static InteractiveFilterData FindFilter(IEnumerable<InteractiveDataNode> nodes, string scopeId, string expression)
		{
			foreach (var node in nodes)
			{
				if (node.ScopeKey.ToString() == scopeId)
				{
					var hit = node.Filters.FirstOrDefault(f => f.FilterExpression == expression);
					if (hit != null) return hit;
				}
				var nested = FindFilter(node.Children, scopeId, expression);
				if (nested != null) return nested;
			}
			return null;
		}

		/// <summary>
		/// Floating-point and integer values are both reported as "number"; unknown types fall back
		/// to "text".
		/// </summary>
		private static string ToDataType(InteractiveFilterValueType valueType)
		{
			switch (valueType)
			{
				case InteractiveFilterValueType.FloatingPoint:
				case InteractiveFilterValueType.Integer:
					return "number";
				case InteractiveFilterValueType.DateTime:
					return "date";
				case InteractiveFilterValueType.Boolean:
					return "boolean";
				default:
					return "text";
			}
		}

		/// <summary>
		/// Same export chain as ExportReport, but on an existing document id and always with inline
		/// content off. The reply carries only the task id and no file name.
		/// </summary>
		public static Response ExportDocument(Id<DocumentTask> documentId, string exportType, ReportingServices config, RenderSettings renderSettings)
		{
			try
			{
				License.CheckLicense(config.IsWebForms);
				var interactions = renderSettings.InteractiveActions;
				var uactions = interactions?.Select(e => (ActionKey)e).ToArray() ?? Array.Empty<ActionKey>();
				var settings = new ExportSettings(documentId, renderSettings.Settings, exportType,
					uactions, false, RenderFormat.auto, false,
					ToInteractiveFilterStates(renderSettings.InteractiveFilters));

				var exportTaskId = Id<RenderTask>.New();
				if (!config.DocumentsStore.TryGetDocument(settings.DocumentId, out var originalDocument))
				{
					return Response.NotFound;
				}
				var exportTask = new ExportTask(documentId, originalDocument.StreamBuffer,
					settings, config.Renderings, exportTaskId);
				config.DocumentsStore.AddExportTask(originalDocument, exportTaskId, exportTask);
				exportTask.RunAfter(originalDocument.Task);
				return Response.Ok(new { taskId = $"{exportTaskId}" });
			}
			catch (Exception e)
			{
				return Response.Error(e);
			}
		}

		public static Response ExportResult(Id<RenderTask> exportSessionId, ReportingServices config)
		{
			if (!config.DocumentsStore.RenderTasks.TryGetValue(exportSessionId, out var exportTask))
			{
				return Response.NotFound;
			}

			if (!config.DocumentsStore.TryGetDocument(exportTask.DocumentId, out var documentTask))
			{
				return Response.NotFound;
			}

			// A faulted document render is reported with its inner exception when one exists. This
			// return comes before the try block, so the dispose-after-export step in finally does
			// not run on this path.
			if (documentTask.Task.IsFaulted)
			{
				return Response.Error(documentTask.Task.Exception?.InnerException ?? documentTask.Task.Exception);
			}

			try
			{
				License.CheckLicense(config.IsWebForms);
				// Reading Result waits for the export to finish; the output is stored in the
				// buffer under the export task id.
				var task = (Task<ExportFormatInfo>)exportTask.Task;
				var taskId = exportSessionId.ToString();
				var contentType = task.Result.MimeType;
				// The download name is the FileName setting, or else the document's name, followed
				// by the format's file extension.
				var name = (exportTask.ExportSettings.FileName ?? GetDocumentName(exportTask, config)) +
						   task.Result.FileExtension;
				var stream = exportTask.StreamBuffer.OpenRead(taskId);
				if (stream == null)
				{
					return Response.NotFound;
				}
				return Response.Write(stream, contentType, name, exportTask.ExportSettings.ContentInline);
			}
			catch (Exception e)
			{
				return Response.Error(e);
			}
			finally
			{
				// The finally block also runs after an error inside the try, so a document set to
				// be disposed is removed however the download ends.
				if (exportTask.ExportSettings.DisposeDocumentAfterExport)
				{
					config.DocumentsStore.RemoveDocument(exportTask.DocumentId);
				}
			}
		}

		/// <summary>
		/// Converts request filters to renderer states; a null array gives an empty result, and
		/// entries with an unreadable condition are dropped instead of failing the request.
		/// </summary>
		private static InteractiveFilterState[] ToInteractiveFilterStates(InteractiveFilterPayload[] filters)
		{
			return (filters ?? Array.Empty<InteractiveFilterPayload>())
				.Select(ToInteractiveFilterStateOrNull)
				.Where(f => f.HasValue)
				.Select(f => f.Value)
				.ToArray();
		}

		private static InteractiveFilterState? ToInteractiveFilterStateOrNull(InteractiveFilterPayload f)
		{
			// The condition is parsed ignoring case, so "equal" and "Equal" are the same; a null
			// or unknown condition returns null and is filtered out by the caller.
			if (!Enum.TryParse(f.Condition, true, out InteractiveFilterCondition condition))
			{
				return null;
			}

			return new InteractiveFilterState
			{
				ScopeId = f.ScopeId,
				Condition = condition,
				Expression = f.Expression,
				Values = f.Values?.Select(UnwrapJsonValue).ToArray()
			};
		}

		/// <summary>
		/// Values deserialized as JsonElement become plain CLR values. For example, 3 becomes long
		/// 3 and 3.5 becomes double 3.5. Objects and arrays stay as their raw JSON text, and values
		/// that are not JsonElement pass through unchanged.
		/// </summary>
		private static object UnwrapJsonValue(object value)
		{
			if (value is JsonElement jsonElement)
			{
				switch (jsonElement.ValueKind)
				{
					case JsonValueKind.String:
						return jsonElement.GetString();
					case JsonValueKind.Number:
						return jsonElement.TryGetInt64(out var l) ? (object)l : jsonElement.GetDouble();
					case JsonValueKind.True:
						return true;
					case JsonValueKind.False:
						return false;
					case JsonValueKind.Null:
					case JsonValueKind.Undefined:
						return null;
					default:
						return jsonElement.GetRawText();
				}
			}

			return value;
		}

		/// <summary>
		/// Falls back to "report" when the document is gone or has no name. For RenderContext2 the
		/// root report name is used without its extension, so "Sales.rdlx" gives "Sales". Unknown
		/// result types throw, and ExportResult's catch reports that as an error.
		/// </summary>
		private static string GetDocumentName(RenderTask renderTask, ReportingServices config)
		{
			var store = config.DocumentsStore;
			if (!store.TryGetDocument(renderTask.DocumentId, out var documentTask))
			{
				return "report";
			}
			switch (documentTask.Task.Result)
			{
				case RenderContext2 reportStore:
					return Path.GetFileNameWithoutExtension(!string.IsNullOrEmpty(reportStore.ReportStore.RootReport.Name)
						? reportStore.ReportStore.RootReport.Name
						: "report");
				case SectionDocument document:
					DocumentNameExtensions.SetNameIfDefault(document, "report");
					return document.Name ?? "report";
				default:
					throw new InvalidOperationException("Unknown document type.");
			}
		}

		public static Response Resource(Id<RenderTask> viewId, string resourceId, ReportingServices config, bool skipError = false)
		{
			if (!config.DocumentsStore.RenderTasks.TryGetValue(viewId, out var task))
			{
				return Response.NotFound;
			}

			// Deferred documents may hold resources of the page now being rendered. That buffer is
			// tried first, any failure is ignored, and the view's own buffer is the fallback.
			if (config.DocumentsStore.TryGetDocument(task.DocumentId, out var documentTask)
				&& documentTask is ReportDocumentTask deferral)
			{
				try
				{
					var pageBufferStream = deferral.CurrentPageStreamBuffer?.OpenRead(resourceId);
					if (pageBufferStream != null)
					{
						return Response.FileStream(pageBufferStream, MimeTypes.Ext2Mime(Path.GetExtension(resourceId)?.ToLower()));
					}
				}
				catch
				{
					// ignore - fallback to main buffer
				}
			}

			var stream = task.StreamBuffer.OpenRead(resourceId);

			if (stream == null)
			{
				Trace.TraceWarning(resourceId + " not found.");
				// With skipError a missing resource still logs a warning but answers Success
				// instead of NotFound.
				return skipError ? Response.Success : Response.NotFound;
			}

			// The MIME type comes from the lowercased extension of the resource id.
			return Response.FileStream(stream, MimeTypes.Ext2Mime(Path.GetExtension(resourceId)?.ToLower()));
		}

		public static Response ClearSession(Id<DocumentTask> documentId, ReportingServices config)
		{
			// Drops the document from the store and answers Success whether or not the id was
			// known.
			config.DocumentsStore.RemoveDocument(documentId);
			return Response.Success;
		}

		public static Response KeepAlive(Id<DocumentTask> documentId, ReportingServices config)
		{
			// Asks the store to keep the document alive and always answers Success.
			config.DocumentsStore.KeepAlive(documentId);
			return Response.Success;
		}
	}
}

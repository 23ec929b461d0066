/*
 * Adapts a rendered paginated report to the viewer's document model. Pages come from the renderer,
 * and mouse positions are turned into hit-test results that a later click turns into viewer
 * changes. HitTest asks the page's interactivity layer for candidates at a point and keeps the
 * first action, toggle/sort key and tooltip in an InteractiveHitTestInfo. ProcessOnClick unpacks
 * that object: slicer and apply-parameter actions change document state directly, while bookmark,
 * hyperlink and drillthrough actions become viewer actions, and a toggle/sort key is replayed into
 * the document with a relayout request. Hit testing stays empty until SetInteractiveOn has been
 * called, and bookmarks past the renderer's preview page limit count as disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using GrapeCity.Viewer.Common.Model.Interactivity;
using IAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction;
using DrillthroughAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DrillthroughAction;
using ApplyParametersAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParametersAction;
using ViewerDrillthroughAction = GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction;
using ViewerApplyParameterAction = GrapeCity.Viewer.Common.Model.Interactivity.ApplyParametersAction;
using InteractivityModelBase = GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity.InteractivityModelBase;
using RenderingExtension = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderingPages;
using IPageInteractivity = GrapeCity.ActiveReports.Viewer.Common.Internal.IHitTester;
using ChangeResult = GrapeCity.Viewer.Common.Model.Interactivity.ChangeResult;
using ActionKey = GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using Resources = GrapeCity.ActiveReports.Viewer.Common.Properties.Resources;
	using ChangeType = GrapeCity.Viewer.Common.Model.Interactivity.ChangeType;

	[GrapeCity.Viewer.Common.DocumentRenderer(typeof(RdlxDocumentRenderer.Factory))]
	internal class ReportDocumentModel : BaseDocumentModelImpl, IInteractiveDocument, IDisposable, IRendererProvider
	{
		/// <summary>
		/// May be null: GetPage, IsActionEnabled and CreateBookmarkAction test for that before
		/// using it.
		/// </summary>
		private readonly RenderingExtension _renderer;
		/// <summary>
		/// Starts with a model built from two nulls, so Interactivity has a value until
		/// SetInteractivity replaces it.
		/// </summary>
		private InteractivityModelBase _interactivityModel = InteractivityModelBase.Create(null, null);
		/// <summary>
		/// Created on the first AnnotationsDocument read and released and cleared by Dispose.
		/// </summary>
		private AnnotationsDocumentModel _externalAnnotationsDocument;

		public ReportDocumentModel(PageDocument document, RenderingExtension renderer)
		{
			// A null document fails at once; the renderer is stored without a check.
			Document = document ?? throw new ArgumentNullException(nameof(document));
			_renderer = renderer;
		}

		internal PageDocument Document { get; private set; }

		public override InteractivityModelBase Interactivity => _interactivityModel;
		public void SetInteractivity(InteractivityModelBase interactivity)
		{
			_interactivityModel = interactivity;
		}

		public override GrapeCity.Viewer.Common.Size PaperSize => GrapeCity.Viewer.Common.Size.Empty;

		public override IPage GetPage(int pageIndex)
		{
			// Callers never get null: a missing renderer or any index outside 0..PageCount-1
			// yields the shared empty page.
			if (_renderer == null)
			{
				return EmptyPage.Instance;
			}
			if (pageIndex < 0 || pageIndex >= PageCount)
			{
				return EmptyPage.Instance;
			}

			// Each call wraps the renderer's page in a new PageAdapter.
			return new PageAdapter(_renderer.GetPage(pageIndex));
		}

		private static PageDocument LoadReportFromFile(string reportName, ResourceLocator resourceLocator, IConfigurationProvider configurationProvider)
		{
			// Tries three candidates in order: the name as given, then the name with extension
			// rdl, then rdlx under the locator's base path, and takes the first existing file;
			// e.g. "Sales" with base Reports tries "Sales", "Reports\Sales.rdl",
			// "Reports\Sales.rdlx". Without a base URI, all three candidates are the plain name.
			string pathToReport = (new[] { (string)null, "rdl", "rdlx" }).Select(
					ext => ext != null && resourceLocator.BaseUri != null
							   ? Path.Combine(resourceLocator.BaseUri.LocalPath, Path.ChangeExtension(reportName, ext))
							   : reportName).
				FirstOrDefault(File.Exists);

			PageReport report = null;
			// No file on disk, so the definition is requested from the resource locator; a missing
			// or zero-length stream is reported as FileNotFoundException with the report name.
			if (string.IsNullOrEmpty(pathToReport))
			{
				if (resourceLocator == null)
					throw new FileNotFoundException(reportName);

				var reportDefinition = resourceLocator.GetResource(new ResourceInfo(reportName));
				if (reportDefinition.Value == null || reportDefinition.Value.Length == 0)
					throw new FileNotFoundException(reportName);

				report = new PageReport(new StreamReader(reportDefinition.Value));
			}
			else
			{
				report = new PageReport(new FileInfo(pathToReport));
			}
			// The new report gets the locator and configuration provider passed in, which
			// GetDrillThroughPageDocument takes from the parent report.
			report.ResourceLocator = resourceLocator;
			report.ConfigurationProvider = configurationProvider;
			var document = new PageDocument(report);
			return document;
		}

		public override DocumentModel AnnotationsDocument
		{
			get
			{
				if (_externalAnnotationsDocument == null)
				{
					_externalAnnotationsDocument = new AnnotationsDocumentModel(this);
				}

				// Returns the wrapper's inner document, not the wrapper itself.
				return _externalAnnotationsDocument.Document;
			}
		}

		RenderingExtension IRendererProvider.Renderer => _renderer;

		/// <summary>
		/// Releases only the annotations model; the page document and renderer are left as they
		/// are.
		/// </summary>
		public void Dispose()
		{
			if (_externalAnnotationsDocument != null)
			{
				_externalAnnotationsDocument.Dispose();
				_externalAnnotationsDocument = null;
			}
		}

		/// <summary>
		/// Off by default; nothing in this class switches it back off once set.
		/// </summary>
		private bool _isInteractiveOn;
		public void SetInteractiveOn()
		{
			_isInteractiveOn = true;
		}

		/*
		 * Encapsulates result of hit test into HitTestInfoBase
		 * */
		public HitTestInfoBase HitTest(int pageIndex, float x, float y)
		{
			var interactivity = GetInteractivity(pageIndex);
			// Empty when the page has no interactivity layer, interactivity is not switched on, or
			// the renderer has no layout metadata.
			if (interactivity == null || !_isInteractiveOn || _renderer.ReportLayoutMetadata == null)
			{
				return HitTestInfoBase.Empty;
			}
			// One inch is 1440 twips, so (0.5, 2) becomes (720, 2880).
			var p = new PointF(x * 1440.0f, y * 1440.0f); // x and y given in inches, but hittest uses twips

			var candidates = interactivity.HitTest(p).ToList();
			var showTooltip = candidates.Any(o => o.Tooltip != null);

			// IsActionEnabled is true for anything but a bookmark link, a null action included, so
			// this empties the result only when there are no candidates, or every candidate holds
			// a bookmark past the preview limit and none has a tooltip.
			if (!candidates.Any(a => IsActionEnabled(a.Action)) && !showTooltip)
			{
				return HitTestInfoBase.Empty;
			}

			// True when some candidate has a real action other than a disabled bookmark, or reacts
			// to mouse down or up, which is how toggle and sort items show up.
			var acceptsEvents = candidates.Any(p => (p.Action != null && p.Action.ActionType != ActionType.None
													&& (p.Action.ActionType != ActionType.BookmarkLink || (p.Action.ActionType == ActionType.BookmarkLink && IsActionEnabled(p.Action)))
													)
													|| p.EventType == InteractiveEventTypes.OnMouseDown
													|| p.EventType == InteractiveEventTypes.OnMouseUp);

			// The first non-None action is kept even if it is a disabled bookmark; ProcessOnClick
			// checks it again before acting.
			var action = candidates.FirstOrDefault(r => r.Action != null && r.Action.ActionType != ActionType.None)?.Action;
			var toggle = candidates.FirstOrDefault(s => s.EventType == InteractiveEventTypes.OnMouseUp || s.EventType == InteractiveEventTypes.OnMouseDown);
			// Without a toggle candidate the key is ActionKey.Null; ProcessOnClick tests the key's
			// string form against the empty string.
			var actionKey = toggle == null ? ActionKey.Null : (ActionKey)toggle.ActionKey.ToString(); 
			var tooltipInfo = candidates.FirstOrDefault(t => t.Tooltip != null)?.Tooltip;
			// The label wins; a null or empty label falls back to the tooltip's value.
			var tooltip = !string.IsNullOrEmpty(tooltipInfo?.Label) ? tooltipInfo.Label : tooltipInfo?.Value;
			return new InteractiveHitTestInfo(p, acceptsEvents, tooltip, showTooltip, action, actionKey);
		}

		public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
		{
			// The handler is required even for clicks that raise no error.
			if (errorHandler == null)
			{
				throw new ArgumentNullException(nameof(errorHandler));
			}

			// Hit results of any other type produce no change.
			if (hitTest is InteractiveHitTestInfo info)
			{
				var action = info.GetAction();
				var actionKey = info.GetToggleOrSort();

				// When a hit carries both an action and a toggle key, only the action is
				// processed.
				if (action != null)
				{
					if (!IsActionEnabled(action))
					{
						return ChangeResult.Empty;
					}

					// Slice and apply-parameter actions change the document themselves; other
					// actions are converted, and a null conversion (unknown type, missing
					// bookmark, failed drillthrough) still returns ChangeType.Action with a null
					// payload.
					return action switch
					{
						SliceAction sliceAction => OnClickSlice(sliceAction),
						ApplyParametersAction applyParametersAction =>
							OnClickApplyParameters(applyParametersAction, errorHandler),
						_ => new ChangeResult(ChangeType.Action, ConvertAction(action, errorHandler))
					};
				}

				if (actionKey.ToString() != string.Empty)
				{
					// Replays the key into the document, then asks the viewer to lay pages out
					// again.
					ApplyToggleSort(actionKey);

					return new ChangeResult(ChangeType.Relayout, null);
				}
				
				return ChangeResult.Empty;

				
			}
			return ChangeResult.Empty;
		}

		private ChangeResult OnClickSlice(SliceAction sliceAction)
		{
			// Each slicer adds one generated key to the click history, in slicer order, and all of
			// them are applied in a single call.
			var clickHistory = sliceAction.Slicers.Select(x => (ActionKey)x.GenerateActionKey().ToString()).ToArray();
			Document.ApplyInteractivity(new InteractiveActions { ClickHistory = clickHistory });
			return new ChangeResult(ChangeType.Relayout, null);
		}

		private void ApplyToggleSort(ActionKey actionKey)
		{
			Document.ApplyInteractivity(new InteractiveActions { ClickHistory = new[] { actionKey } });
		}

		private IPageInteractivity GetInteractivity(int pageIndex)
		{
			// Fetches the page from the renderer on every call, so the renderer must be set.
			return _renderer.GetPage(pageIndex).Interactivity;
		}

		/// <summary>
		/// Only bookmark links can be disabled, and only with a positive preview limit; e.g. with a
		/// limit of 3 a target on page 3 is enabled and one on page 4 is not. Missing metadata, a
		/// missing map or an unknown bookmark also count as disabled.
		/// </summary>
		private bool IsActionEnabled(IAction action)
		{
			var bookmarkAction = action as BookmarkLinkAction;
			if (bookmarkAction == null || _renderer == null || _renderer.PreviewPagesLimit == 0)
				return true;
			var metadata = _renderer.ReportLayoutMetadata;
			if (metadata == null)
				return false;
			var map = metadata[BookmarksMap] as IMetadataDictionary;
			if (map != null)
			{
				var target = map[bookmarkAction.Link]?.LayoutArea;
				if (target != null)
					return target.Page.PageNumber <= _renderer.PreviewPagesLimit;
			}
			return false;
		}

		/// <summary>
		/// Slice and apply-parameter actions are handled before reaching here; any other
		/// unsupported type maps to null.
		/// </summary>
		private GrapeCity.Viewer.Common.Model.Interactivity.IAction ConvertAction(IAction renderingAction, IErrorHandler errorHandler)
		{
			switch (renderingAction)
			{
				case BookmarkLinkAction bookmarkAction:
					return CreateBookmarkAction(bookmarkAction.Link, errorHandler);
				case HyperLinkAction hyperLinkAction:
					return new HyperlinkAction(hyperLinkAction.Link);
				case DrillthroughAction drillthrough:
					return CreateDrillthroughAction(drillthrough, errorHandler);
				default:
					return null;
			}
		}
		/// <summary>
		/// Key of the bookmark map inside the renderer's layout metadata.
		/// </summary>
		private const string BookmarksMap = ".Bookmarks";

		/// <summary>
		/// Returns null with no warning when there is no metadata or the target lies past the
		/// preview limit; only a name missing from the map raises a warning.
		/// </summary>
		private BookmarkAction CreateBookmarkAction(string bookmarkLink, IErrorHandler errorHandler)
		{
			var metadata = _renderer?.ReportLayoutMetadata;
			if (metadata == null)
				return null;

			// The var pattern always matches, so the entry's null check decides whether the
			// bookmark was found.
			if (metadata[BookmarksMap] is IMetadataDictionary map &&
				map[bookmarkLink] is var entry && entry?.LayoutArea != null)
			{
				// Convert to a 0-based index; with a limit of 3, page 4 gives index 3 and is
				// rejected, matching IsActionEnabled. A limit of 0 cuts off no page.
				var pageIndex = entry.LayoutArea.Page.PageNumber - 1;
				if (_renderer.PreviewPagesLimit > 0 && pageIndex >= _renderer.PreviewPagesLimit)
					return null;

				var normalizedUnits = new GrapeCity.Viewer.Common.Rect(entry.LayoutArea.Left, entry.LayoutArea.Top, entry.LayoutArea.Width, entry.LayoutArea.Height);
				// Scaling by 1/1440 turns twips into inches, e.g. Left 1440 and Top 720 give (1,
				// 0.5).
				return new BookmarkAction(pageIndex, normalizedUnits.Scale(1.0 / 1440));
			}

			string errorMessage = GetBookmarkNotFoundErrorMessage(bookmarkLink);
			ErrorInfo errorInfo = new ErrorInfo(ErrorInfo.Level.Warning, errorMessage);
			errorHandler.HandleError(errorInfo);
			return null;
		}

		/// <summary>
		/// Parameters are processed in order; the first invalid entry reports a warning and returns
		/// an empty result, leaving changes to earlier parameters in place.
		/// </summary>
		private ChangeResult OnClickApplyParameters(ApplyParametersAction action, IErrorHandler errorHandler)
		{
			// Only non-hidden parameters are collected here for the client.
			var parametersToSendTheClient = new List<IParameter>();
			foreach (var actionvalue in action.Parameters)
			{
				if (actionvalue.Name == null)
				{
					return CreateErrorAndReturnEmptyValue(string.Format(Resources.InvalidParameter, "null"));
				}
				if (actionvalue.Name == string.Empty)
				{
					return CreateErrorAndReturnEmptyValue(string.Format(Resources.InvalidParameter, "\"\""));
				}
				var parameter = Document.Parameters[actionvalue.Name];
				if (parameter == null)
				{
					return CreateErrorAndReturnEmptyValue(string.Format(Resources.ParameterNotFoundError, actionvalue.Name));
				}

				switch (actionvalue.Type)
				{
					case ApplyParameterType.Value:
						{
							// For multi-value parameters an IEnumerable<object> value becomes an
							// array and anything else is wrapped; a string such as "A" is not
							// IEnumerable<object>, so it becomes ["A"].
							parameter.CurrentValue = parameter.MultiValue ? MakeMultuValuesInArray((object) actionvalue.Value) : actionvalue.Value;
							if (!parameter.Hidden)
							{
								parametersToSendTheClient.Add(new ReportParameter(actionvalue.Name, GetValues(parameter).ToList()));
							}
						}
						break;
					case ApplyParameterType.SetDefault:
						{
							var defaults = parameter.DefaultValues?.Select(x => x.Value).ToArray();
							// A multi-value parameter gets all defaults, or null when there are
							// none; a single-value one gets the first default, or null.
							parameter.CurrentValue = parameter.MultiValue ? (defaults != null && defaults.Length > 0 ? defaults : null) : defaults?.FirstOrDefault();
							if (!parameter.Hidden)
							{
								parametersToSendTheClient.Add(new ReportParameter(actionvalue.Name, GetValues(parameter).ToList()));
							}
						}
						break;
					case ApplyParameterType.Add:
						{
							// Add only applies to multi-value parameters; single-value ones are
							// skipped without a warning.
							if (parameter.MultiValue)
							{
								try
								{
									// A null current value starts a new array; otherwise the value
									// is removed if present and appended if not. A current value
									// that is not object[] is read as null by the cast, giving a
									// one-item array.
									parameter.CurrentValue = parameter.CurrentValue == null ? MakeMultuValuesInArray((object) actionvalue.Value) : ToggleItemInArray(parameter.CurrentValue as object[], (object) actionvalue.Value);
									if (!parameter.Hidden)
									{
										parametersToSendTheClient.Add(new ReportParameter(actionvalue.Name, GetValues(parameter).ToList()));
									}
								}
								catch (FormatException)
								{
									// A FormatException raised during the toggle ends processing
									// with a warning and an empty result.
									return CreateErrorAndReturnEmptyValue(Resources.Toggle_parameter_format_error);
								}
							}
						}
						break;
				}
			}
			var actionToProcessByClient = (IAction)action;
			// The changed visible parameters and the action's bookmark link go to the client
			// together with a relayout request.
			return new ChangeResult(ChangeType.Relayout, new ViewerApplyParameterAction(parametersToSendTheClient, actionToProcessByClient.BookmarkLink));

			ChangeResult CreateErrorAndReturnEmptyValue(string message, params object[] arguments)
			{
				// The caller's already formatted text is formatted again with the given arguments
				// and used as both message texts of the warning.
				string resultMessage = string.Format(message, arguments);
				var errorInfo = new ErrorInfo(ErrorInfo.Level.Warning, resultMessage, resultMessage);
				errorHandler.HandleError(errorInfo);
				return ChangeResult.Empty;
			}
		}

		private static IEnumerable<object> GetValues(Core.Rendering.ReportParameters.Parameter parameter)
		{
			// Reads the parameter's Values list, not CurrentValue.
			return parameter.Values.Select(x => x.Value);
		}

		private static T[] MakeMultuValuesInArray<T>(T value)
		{
			if (value is IEnumerable<T> enumerable)
				return enumerable.ToArray();
			return new[] { value };
		}

		/// <summary>
		/// Items are compared as Variant values and only the first match is removed; e.g. [1,2,3]
		/// toggled with 2 gives [1,3], and with 4 gives [1,2,3,4].
		/// </summary>
		private static T[] ToggleItemInArray<T>(T[] array, T item)
		{
			if (array == null)
				return new[] { item };
			var varItem = Variant.FromObject(item);
			int pos = Array.FindIndex(array, 0, obj => Variant.FromObject(obj) == varItem);
			if (pos < 0)
				return AddItem(array, item);
			return RemoveItemAt(array, pos);
		}

		/// <summary>
		/// Expects a non-empty array and an index within it; e.g. [a,b,c] at index 1 copies a, then
		/// c, giving [a,c].
		/// </summary>
		public static T[] RemoveItemAt<T>(T[] array, int index)
		{
			T[] newArray = new T[array.Length - 1];

			if (index > 0)
				Array.Copy(array, 0, newArray, 0, index);

			if (index < array.Length - 1)
				Array.Copy(array, index + 1, newArray, index, array.Length - index - 1);

			return newArray;
		}

		/// <summary>
		/// Always allocates a new array one longer, leaving the input untouched.
		/// </summary>
		public static T[] AddItem<T>(T[] array, T item)
		{
			T[] newArray = new T[array.Length + 1];
			Array.Copy(array, newArray, array.Length);
			newArray[array.Length] = item;
			return newArray;
		}

		private ViewerDrillthroughAction CreateDrillthroughAction(DrillthroughAction drillthrough, IErrorHandler errorHandler)
		{
			var pageDocument = GetDrillThroughPageDocument(drillthrough, errorHandler);
			if (pageDocument == null)
			{
				return null;
			}

			try
			{
				// For each parameter of the target report, the first definition with the same
				// ordinal name and a non-null value is applied; the break makes later definitions
				// with that name ignored.
				for (var i = 0; i < pageDocument.Parameters.Count; i++)
				{
					var parameter = pageDocument.Parameters[i];
					foreach (var parameterDef in drillthrough.Parameters)
					{
						if (parameter.Name.Equals(parameterDef.Name, StringComparison.Ordinal) &&
							parameterDef.Value != null)
						{
							// Array values are cast to object[], so another array type throws, and
							// the catch below reports it as a parameter failure. Values are
							// appended to the Values list rather than set through CurrentValue.
							if (parameterDef.Value is Array)
							{
								// Parameter is an array of values
								var arr = (object[])parameterDef.Value;

								// Now we are using this array of values only in case
								// if there is at least one value
								if (arr.Length > 0)
									parameter.Values.Clear();

								foreach (var val in arr)
									parameter.Values.Add(new ParameterValue
									{
										Value = val
									});
							}
							else
							{
								// Parameter is a simple scalar value
								parameter.CurrentValue = parameterDef.Value;
							}
							break;
						}
					}
				}

				var report = new RdlReport(pageDocument, true);
				// The drillthrough report's handlers are set up against the current document.
				report.Document.InitializeReportHandlers(Document);
				return new ViewerDrillthroughAction(report);
			}
			catch (Exception e)
			{
				// Any failure while setting parameters or building the report is reported once,
				// and the click yields no drillthrough.
				errorHandler.HandleError(DrillthroughErrors.DrillthroughReportParametersFailed(e));
				return null;
			}
		}

		/// <summary>
		/// Virtual, so a derived class can supply the document another way; this version loads the
		/// report by name with the parent's locator and configuration, reports any load failure and
		/// returns null.
		/// </summary>
		internal virtual PageDocument GetDrillThroughPageDocument(DrillthroughAction drillthrough, IErrorHandler errorHandler)
		{
			try
			{
				return LoadReportFromFile(drillthrough.ReportName, Document.PageReport.ResourceLocator, Document.PageReport.ConfigurationProvider);
			}
			catch (Exception e)
			{
				errorHandler.HandleError(DrillthroughErrors.DrillthroughReportNotFoundOrFailed(drillthrough, e));
				return null;
			}
		}

		public string GetTooltipText(HitTestInfoBase hitTest)
		{
			if (hitTest is InteractiveHitTestInfo info)
				return info.GetTooltip();
			return null;
		}

		public override BookmarkAction GetBookmark(string bookmarkName)
		{
			// Uses a silent handler, so an unknown bookmark just returns null with no warning.
			return CreateBookmarkAction(bookmarkName, new NullErrorHandler());
		}

		private static string GetBookmarkNotFoundErrorMessage(string bookmarkLink)
		{
			return string.Format(Resources.Error_BookmarkNotFound, bookmarkLink);
		}

		private class EmptyPage : IPage
		{
			public static readonly EmptyPage Instance = new EmptyPage();

			private EmptyPage() { }

			public PaperInfo PaperInfo => PaperInfo.Empty;

			public IList<IPageItem> GetItems()
			{
				return EmptyArray;
			}

			public IPageItem GetItem(int itemIndex)
			{
				throw new IndexOutOfRangeException();
			}

			private static readonly IPageItem[] EmptyArray = new IPageItem[0];
		}

		/// <summary>
		/// The low level hit test result the ViewerControl can inspect to determine how to handle the ControlMouseDown event.
		/// </summary>
		internal class InteractiveHitTestInfo : HitTestInfoBase
		{
			private readonly IAction _action;
			private readonly ActionKey _actionKey;
			private readonly string _toolTip;

			/// <summary>
			/// Creates a HitTestInfo object given the report and drillthrough.
			/// This is the low level object the ViewerControl can inspect to determine how to handle the ControlMouseDown event.
			/// </summary>
			/// <param name="point">The point were the mouse was clicked.</param>
			/// <param name="acceptsEvents">
			/// True if there is an associated event that can be fired when the user clicks on the underlying report item.
			/// </param>
			/// <param name="showTooltip">True if the tooltip should be shown, false otherwise.</param>
			/// <param name="toolTip">The active report item's tooltip</param>
			/// <param name="action">The action to execute when the user clicks.</param>
			/// <param name="actionKey">The action key depending on which the report should be re-rendered</param>
			public InteractiveHitTestInfo(PointF point, bool acceptsEvents, string toolTip, bool showTooltip, IAction action, ActionKey actionKey)
			{
				_action = action;
				_actionKey = actionKey;
				_toolTip = toolTip;

				Point = point;
				ShowTooltip = showTooltip;
				AcceptsEvents = acceptsEvents;
			}

			/// <summary>
			/// Returns the point within the page to hit test.
			/// </summary>
			public PointF Point { get; private set; }

			/// <summary>
			/// Retrieves the action to execute.
			/// </summary>
			public IAction GetAction()
			{
				return _action;
			}

			/// <summary>
			/// Holds the key of the first mouse down or up candidate, or ActionKey.Null when there
			/// was none.
			/// </summary>
			public ActionKey GetToggleOrSort()
			{
				return _actionKey;
			}

			/// <summary>
			/// Returns the report item's tooltip.
			/// </summary>
			public string GetTooltip()
			{
				return _toolTip;
			}
		}

		/// <summary>
		/// Drops every error; used where a missing bookmark should stay quiet.
		/// </summary>
		private class NullErrorHandler : IErrorHandler
		{
			public void HandleError(ErrorInfo error)
			{ }

			public void HandleError(Exception exception)
			{ }
		}

		/// <summary>
		/// Only builds exceptions; callers pass them to an error handler rather than throwing them.
		/// Both not-found overloads produce the same message from the report name.
		/// </summary>
		private class DrillthroughErrors
		{
			public static Exception DrillthroughReportParametersFailed(Exception inner)
			{
				return new Exception(Resources.DrillthroughReportParametersFailed, inner);
			}

			public static Exception DrillthroughReportNotFoundOrFailed(IDrillthrough drillthrough, Exception inner)
			{
				return new Exception(string.Format(Resources.DrillthroughReportNotFoundOrFailed, drillthrough.ReportName), inner);
			}

			public static Exception DrillthroughReportNotFoundOrFailed(DrillthroughAction drillthrough, Exception inner)
			{
				return new Exception(string.Format(Resources.DrillthroughReportNotFoundOrFailed, drillthrough.ReportName),
					inner);
			}
		}
	}
}

/*
 * Wraps a rendered page report for the viewer and turns clicks on its interactive areas into
 * viewer changes. Pages come from the image-rendering extension, and HitTest gathers the
 * interactive areas under a point into a HitTestInfo holding the first action, the toggle or sort
 * key and a tooltip. ProcessOnClick then dispatches that info to slicing, parameter application,
 * toggle or sort replay, or conversion into a bookmark, hyperlink or drillthrough action, and
 * returns a ChangeResult telling the caller whether to relayout. Bookmarks are resolved through
 * the renderer's layout metadata and are cut off past the preview page limit. Hit testing reports
 * nothing until SetInteractiveOn has been called.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Document;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx.Base;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using IAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction;
using DrillthroughAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DrillthroughAction;
using ApplyParametersAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParametersAction;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	[DocumentRenderer(typeof(RdlxDocumentRenderer.Factory))]
	internal class RdlxDocumentModel : BaseDocumentModelImpl, IInteractiveDocument, IDisposable, IRendererProvider
	{
		private readonly IImageRenderingExtension _renderer;
		private ExternalAnnotationDocument _externalAnnotationsDocument;
		/// <summary>
		/// Key under which the renderer's layout metadata holds the dictionary of bookmarks, looked
		/// up by bookmark link.
		/// </summary>
		private const string BookmarksMap = ".Bookmarks";
		/// <summary>
		/// Starts false and is only set by SetInteractiveOn; while it is false, HitTest always
		/// returns an empty result.
		/// </summary>
		private bool _isInteractiveOn;
		internal PageDocument Document { get; private set; }

		public RdlxDocumentModel(PageDocument document, IImageRenderingExtension renderer, List<ActionKey> clickHistory = null)
		{
			// Only the document is required; the renderer may be null, in which case GetPage hands
			// out the shared empty page.
			if (document == null)
				throw new ArgumentNullException(nameof(document));

			this.Document = document;
			_renderer = renderer;
		}

		public override GrapeCity.Viewer.Common.Size PaperSize => GrapeCity.Viewer.Common.Size.Empty;

		/// <summary>
		/// A null renderer or an index outside 0 to PageCount - 1 gives the shared EmptyPage rather
		/// than an exception; otherwise each call wraps the renderer's page in a new RdlxPage.
		/// </summary>
		public override DocumentModel.IPage GetPage(int pageIndex)
		{
			if (_renderer == null)
				return RdlxDocumentModel.EmptyPage.Instance;
			if ((pageIndex < 0) || (pageIndex >= this.PageCount))
				return RdlxDocumentModel.EmptyPage.Instance;

			return new RdlxPage(_renderer.GetPage(pageIndex));
		}

		private static PageDocument LoadReportFromFile(
			string reportName,
			ResourceLocator resourceLocator,
			GrapeCity.ActiveReports.Configuration.IConfigurationProvider configurationProvider)
		{
			// Candidates are tried in order and the first that exists on disk wins: the name as
			// given, then the name with extension rdl, then rdlx, both under the locator's base
			// folder. For "Sales" that is "Sales", then "Sales.rdl", then "Sales.rdlx" in the base
			// folder.
			var fullPath = new[] {null, "rdl", "rdlx"}.Select(
				ext => (ext == null || resourceLocator.BaseUri == null
						? reportName
						: Path.Combine(resourceLocator.BaseUri.LocalPath, Path.ChangeExtension(reportName, ext)))
			).FirstOrDefault(File.Exists);

			PageReport reportInstance = null;

			// With no file found, the resource locator is asked for the report stream; a missing
			// locator, a null stream or an empty stream all end in FileNotFoundException.
			if (String.IsNullOrEmpty(fullPath))
			{
				if (resourceLocator == null)
					throw new FileNotFoundException(reportName);

				Resource resource = resourceLocator.GetResource(new ResourceInfo(reportName, ResourceType.Report));
				if (resource.Value == null || resource.Value.Length == 0)
					throw new FileNotFoundException(reportName);

				reportInstance = new PageReport(new StreamReader(resource.Value));
			}
			else
			{
				reportInstance = new PageReport(new FileInfo(fullPath));
			}
			// The loaded report gets the caller's locator and configuration so that its own
			// resources resolve the same way as the parent report's.
			reportInstance.ResourceLocator = resourceLocator;
			reportInstance.ConfigurationProvider = configurationProvider;

			return new PageDocument(reportInstance);
		}

		public override DocumentModel AnnotationsDocument
		{
			//Create external annotation document as container only when it is needed
			get
			{
				// Created on first access only and reused afterwards; Dispose releases it and
				// clears the field, so a later access creates a fresh one.
				if (_externalAnnotationsDocument == null)
					_externalAnnotationsDocument = new ExternalAnnotationDocument(this);

				return _externalAnnotationsDocument.Document;
			}
		}

		IImageRenderingExtension IRendererProvider.Renderer => _renderer;

		/// <summary>
		/// Releases only the annotation document; the renderer and the page document are not
		/// disposed here.
		/// </summary>
		public void Dispose()
		{
			if (_externalAnnotationsDocument != null)
			{
				_externalAnnotationsDocument.Dispose();
				_externalAnnotationsDocument = null;
			}
		}

		public void SetInteractiveOn()
		{
			_isInteractiveOn = true;
		}

		public HitTestInfoBase HitTest(int pageIndex, float x, float y)
		{
			var interactivePage = GetInteractivity(pageIndex);

			// do not make documents interactive by default
			if (interactivePage == null || !_isInteractiveOn || _renderer.ReportLayoutMetadata == null)
				return HitTestInfoBase.Empty;
			// Coordinates are scaled by 1440 into the units the page interactivity expects, so
			// (0.5, 1) becomes (720, 1440); CreateBookmarkAction divides by the same factor on the
			// way back.
			var point = new PointF(x * 1440f, y * 1440f);
			var interactiveAreas = interactivePage.HitTest(point).ToList();

			bool hasTooltip = interactiveAreas.Any(k => k.Tooltip != null);

			// Areas whose only action is a disabled bookmark and that show no tooltip produce no
			// hit at all.
			if (!interactiveAreas.Any(a => IsActionEnabled(a.Action)) && !hasTooltip)
				return HitTestInfoBase.Empty;


			// A pointer cursor is wanted when any area carries a real action other than a disabled
			// bookmark link, or when it toggles or sorts.
			bool needsPointerCursor = interactiveAreas.Any(l =>
				!(l.Action == null || l.Action.ActionType == ActionType.None ||
				(l.Action.ActionType == ActionType.BookmarkLink && !this.IsActionEnabled(l.Action))) ||
				l.EventType == InteractiveEventTypes.Toggle || l.EventType == InteractiveEventTypes.Sorting);

			// Takes the first area with a real action even if it is a disabled bookmark;
			// ProcessOnClick checks IsActionEnabled again before acting on it.
			var action = interactiveAreas.FirstOrDefault(m => m.Action != null && m.Action.ActionType != ActionType.None)?.Action;

			// An empty-string key stands for "no toggle or sort"; ProcessOnClick tests for exactly
			// this value.
			var actionKey = interactiveAreas.FirstOrDefault(
				n => n.EventType == InteractiveEventTypes.Toggle || n.EventType == InteractiveEventTypes.Sorting)?.ActionKey
						?? (ActionKey)string.Empty;
			var tooltip = interactiveAreas.FirstOrDefault(o => o.Tooltip != null)?.Tooltip;
			// The tooltip label is preferred and its value is used only when the label is null or
			// empty.
			var toolTip = !string.IsNullOrEmpty(tooltip?.Label) ? tooltip.Label : tooltip?.Value;

			return new HitTestInfo(point, needsPointerCursor, toolTip, hasTooltip, action, actionKey);
		}

		/// <summary>
		/// An action takes priority over a toggle or sort key; the key is used only when the hit
		/// carried no action.
		/// </summary>
		public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
		{
			if (errorHandler == null)
				throw new ArgumentNullException(nameof(errorHandler));

			if (!(hitTest is HitTestInfo info))
				return ChangeResult.Empty;

			var action = info.GetAction();

			if (action != null)
			{
				if (!this.IsActionEnabled(action))
					return ChangeResult.Empty;

				if (action is SliceAction sliceAction)
					return OnClickSlice(sliceAction);

				if (action is ApplyParametersAction applyParametersAction)
					return OnClickApplyParameters(applyParametersAction, errorHandler);

				// Bookmark, hyperlink and drillthrough actions are converted; any other action
				// type yields a ChangeResult whose action is null.
				return new ChangeResult(
						ChangeType.Action, this.ConvertAction(action, errorHandler));
			}

			var actionKey = info.GetToggleOrSort();
			if (actionKey.ToString() != string.Empty) //Invalidate reports that support sorting or toggle
			{
				this.ApplyToggleSort(actionKey);
				return new ChangeResult(ChangeType.Relayout, null);
			}

			return ChangeResult.Empty;
		}

		private ChangeResult OnClickSlice(SliceAction sliceAction)
		{
			// Each slicer contributes one action key, and all keys are applied together as a
			// single click history followed by a relayout.
			ActionKey[] clickHistory = sliceAction.Slicers.Select(x =>
				x.GenerateActionKey()).ToArray();

			var actionModel = new InteractiveActions
			{
				ClickHistory = clickHistory
			};
			Document.ApplyInteractivity(actionModel);
			return new ChangeResult(ChangeType.Relayout, null);
		}

		/// <summary>
		/// Replays one toggle or sort click on the document; the caller returns Relayout so the
		/// pages are rebuilt.
		/// </summary>
		private void ApplyToggleSort(ActionKey actionKey)
		{
			var actionModel = new InteractiveActions
			{
				ClickHistory = new[] { actionKey }
			};
			Document.ApplyInteractivity(actionModel);
		}

		private IPageInteractivity GetInteractivity(int pageIndex)
		{
			return this._renderer.GetPage(pageIndex).Interactivity;
		}

		/// <summary>
		/// Only bookmark links can be disabled. Without a renderer or with a preview limit of 0
		/// every bookmark is enabled; otherwise the target page number must not exceed the limit,
		/// so with a limit of 3 a bookmark on page 3 passes and one on page 4 does not. Missing
		/// metadata or an unknown bookmark also disables it.
		/// </summary>
		private bool IsActionEnabled(IAction action)
		{
			if (!(action is BookmarkLinkAction bookmarkAction))
				return true;

			if (_renderer == null || _renderer.PreviewPagesLimit == 0)
				return true;

			var metadata = _renderer.ReportLayoutMetadata;
			if (metadata == null)
				return false;

			if (metadata[BookmarksMap] is IMetadataDictionary bookmarks &&
				bookmarks[bookmarkAction.Link]?.LayoutArea is ILayoutArea area)
			{
				return area.Page.PageNumber <= _renderer.PreviewPagesLimit;
			}
			return false;
		}

		private GrapeCity.Viewer.Common.Model.Interactivity.IAction ConvertAction(IAction renderingAction, IErrorHandler errorHandler)
		{
			switch (renderingAction)
			{
				case BookmarkLinkAction bookmarkLinkAction:
					return CreateBookmarkAction(bookmarkLinkAction.Link, errorHandler);
				case HyperLinkAction hyperlink:
					return new HyperlinkAction(hyperlink.Link);
				case DrillthroughAction drillthroughAction:
					return CreateDrillthroughAction(drillthroughAction, errorHandler);
			}
			return null;
		}

		private BookmarkAction CreateBookmarkAction(string bookmarkLink, IErrorHandler errorHandler)
		{
			var metadata = _renderer?.ReportLayoutMetadata;
			// Without layout metadata the bookmark cannot be resolved and null is returned without
			// a warning.
			if (metadata == null)
				return null;

			if (metadata[BookmarksMap] is IMetadataDictionary bookmarks)
			{
				var bookmark = bookmarks[bookmarkLink];
				if (bookmark != null && bookmark.LayoutArea != null)
				{
					int pageIndex = bookmark.LayoutArea.Page.PageNumber - 1;

					// Bookmarks on pages past the preview limit produce no action. The page number
					// is 1-based and pageIndex is 0-based, so with a limit of 3 only indices 0 to
					// 2 pass. When the limit is 0 or there is no renderer, no page is cut off.
					// No warning is raised in this case.
					if (this._renderer != null && this._renderer.PreviewPagesLimit > 0 &&
						pageIndex >= this._renderer.PreviewPagesLimit)
					{
						return null;
					}

					var inherited = new Rect(
						bookmark.LayoutArea.Left,
						bookmark.LayoutArea.Top,
						bookmark.LayoutArea.Width,
						bookmark.LayoutArea.Height);

					// The layout area is scaled by 1/1440 into viewer units, so a Left of 2880
					// becomes 2.0.
					var converted = inherited.Scale(1.0 / 1440);
					return new BookmarkAction(pageIndex, converted);
				}
			}

			// Reached when the bookmark dictionary is missing or has no entry with a layout area;
			// the user gets a warning and no action is taken.
			var errorMessage = GetBookmarkNotFoundErrorMessage(bookmarkLink);
			errorHandler.HandleError(
				new ErrorInfo(ErrorInfo.Level.Warning, errorMessage));
			return null;
		}

		/// <summary>
		/// Options are processed in order and the first error stops processing, but parameters
		/// already changed by earlier options keep their new values. Hidden parameters are updated
		/// but left out of the returned list, which holds only the visible parameters that changed.
		/// </summary>
		private ChangeResult OnClickApplyParameters(ApplyParametersAction action, IErrorHandler errorHandler)
		{
			ChangeResult Error(string message, params object[] arguments)
			{
				var m = string.Format(message, arguments);
				errorHandler.HandleError(
					new ErrorInfo(ErrorInfo.Level.Warning, m, m));
				return ChangeResult.Empty;
			}

			var parameters = new List<IParameter>();
			foreach (var option in action.Parameters)
			{
				// A null name and an empty name are reported with different wording in the same
				// invalid-parameter message.
				if (option.Name == null)
					return Error(string.Format(Viewer.Common.Properties.Resources.InvalidParameter, "null"));
				if (option.Name == string.Empty)
					return Error(string.Format(Viewer.Common.Properties.Resources.InvalidParameter, @""""""));

				var parameter = Document.Parameters[option.Name];
				if (parameter == null)
					return Error(string.Format(Viewer.Common.Properties.Resources.ParameterNotFoundError, option.Name));

				switch (option.Type)
				{
					case ApplyParameterType.Set:
						if (parameter.MultiValue)
						{
							// For a multi-value parameter the value is always stored as an array,
							// even when a single item was supplied.
							parameter.CurrentValue = MakeMultuValuesInArray(option.Value);
						}
						else parameter.CurrentValue = option.Value;

						if (!parameter.Hidden)
						{
							parameters.Add(new ReportParameter(option.Name, GetValues(parameter).ToList()));
						}
						break;

					case ApplyParameterType.Reset:
						// Reset restores the default values; a multi-value parameter with no
						// defaults becomes null, and a single-value one takes the first default or
						// null.
						var value = parameter.DefaultValues?.OfType<ParameterValue>().Select(x => x.Value).ToArray();

						parameter.CurrentValue = parameter.MultiValue ? (value != null && value.Length > 0 ? value : null) : value?.FirstOrDefault();

						if (!parameter.Hidden)
						{
							parameters.Add(new ReportParameter(option.Name, GetValues(parameter).ToList()));
						}
						break;

					case ApplyParameterType.Toggle:
						// Toggle only affects multi-value parameters; for a single-value parameter
						// the option is ignored without an error.
						if (parameter.MultiValue == true)
						{
							try
							{
								// With no current value the option starts a new array; otherwise
								// the item is removed if present and appended if absent.
								parameter.CurrentValue = parameter.CurrentValue == null ?
									MakeMultuValuesInArray(option.Value) :
									ToggleItemInArray(parameter.ValuesArray, option.Value);
								if (!parameter.Hidden)
								{
									parameters.Add(new ReportParameter(option.Name, GetValues(parameter).ToList()));
								}
							}
							catch (FormatException)
							{
								// A FormatException raised while toggling stops processing with a
								// format warning.
								return Error(Viewer.Common.Properties.Resources.Toggle_parameter_format_error);
							}
						}
						break;

				}
			}

			return new ChangeResult(ChangeType.Relayout, new GrapeCity.Viewer.Common.Model.Interactivity.ApplyParametersAction(parameters));
		}

		/// <summary>
		/// Gets values of a parameter
		/// </summary>
		/// <param name="parameter">Parameter</param>
		/// <returns>A collection of values</returns>
		private static IEnumerable<object> GetValues(Parameter parameter)
		{
			foreach (var value in parameter.Values)
			{
				yield return value.Value;
			}
		}

		/// <summary>
		/// With T as object, a value that is an IEnumerable of objects, such as an object array, is
		/// copied into a new array, while anything else, including a string, becomes a one-element
		/// array.
		/// </summary>
		private static T[] MakeMultuValuesInArray<T>(T value)
		{
			if (value is IEnumerable<T> enumerable)
				return enumerable.ToArray();

			return new[] {value};
		}

		/// <summary>
		/// Items are compared by their Variant form rather than by reference. Toggling "b" in [a,
		/// b, c] gives [a, c], and toggling "d" gives [a, b, c, d]; a null array gives [item].
		/// </summary>
		private static T[] ToggleItemInArray<T>(T[] array, T item)
		{
			if (array == null)
				return new T[] {item};

			var varItem = Variant.FromObject(item);
			var index = Array.FindIndex(array, obj => Variant.FromObject(obj) == varItem);
			return index < 0 ? AddItem(array, item) : RemoveItemAt(array, index);
		}
		/// <summary>
		/// The index must lie within the array. For length 4 and index 1, one item is copied from
		/// the front, then two items from index 2 land at index 1.
		/// </summary>
		public static T[] RemoveItemAt<T>(T[] array, int index)
		{
			var newArray = new T[array.Length - 1];
			if (index > 0)
				Array.Copy(array, 0, newArray, 0, index);
			if (index < array.Length - 1)
				Array.Copy(array, index + 1, newArray, index, array.Length - index - 1);
			return newArray;
		}

		/// <summary>
		/// Returns a new array one longer with the item placed last; the input array is left
		/// unchanged.
		/// </summary>
		public static T[] AddItem<T>(T[] array, T item)
		{
			var newArray = new T[array.Length + 1];
			Array.Copy(array, newArray, array.Length);
			newArray[array.Length] = item;
			return newArray;
		}

		private GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction CreateDrillthroughAction(DrillthroughAction drillthrough, IErrorHandler errorHandler)
		{
			var pageDocument = GetDrillThroughPageDocument(drillthrough, errorHandler);

			if (pageDocument == null)
				return null;

			try
			{
				// For each parameter of the target report, the first drillthrough parameter with
				// the same case-sensitive name and a non-null value sets it, and any later match
				// is ignored.
				for (int i = 0; i < pageDocument.Parameters.Count; i++)
				{
					Parameter parameter = pageDocument.Parameters[i];
					foreach (var dtParameter in drillthrough.Parameters)
					{
						if (parameter.Name.Equals(dtParameter.Name, StringComparison.Ordinal) && dtParameter.Value != null)
						{
							if (dtParameter.Value is Array)
							{
								var array = (object[])dtParameter.Value;
								// An empty array leaves the existing values in place; a non-empty
								// array replaces them, one ParameterValue per element.
								if (array.Length != 0)
									parameter.Values.Clear();
								foreach (var val in array)
								{
									parameter.Values.Add(new ParameterValue { Value = val });
								}
							}
							else
							{
								parameter.CurrentValue = dtParameter.Value;
							}
							break;
						}
					}
				}

				// The target report is opened with a read-only resource workspace and set up with
				// this model's document before being handed to the viewer.
				var rdlReport = new RdlReport(pageDocument, isReadOnlyResourceWorkspace: true);
				rdlReport.Document.InitializeReportHandlers(Document);
				return new GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction(rdlReport);
			}
			catch (Exception ex)
			{
				errorHandler.HandleError(RdlxDocumentModelException.DrillthroughReportParametersFailed(ex));
				return null;
			}
		}

		/// <summary>
		/// Load failures are reported to the error handler as "not found or failed" and give null,
		/// which CreateDrillthroughAction turns into no action.
		/// </summary>
		internal virtual PageDocument GetDrillThroughPageDocument(DrillthroughAction drillthrough, IErrorHandler errorHandler)
		{
			try
			{
				return LoadReportFromFile(drillthrough.ReportName, Document.PageReport.ResourceLocator, Document.PageReport.ConfigurationProvider);
			}
			catch (Exception ex)
			{
				errorHandler.HandleError(RdlxDocumentModelException.DrillthroughReportNotFoundOrFailed(drillthrough, ex));
				return null;
			}
		}

		public string GetTooltipText(HitTestInfoBase hitTest)
		{
			// Returns null for a hit that did not come from this model's HitTest.
			return (hitTest as HitTestInfo)?.GetTooltip();
		}

		private static string GetBookmarkNotFoundErrorMessage(string bookmarkLink)
		{
			return string.Format(GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.Error_BookmarkNotFound, bookmarkLink);
		}

		/// <summary>
		/// A shared page with no items; because it has no items, GetItem always throws.
		/// </summary>
		private class EmptyPage : DocumentModel.IPage
		{
			private static readonly DocumentModel.IPageItem[] EmptyArray = new DocumentModel.IPageItem[0];
			public static readonly EmptyPage Instance = new EmptyPage();

			private EmptyPage()
			{
			}

			public DocumentModel.PaperInfo PaperInfo => DocumentModel.PaperInfo.Empty;

			public IList<DocumentModel.IPageItem> GetItems()
			{
				return EmptyArray;
			}

			public DocumentModel.IPageItem GetItem(int itemIndex)
			{
				throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// Carries a HitTest result over to ProcessOnClick and GetTooltipText. AcceptsEvents holds
		/// the pointer-cursor decision, and the key is empty when no toggle or sort area was hit.
		/// </summary>
		internal class HitTestInfo : HitTestInfoBase
		{
			private readonly IAction _action;
			private readonly ActionKey _actionKey;

			private readonly string _toolTip;
			public HitTestInfo(PointF point, bool acceptsEvents, string toolTip, bool showTooltip, IAction action, ActionKey actionKey)
			{
				_action = action;
				_actionKey = actionKey;

				this._toolTip = toolTip;

				this.Point = point;
				this.ShowTooltip = showTooltip;
				this.AcceptsEvents = acceptsEvents;
			}


			public PointF Point { get; private set; }

			public IAction GetAction()
			{
				return _action;
			}

			public ActionKey GetToggleOrSort()
			{
				return _actionKey;
			}

			public string GetTooltip()
			{
				return this._toolTip;
			}
		}

		/// <summary>
		/// Builds the exceptions that are passed to the error handler; they are not thrown.
		/// </summary>
		private class RdlxDocumentModelException
		{
			public static Exception DrillthroughReportParametersFailed(Exception inner)
			{
				return new Exception(Viewer.Common.Properties.Resources.DrillthroughReportParametersFailed, inner);
			}
			public static Exception DrillthroughReportNotFoundOrFailed(IDrillthrough drillthrough, Exception inner)
			{
				return new Exception(string.Format(Viewer.Common.Properties.Resources.DrillthroughReportNotFoundOrFailed, drillthrough.ReportName), inner);
			}

			public static Exception DrillthroughReportNotFoundOrFailed(DrillthroughAction drillthrough, Exception inner)
			{
				return new Exception(string.Format(Viewer.Common.Properties.Resources.DrillthroughReportNotFoundOrFailed, drillthrough.ReportName), inner);
			}
		}
	}
}

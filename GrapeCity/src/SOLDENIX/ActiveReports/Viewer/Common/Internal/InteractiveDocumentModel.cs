/*
 * Wraps a report document and an optional rendering extension as a viewer document model that
 * serves pages, answers hit tests and turns clicks into viewer changes. HitTest scales the point
 * by 1440, collects the page's interactive areas and packs them into an InteractiveHitTestInfo.
 * ProcessOnClick later takes that object and dispatches on it. Slicer, toggle and sort clicks
 * write a click history into the document and request a relayout, parameter actions edit the
 * document's parameters, and bookmark, hyperlink and drillthrough actions become viewer actions.
 * Bookmark targets beyond the renderer's preview page limit are disabled, and hit testing stays
 * empty until SetInteractiveOn is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using ApplyParametersAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParametersAction;
using DrillthroughAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DrillthroughAction;
using IAction = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction;
using ReportParameter = GrapeCity.ActiveReports.Viewer.Win.ReportParameter;
using Size = GrapeCity.Viewer.Common.Size;
using ChangeResult = GrapeCity.Viewer.Common.Model.Interactivity.ChangeResult;
using ChangeType = GrapeCity.Viewer.Common.Model.Interactivity.ChangeType;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    using Resources = GrapeCity.ActiveReports.Viewer.Common.Properties.Resources;

    /// <summary>
    /// Document model.
    /// </summary>
    /// <seealso cref="T:GrapeCity.Viewer.Common.Model.BaseDocumentModelImpl" />
    /// <seealso cref="T:GrapeCity.Viewer.Common.Model.Interactivity.IInteractiveDocument" />
    /// <seealso cref="T:GrapeCity.ActiveReports.Viewer.Common.Internal.IRendererHost" />
    [DocumentRenderer(typeof(GrapeCity.ActiveReports.Viewer.Common.Rdlx.RdlxDocumentRenderer.Factory))]
    internal class InteractiveDocumentModel : BaseDocumentModelImpl, IInteractiveDocument, IDisposable, IRendererHost
    {
        /// <summary>
        /// May be null; GetPage, hit testing and bookmark resolution each check for that and fall
        /// back to empty pages, empty hits or null actions.
        /// </summary>
        private readonly IReportRenderingExtension _renderer;
        /// <summary>
        /// Created on first read of AnnotationsDocument and released by Dispose.
        /// </summary>
        private DocumentAdapter _externalAnnotationsDocument;
        /// <summary>
        /// Key under which the layout tree's metadata dictionary holds the nested dictionary that
        /// maps bookmark links to their layout areas.
        /// </summary>
        private const string BookmarksMap = ".Bookmarks";
        /// <summary>
        /// Starts false, so HitTest returns empty results until SetInteractiveOn sets it.
        /// </summary>
        private bool _isInteractiveOn;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Viewer.Common.Internal.InteractiveDocumentModel" /> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">document</exception>
        public InteractiveDocumentModel(PageDocument document, IReportRenderingExtension renderer, List<ActionKey> clickHistory = null)
        {
            // Only the document is required; a null renderer is accepted and makes every page
            // empty.
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            Document = document;
            _renderer = renderer;
        }
        
        /// <summary>
        /// The report document that parameter edits and click histories are applied to; its
        /// resource locator and configuration are reused for drillthrough targets.
        /// </summary>
        internal PageDocument Document { get; private set; }

        public override Size PaperSize => Size.Empty;

        /// <summary>
        /// Returns the shared empty page when there is no renderer or the index is outside
        /// 0..PageCount-1, so with 3 pages an index of 3 or -1 yields the empty page. Otherwise it
        /// builds a new PageAdapter around the renderer's page on every call.
        /// </summary>
        public override IPage GetPage(int pageIndex)
        {
            if (_renderer == null)
            {
                return EmptyPage2.Instance;
            }
            if (pageIndex < 0 || pageIndex >= this.PageCount)
                return EmptyPage2.Instance;

            return  new PageAdapter(_renderer.GetPage(pageIndex));
        }

        /// <summary>
        /// Tries three paths in order and keeps the first that exists: the name as given, then the
        /// name with an rdl extension, then with an rdlx extension, the last two combined with the
        /// base URI's local path. When BaseUri is null, all three candidates are the bare name.
        /// </summary>
        private static PageDocument LoadReportFromFile(string reportName, ResourceLocator resourceLocator, GrapeCity.ActiveReports.Configuration.IConfigurationProvider configurationProvider)
        {
            // Check if the file exists using the srongly typied exetnsion.
            string strFullPath = new string[] { null, @"rdl", @"rdlx" }
                .Select(ext => ext == null || resourceLocator.BaseUri == null ?
                    reportName : Path.Combine(resourceLocator.BaseUri.LocalPath, Path.ChangeExtension(reportName, ext)))
                .FirstOrDefault(File.Exists);

            PageReport pageReport = null;

            // No file was found, so the resource locator is asked for the report. A missing or
            // zero-length stream counts as not found and raises FileNotFoundException.
            if (string.IsNullOrEmpty(strFullPath))
            {
                if (resourceLocator == null)
                    throw new FileNotFoundException(reportName);
                var resource = resourceLocator.GetResource(new ResourceInfo(reportName, ResourceType.Report));
                if (resource.Value == null || resource.Value.Length == 0)
                    throw new FileNotFoundException(reportName);
                pageReport = new PageReport(new StreamReader(resource.Value));
            }
            else
                pageReport = new PageReport(new FileInfo(strFullPath));
            // The loaded report gets the same locator and configuration provider it was found
            // with, so resources it refers to are resolved the same way.
            pageReport.ResourceLocator = resourceLocator;
            pageReport.ConfigurationProvider = configurationProvider;

            var report = new PageDocument(pageReport);
            return report;
        }

        /// <summary>
        /// Gets the annotations document.
        /// </summary>
        /// <value>
        /// The annotations document.
        /// </value>
        public override DocumentModel AnnotationsDocument
        {
            // Builds the adapter over this model once and hands back its Document on every later
            // read.
            get
            {
                if (_externalAnnotationsDocument == null)
                {
                    _externalAnnotationsDocument = new DocumentAdapter(this);
                }
                return _externalAnnotationsDocument.Document;
            }
        }

        IReportRenderingExtension IRendererHost.Renderer => _renderer;

        #region IDispose

        /// <summary>
        /// Releases only the annotations adapter, not the wrapped document or the renderer.
        /// Clearing the field means a later AnnotationsDocument read builds a fresh adapter.
        /// </summary>
        public void Dispose()
        {
            if (_externalAnnotationsDocument != null)
            {
                _externalAnnotationsDocument.Dispose();
                _externalAnnotationsDocument = null;
            }
        }

        #endregion IDispose

        #region IInteractiveDocument

        /// <summary>
        /// A one-way switch; nothing in this class turns interactivity off again.
        /// </summary>
        public void SetInteractiveOn()
        {
            _isInteractiveOn = true;
        }

        /// <summary>
        /// Gives an empty result when the page has no interactivity provider, when interactivity is
        /// still off, or when no hit area passes IsActionEnabled. An area with a null action counts
        /// as enabled, so toggle and sort areas get through.
        /// </summary>
        public HitTestInfoBase HitTest(int pageIndex, float x, float y)
        {
            IInteractivityProvider interactivity = GetInteractivity(pageIndex);
            if (interactivity == null || !this._isInteractiveOn)
            {
                return HitTestInfoBase.Empty;
            }

            // Coordinates are multiplied by 1440 before hit testing, and CreateBookmarkAction
            // divides bookmark rectangles by 1440 on the way back.
            var pt = new PointF(x * 1440f, y * 1440f);
            var actions = interactivity.HitTest(pt).ToList();
            if (!actions.Any(a => IsActionEnabled(a.Action)))
            {
                return HitTestInfoBase.Empty;
            }

            return new InteractiveHitTestInfo(actions, pt);
        }

        /// <summary>
        /// The error handler is required even for clicks that never report anything. A
        /// non-interactive hit-test object always yields an empty change.
        /// </summary>
        public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
        {
            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            if (hitTest is InteractiveHitTestInfo interactiveHitTestInfo)
            {
                // A real action takes precedence over any toggle or sort area found under the same
                // point.
                var action = interactiveHitTestInfo.GetAction();
                if (action != null)
                {
                    if (!IsActionEnabled(action))
                    {
                        return ChangeResult.Empty;
                    }
                    switch (action)
                    {
                        case SliceAction sliceAction:
                            return OnClickSlice(sliceAction);
                        case ApplyParametersAction applyParametersAction:
                            return OnClickApplyParameters(applyParametersAction, errorHandler);
                        default:
                            // Bookmark, hyperlink and drillthrough actions are converted here.
                            // ConvertAction returns null for failures and for other action types,
                            // and that null is still wrapped in an Action change.
                            return new ChangeResult(ChangeType.Action, ConvertAction(action, errorHandler));
                    }
                }

                // InteractiveHitTestInfo stores an empty-string key when no toggle or sort area
                // was hit, so comparing the text against empty is how "nothing to apply" is
                // detected.
                var actionKey = interactiveHitTestInfo.GetToggleOrSort();
                if (actionKey.ToString() != string.Empty)
                {
                    ApplyToggleSort(actionKey);
                    return new ChangeResult(ChangeType.Relayout, null);
                }
                return ChangeResult.Empty;
            }
            return ChangeResult.Empty;
        }
        #endregion IInteractiveDocument

        #region processing of clicks

        /// <summary>
        /// The keys of all slicers form the click history of a single ApplyInteractivity call, and
        /// a relayout is requested afterward.
        /// </summary>
        private ChangeResult OnClickSlice(SliceAction sliceAction)
        {
            var history = sliceAction.Slicers.Select(x => x.GenerateActionKey()).ToArray();
            this.Document.ApplyInteractivity(new InteractiveActions
            {
                ClickHistory = history
            });
            return new ChangeResult(ChangeType.Relayout, null);
        }

        /// <summary>
        /// Applies one toggle or sort key as a one-entry click history; ProcessOnClick then
        /// requests the relayout.
        /// </summary>
        private void ApplyToggleSort(ActionKey actionKey)
        {
            this.Document.ApplyInteractivity(new InteractiveActions
            {
                ClickHistory = new ActionKey[]
                {
                    actionKey
                }
            });
        }

        private IInteractivityProvider GetInteractivity(int pageIndex)
        {
            // Without a renderer there is no interactivity, and HitTest returns an empty result.
            return this._renderer?.GetPage(pageIndex).Interactivity;
        }

        /// <summary>
        /// Only bookmark links can be disabled. With no renderer or a preview limit of 0 every
        /// bookmark is allowed. Otherwise the target's 1-based page number must not exceed the
        /// limit: with a limit of 5, a bookmark on page 5 is enabled and one on page 6 is not. A
        /// missing layout tree, metadata, bookmark entry or layout area also disables it.
        /// </summary>
        private bool IsActionEnabled(IAction action)
        {
            if (!(action is BookmarkLinkAction bookmarkLink))
            {
                return true;
            }

            if (_renderer == null || _renderer.PreviewPagesLimit == 0)
            {
                return true;
            }

            var report = _renderer.LayoutTree;
            if (report == null)
            {
                return false;
            }
            if (report.MetadataDictionary == null)
            {
                return false;
            }

            
#pragma warning disable CS0618 // Type or member is obsolete
            if (report.MetadataDictionary[BookmarksMap] is IMetadataDictionary bookmarks && bookmarks[bookmarkLink.Link]?.LayoutArea is {} layout)
#pragma warning restore CS0618 // Type or member is obsolete
            {
                return layout.Page.PageNumber <= _renderer.PreviewPagesLimit;
            }

            return false;
        }

        /// <summary>
        /// Maps rendering actions to viewer actions; any type other than bookmark link, hyperlink
        /// or drillthrough gives null.
        /// </summary>
        private GrapeCity.Viewer.Common.Model.Interactivity.IAction ConvertAction(IAction renderingAction, IErrorHandler errorHandler)
        {
            switch (renderingAction)
            {
                case BookmarkLinkAction bookmarkLinkAction:
                    return CreateBookmarkAction(bookmarkLinkAction.Link, errorHandler);
                case HyperLinkAction hyperLinkAction:
                    return new HyperlinkAction(hyperLinkAction.Link);
                case DrillthroughAction drillthroughAction:
                    return CreateDrillthroughAction(drillthroughAction, errorHandler);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null with no warning when there is no layout tree or metadata, or when the
        /// target lies past the preview limit. It logs a warning only when the bookmark map or
        /// entry is missing.
        /// </summary>
        private BookmarkAction CreateBookmarkAction(string bookmarkLink, IErrorHandler errorHandler)
        {
            var report = this._renderer?.LayoutTree;
            if (report == null)
            {
                return null;
            }

            if (report.MetadataDictionary == null)
            {
                return null;
            }

            if (report.MetadataDictionary[BookmarksMap] is IMetadataDictionary bookmarks)
            {
                var entry = bookmarks[bookmarkLink];

                if (entry != null && entry.LayoutArea is { } layoutArea)
                {
                    // The page number is 1-based and the viewer index 0-based. With a limit of 5,
                    // page number 6 gives index 5, which is cut off, in line with IsActionEnabled.
                    int pageIndex = layoutArea.Page.PageNumber - 1;
                    // With a null renderer, or a limit of 0, no page is cut off.
                    if (this._renderer != null && this._renderer.PreviewPagesLimit > 0 &&
                        pageIndex >= this._renderer.PreviewPagesLimit)
                    {
                        return null;
                    }

                    var rect = new Rect(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
                    // The rectangle is divided by 1440, reversing the scaling HitTest applies to
                    // click points.
                    return new BookmarkAction(pageIndex, rect.Scale(1.0 / 1440.0));
                }
            }
            
            // Reached when the bookmark map is missing, the link has no entry, or the entry has no
            // layout area.
            string logMessage = GetBookmarkNotFoundErrorMessage(bookmarkLink);
            errorHandler.HandleError(new ErrorInfo(ErrorInfo.Level.Warning, logMessage));
            return null;
        }

        /// <summary>
        /// Handles entries in order and stops at the first null or empty name or unknown parameter,
        /// logging a warning and returning an empty change. Values already changed for earlier
        /// entries stay changed. Only non-hidden parameters are reported in the resulting Relayout
        /// change.
        /// </summary>
        private ChangeResult OnClickApplyParameters(ApplyParametersAction action, IErrorHandler errorHandler)
        {
            List<IParameter> parameters = [];
            foreach (var actionValue in action.Parameters)
            {
                if (actionValue.Name == null)
                {
                    return LogErrorMessageReturnEmpty(string.Format(Resources.InvalidParameter, "null"));
                }
                if (actionValue.Name == string.Empty)
                {
                    return LogErrorMessageReturnEmpty(string.Format(Resources.InvalidParameter, "\"\""));
                }

                var parameterName = actionValue.Name;
                var reportParameter = Document.Parameters[parameterName];
                if (reportParameter == null)
                {
                    return LogErrorMessageReturnEmpty(string.Format(Resources.ParameterNotFoundError, parameterName));
                }

                switch (actionValue.Type)
                {
                    case ApplyParameterType.Set:
                        // A multi-value parameter receives an array: an enumerable of the same
                        // element type is copied, and any other value becomes a one-element array.
                        reportParameter.CurrentValue = reportParameter.MultiValue ? MakeMultiValuesInArray(actionValue.Value) : actionValue.Value;
                        if (!reportParameter.Hidden)
                        {
                            parameters.Add(new GrapeCity.ActiveReports.Viewer.Win.ReportParameter(parameterName, GetValues(reportParameter).ToList()));
                        }
                        break;
                    case ApplyParameterType.Reset:
#pragma warning disable KCR001
                        // Default values are reduced to their raw values. A multi-value parameter
                        // takes all of them, or null when there are none, and a single-value
                        // parameter takes the first one or null.
                        object[] dv = reportParameter.DefaultValues?.OfType<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>().Select(x => x.Value).ToArray();
#pragma warning restore KCR001
                        reportParameter.CurrentValue = reportParameter.MultiValue ?
                            (dv is {Length: > 0} ? dv : null) :
                            dv?.FirstOrDefault();
                        if (!reportParameter.Hidden)
                        {
                            parameters.Add(new GrapeCity.ActiveReports.Viewer.Win.ReportParameter(parameterName, GetValues(reportParameter).ToList()));
                        }
                        break;
                    // Toggle only affects multi-value parameters; on a single-value parameter it
                    // does nothing and the parameter is not reported. A null current value starts
                    // a new array from the action value; otherwise the value is added if absent or
                    // removed if present.
                    case ApplyParameterType.Toggle:
                        if (reportParameter.MultiValue)
                        {
                            try
                            {
                                reportParameter.CurrentValue = reportParameter.CurrentValue == null ?
                                    MakeMultiValuesInArray(actionValue.Value) :
                                    ToggleItemInArray(reportParameter.ValuesArray, actionValue.Value);
                                if (!reportParameter.Hidden)
                                {
                                    parameters.Add(new GrapeCity.ActiveReports.Viewer.Win.ReportParameter(parameterName, GetValues(reportParameter).ToList()));
                                }
                            }
                            catch (FormatException)
                            {
                                // A FormatException raised while toggling ends processing with a
                                // warning and no relayout.
                                return LogErrorMessageReturnEmpty(Resources.Toggle_parameter_format_error);
                            }
                        }
                        break;
                }
            }

            return new ChangeResult(ChangeType.Relayout, new GrapeCity.Viewer.Common.Model.Interactivity.ApplyParametersAction(parameters));

            // Reports the text as a warning, using it for both message fields, and returns an
            // empty change so the caller performs no relayout.
            ChangeResult LogErrorMessageReturnEmpty(string message, params object[] arguments)
            {
                string msg = string.Format(message, arguments);
                errorHandler.HandleError(new ErrorInfo(ErrorInfo.Level.Warning, msg, msg));
                return ChangeResult.Empty;
            }
        }
        
        /// <summary>
        /// Yields the raw Value of each ParameterValue lazily, in the parameter's own order.
        /// </summary>
        private static IEnumerable<object> GetValues(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter parameter)
        {
            foreach (GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue parameterValue in parameter.Values)
            {
                yield return parameterValue.Value;
            }
        }

        /// <summary>
        /// Copies an enumerable of T into a new array; any other value, including null, becomes a
        /// one-element array.
        /// </summary>
        private static T[] MakeMultiValuesInArray<T>(T value)
        {
            if (value is IEnumerable<T> values)
            {
                return values.ToArray();
            }
            return [value];
        }

        /// <summary>
        /// Matches items through Variant.FromObject equality rather than reference or Equals. With
        /// [a, b, c], toggling b gives [a, c] and toggling d gives [a, b, c, d]; only the first
        /// match is removed.
        /// </summary>
        private static T[] ToggleItemInArray<T>(T[] array, T item)
        {
            if (array == null)
            {
                return [item];
            }
            var varItem = GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(item);
            int index = Array.FindIndex(array, obj => GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(obj) == varItem);
            return index < 0 ? AddItem(array, item) : RemoveItemAt(array, index);
        }

        /// <summary>
        /// Builds a new array one shorter, copying the parts before and after the index. For length
        /// 4 and index 1, it copies 1 item and then 2 items from position 2 into position 1. The
        /// index must lie within the array.
        /// </summary>
        public static T[] RemoveItemAt<T>(T[] array, int index)
        {
            var resultArray = new T[array.Length - 1];
            if (index > 0)
            {
                Array.Copy(array, 0, resultArray, 0, index);
            }
            if (index < array.Length - 1)
            {
                Array.Copy(array, index + 1, resultArray, index, array.Length - index - 1);
            }

            return resultArray;
        }

        /// <summary>
        /// Returns a new array one longer with the item appended last; the input array is left
        /// unchanged.
        /// </summary>
        public static T[] AddItem<T>(T[] array, T item)
        {
            var resultArray = new T[array.Length + 1];
            Array.Copy(array, resultArray, array.Length);
            resultArray[array.Length] = item;
            return resultArray;
        }
        
        /// <summary>
        /// A single shared page with no items that stands in for missing or out-of-range pages. Its
        /// GetItem always throws because there is nothing to index.
        /// </summary>
        private class EmptyPage2 : DocumentModel.IPage
        {
            public PaperInfo PaperInfo => PaperInfo.Empty;

            private static readonly IPageItem[] EmptyArray = new IPageItem[0];

            public IList<IPageItem> GetItems()
            {
                return EmptyArray;
            }

            public IPageItem GetItem(int itemIndex)
            {
                throw new IndexOutOfRangeException();
            }

            public static readonly EmptyPage2 Instance = new EmptyPage2();

            private EmptyPage2()
            {
            }
        }

        /// <summary>
        /// Condenses the hit areas into one result. It accepts events when any area has a non-None
        /// action or is a toggle or sort area, keeps the first such action and the first toggle or
        /// sort key, and takes the tooltip from the first area that has one, preferring its label
        /// over its value.
        /// </summary>
        internal class InteractiveHitTestInfo : HitTestInfoBase
        {
            public InteractiveHitTestInfo(List<InteractiveArea> actions, PointF point)
            {
                AcceptsEvents = actions.Any(x => (x.Action != null && x.Action.ActionType != ActionType.None) || x.EventType == InteractiveEventTypes.Toggle || x.EventType == InteractiveEventTypes.Sorting);
                Point = point;
                ShowTooltip = actions.Any(x => x.Tooltip != null);
                _action = actions.FirstOrDefault(x => x.Action != null && x.Action.ActionType != ActionType.None)?.Action;
                // When no toggle or sort area is present, the key becomes the empty string, which
                // ProcessOnClick treats as nothing to apply.
                _actionKey = actions.FirstOrDefault(x => x.EventType == InteractiveEventTypes.Toggle || x.EventType == InteractiveEventTypes.Sorting)?.ActionKey ?? (ActionKey)string.Empty;
                Tooltip toolTip = actions.FirstOrDefault(x => x.Tooltip != null)?.Tooltip;
                if (toolTip != null)
                {
                    _toolTip = !string.IsNullOrEmpty(toolTip.Label) ? toolTip.Label : toolTip.Value;
                }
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
                return _toolTip;
            }

            private readonly IAction _action;
            private readonly ActionKey _actionKey;
            private readonly string _toolTip;
        }

        /// <summary>
        /// Wraps failures in a plain Exception that carries a formatted resource message and keeps
        /// the original error as the inner exception.
        /// </summary>
        private static class DrillthroughExceptions
        {
            internal static Exception DrillthroughReportParametersFailed(Exception inner)
            {
                return new Exception(Resources.DrillthroughReportParametersFailed, inner);
            }

            internal static Exception DrillthroughReportNotFoundOrFailed(IDrillthrough drillthrough, Exception inner)
            {
                return new Exception(string.Format(Resources.DrillthroughReportNotFoundOrFailed, drillthrough.ReportName), inner);
            }

            internal static Exception DrillthroughReportNotFoundOrFailed(DrillthroughAction drillthrough, Exception inner)
            {
                return new Exception(string.Format(Resources.DrillthroughReportNotFoundOrFailed, drillthrough.ReportName), inner);
            }
        }

        /// <summary>
        /// Loads the target with the current report's resource locator and configuration. Any
        /// exception is passed to the error handler and turned into a null result, so callers only
        /// check for null.
        /// </summary>
        internal virtual PageDocument GetDrillThroughPageDocument(DrillthroughAction drillthrough, IErrorHandler errorHandler)
        {
            try
            {
                return LoadReportFromFile(drillthrough.ReportName, Document.PageReport.ResourceLocator, Document.PageReport.ConfigurationProvider);
            }
            catch (Exception e)
            {
                errorHandler.HandleError(DrillthroughExceptions.DrillthroughReportNotFoundOrFailed(drillthrough, e));
                return null;
            }

        }

        /// <summary>
        /// For each parameter of the target report, the first drillthrough parameter with the same
        /// name (ordinal, case-sensitive comparison) and a non-null value is applied. An array
        /// replaces the Values list, and any other value sets CurrentValue.
        /// </summary>
        private GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction CreateDrillthroughAction(DrillthroughAction drillthrough, IErrorHandler errorHandler)
        {
            var renameDocument = GetDrillThroughPageDocument(drillthrough, errorHandler);
            if (renameDocument == null)
            {
                return null;
            }


            try
            {
                for (int index = 0; index < renameDocument.Parameters.Count; index++)
                {
                    var parameter = renameDocument.Parameters[index];
                    foreach (DrillthroughParameter drillthroughParameter in drillthrough.Parameters)
                    {
                        if (parameter.Name.Equals(drillthroughParameter.Name, StringComparison.Ordinal) && drillthroughParameter.Value != null)
                        {
                            if (drillthroughParameter.Value is Array)
                            {
                                var values = (object[])drillthroughParameter.Value;
                                // The old values are cleared only when the array has items, so an
                                // empty array leaves the target's existing values in place.
                                if (values.Length != 0)
                                {
                                    parameter.Values.Clear();
                                }
                                foreach (object value in values)
                                {
                                    parameter.Values.Add(new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue
                                    {
                                        Value = value
                                    });
                                }
                            }
                            else
                            {
                                parameter.CurrentValue = drillthroughParameter.Value;
                            }

                            break;
                        }
                    }
                }
                // The wrapped document is disposed together with the model, and the current
                // document is passed to InitializeReportHandlers. Any exception from this block or
                // the parameter loop is reported and gives a null action.
                var model = new RdlReport(renameDocument, doDocumentDisposing: true);
                model.Document.InitializeReportHandlers(Document);
                return new GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction(model);
            }
            catch (Exception exception)
            {
                errorHandler.HandleError(DrillthroughExceptions.DrillthroughReportParametersFailed(exception));
                return null;
            }
        }

        /// <summary>
        /// Returns null for hit results that did not come from HitTest, and otherwise the tooltip
        /// text chosen when the hit was recorded, which may itself be null.
        /// </summary>
        public string GetTooltipText(HitTestInfoBase hitTest)
        {
            if (hitTest is InteractiveHitTestInfo interactiveHitTestInfo)
            {
                return interactiveHitTestInfo.GetTooltip();
            }
            return null;
        }

        /// <summary>
        /// Inserts the unresolved link into the resource message that CreateBookmarkAction logs as
        /// a warning.
        /// </summary>
        private static string GetBookmarkNotFoundErrorMessage(string bookmarkLink)
        {
            return string.Format(Resources.Error_BookmarkNotFound, bookmarkLink);
        }

        #endregion processing of clicks
    }
}

using System;
using System.Threading;
using MColor = GrapeCity.Viewer.Common.Model.Color;


namespace GrapeCity.Viewer.Common.Model.Interactivity
{
    /// <summary>
    /// Provides extension methods for IActionHandler.
    /// </summary>
    public static class HandlerExtensions
    {
        public static IActionHandler Null = new NullActionHandler();


        /// <summary>
        /// Creates new action handler that performs both actions in sequence until one handler accepts the action
        /// </summary>
        /// <param name="h1">First handler.</param>
        /// <param name="h2">Second handler.</param>
        public static IActionHandler Chain(this IActionHandler h1, IActionHandler h2)
        {
            return new ChainedActionHandler(h1, h2);
        }

        /// <summary>
        /// Short-circuits: _h2 runs only when _h1 returns false.
        /// </summary>
        private class ChainedActionHandler : IActionHandler
        {
            private readonly IActionHandler _h1;
            private readonly IActionHandler _h2;

            internal ChainedActionHandler(IActionHandler h1, IActionHandler h2)
            {
                if (h1 == null) throw new ArgumentNullException("h1");
                if (h2 == null) throw new ArgumentNullException("h2");
                _h1 = h1;
                _h2 = h2;
            }

            public bool ProcessAction(IAction action)
            {
                return _h1.ProcessAction(action)
                       || _h2.ProcessAction(action);
            }

            public bool Drillthrough(DrillthroughAction action)
            {
                return _h1.Drillthrough(action)
                       || _h2.Drillthrough(action);
            }
        }

        private class NullActionHandler : IActionHandler
        {
            public bool ProcessAction(IAction action)
            {
                return false;
            }

            public bool Drillthrough(DrillthroughAction action)
            {
                return false;
            }
        }
    }


    /// <summary>
    /// Provides a result of an interactive change operation
    /// </summary>
    public class ChangeResult
    {
        /// <summary>
        /// Stands for "nothing happened". Its Action is a private no-op, so Action is never null
        /// here.
        /// </summary>
        public static readonly ChangeResult Empty = new ChangeResult(ChangeType.None, new NoAction());

        /// <summary>
        /// Initializes a new change result information
        /// </summary>
        public ChangeResult(ChangeType changeType, IAction action)
        {
            ChangeType = changeType;
            Action = action;
        }

        /// <summary>
        /// Gets the type of change that happened, or None otherwise.
        /// </summary>
        public ChangeType ChangeType { get; private set; }

        /// <summary>
        /// Gets the action that was performed.
        /// </summary>
        public IAction Action { get; private set; }


        private class NoAction : IAction
        {
        }
    }

    /// <summary>
    /// Default implementation of action handling. BookmarkAction is scrolling to a bookmark area in the viewer. HyperlinkAction is passed to the hyperlink callback.
    /// </summary>
    public sealed class DefaultActionHandler : IActionHandler
    {
        private readonly ReportPaneModel _pane;
        private readonly Action<string> _openHyperlink;
        private readonly Func<IActionHandler> _rootHandler;
        private readonly ViewerModel _viewer;

        /// <summary>
        /// Initializes a new instance of this handler.
        /// </summary>
        /// <param name="viewer">The viewer model which the action was initiated in, invoking the handler.</param>
        /// <param name="pane">The report pane model which the action was initiated in, invoking the handler.</param>
        /// <param name="openHyperlink">Action (c) :: string -> Unit that is called for hyperlink actions.</param>
        /// <param name="rootHandler">Action (p) :: Unit -> IActionHandler that is called for drillthrough actions.</param>
        public DefaultActionHandler(ViewerModel viewer, ReportPaneModel pane, Action<string> openHyperlink, Func<IActionHandler> rootHandler)
        {
            if (viewer == null) throw new ArgumentNullException("viewer");
            if (pane == null) throw new ArgumentNullException("pane");
            if (openHyperlink == null) throw new ArgumentNullException("openHyperlink");

            _viewer = viewer;
            _pane = pane;
            _openHyperlink = openHyperlink;
            // With no root handler given, drillthrough is handled by this instance itself.
            _rootHandler = rootHandler ?? (() => this);
        }

        public bool ProcessAction(IAction action)
        {
            var bookmarkAction = action as BookmarkAction;
            if (bookmarkAction != null)
            {
                // Page is set before the scroll area, since the area is relative to the target
                // page.
                _pane.CurrentPageIndex = bookmarkAction.TargetPage;
                _pane.ScrollArea = bookmarkAction.TargetArea;
                return true;
            }

            var hyperlinkAction = action as HyperlinkAction;
            if (hyperlinkAction != null)
            {
                _openHyperlink(hyperlinkAction.Url);
                return true;
            }

            var drillthroughAction = action as DrillthroughAction;
            if (drillthroughAction != null)
            {
                // Goes through the root handler so that an outer chain can intercept drillthrough.
                return _rootHandler().Drillthrough(drillthroughAction);
            }

            var parametersAction = action as ApplyParametersAction;
            if (parametersAction != null)
            {
                // Parameter actions are treated as consumed but do nothing here.
                return true;
            }

            return false;
        }

        public bool Drillthrough(DrillthroughAction drillAction)
        {
            // Read before PushCurrentReport, while _viewer.Report is still the source report, so
            // that the target opens in the same galley mode.
            bool previousGalleyMode = _viewer.Report.GalleyMode;
            _viewer.PushCurrentReport();

            var report = drillAction.TargetReport;
            // The execution context is set before the report becomes current and before Run is
            // tried.
            report.SetupExecutionContext(SynchronizationContext.Current, _viewer);

            _viewer.Report = drillAction.TargetReport;
            _viewer.Report.GalleyMode = previousGalleyMode;

            // If the report cannot run yet and has parameters, the parameters pane is shown so the
            // user can supply them.
            if (report.Run.CanExecute(null))
                report.Run.Execute(null);
            else if (report.HasParameters)
            {
                _viewer.ActiveSidebarPane = SidebarTabs.Parameters;
                _viewer.IsSidebarVisible = true; // show the sidebar regardless of having auto-hide enabled
            }

            // Always reports the action as handled, even if nothing was run.
            return true;
        }
    }

    /// <summary>
    /// Defines an action that navigates to given bookmark in the report.
    /// </summary>
    public class BookmarkAction : IAction
    {
        /// <summary>
        /// Initializes navigation action.
        /// </summary>
        /// <param name="targetPage">A target page index to scroll to.</param>
        /// <param name="targetArea">A target rectangle to scroll to. This always starts at top of the target page.</param>
        public BookmarkAction(int targetPage, Rect targetArea)
        {
            TargetPage = targetPage;
            TargetArea = targetArea;
        }

        /// <summary>
        /// Gets the page that should be navigated to
        /// </summary>
        public int TargetPage { get; private set; }

        /// <summary>
        /// Gets the target rectangle on the target page
        /// </summary>
        public Rect TargetArea { get; private set; }
    }

    public abstract class HitTestInfoBase
    {
        /// <summary>
        /// Empty instance of HitTestInfo structure.
        /// </summary>
        public static readonly HitTestInfoBase Empty = new EmptyHitTestInfo();

        /// <summary>
        /// Determines whether the report object accepts events such as click.
        /// </summary>
        public bool AcceptsEvents { get; protected set; }

        /// <summary>
        /// Determines whether a tooltip is shown for the report object.
        /// </summary>
        public bool ShowTooltip { get; protected set; }

        protected HitTestInfoBase() { }

        private class EmptyHitTestInfo : HitTestInfoBase
        {
            public EmptyHitTestInfo() { }
        }
    }

    /// <summary>
    /// Defines an action that opens a URL.
    /// </summary>
    public class HyperlinkAction : IAction
    {
        /// <summary>
        /// Initializes a new action object.
        /// </summary>
        /// <param name="url">The URL for resource located by action.</param>
        public HyperlinkAction(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Gets the URL for resource located by action.
        /// </summary>
        public string Url { get; set; }
    }

    /// <summary>
    /// Defines an action that is performed when a drillthrough hyperlink is clicked.
    /// </summary>
    public class DrillthroughAction : IAction
    {
        /// <summary>
        /// Initializes a new action object.
        /// </summary>
        /// <param name="targetReport">Report to render.</param>
        public DrillthroughAction(ReportModelBase targetReport)
        {
            TargetReport = targetReport;
        }

        /// <summary>
        /// Target report to render.
        /// </summary>
        public ReportModelBase TargetReport { get; private set; }
    }

    /// <summary>
    /// Defines an action that is performed when the report parameters have changed
    /// and should be applied to the report.
    /// </summary>
    public class ApplyParametersAction : IAction
    {
        /// <summary>
        /// Initializes a new action object.
        /// </summary>
        /// <param name="parameters">The collection of report parameters to apply.</param>
        public ApplyParametersAction(System.Collections.Generic.IEnumerable<IParameter> parameters)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// Gets the collection of report parameters to apply.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IParameter> Parameters { get; }
    }
}

/*
 * Carries out report actions for one viewer and one report pane. ProcessAction checks the action's
 * type and acts on the first match. A bookmark changes the pane's page and scroll area. A
 * hyperlink goes to the supplied callback. A drillthrough is passed to the root handler. Applying
 * parameters jumps to the named bookmark if the document has one. Drillthrough swaps the viewer to
 * the target report, keeping galley mode and the execution context, then runs the report or opens
 * the Parameters sidebar.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DefaultActionHandler : IActionHandler
	{
		public DefaultActionHandler(ViewerModel viewer, ReportPaneModel pane, Action<string> openHyperlink, Func<IActionHandler> rootHandler)
		{
			if (viewer == null)
			{
				throw new ArgumentNullException("viewer");
			}
			if (pane == null)
			{
				throw new ArgumentNullException("pane");
			}
			if (openHyperlink == null)
			{
				throw new ArgumentNullException("openHyperlink");
			}
			this._viewer = viewer;
			this._pane = pane;
			this._openHyperlink = openHyperlink;
			// With no root supplied, drillthrough comes back to this handler. A caller that chains
			// handlers can pass the outer chain so every link sees the drillthrough.
			this._rootHandler = (rootHandler ?? new Func<IActionHandler>(() => this));
		}
		public bool ProcessAction(IAction action)
		{
			BookmarkAction bookmarkAction;
			HyperlinkAction hyperlinkAction;
			DrillthroughAction drillAction;
			ApplyParametersAction paramAction;
			if ((bookmarkAction = (action as BookmarkAction)) != null)
			{
				// The page is set before the scroll area, so the area applies to the target page.
				this._pane.CurrentPageIndex = bookmarkAction.TargetPage;
				this._pane.ScrollArea = bookmarkAction.TargetArea;
				return true;
			}
			if ((hyperlinkAction = (action as HyperlinkAction)) != null)
			{
				this._openHyperlink(hyperlinkAction.Url);
				return true;
			}
			if ((drillAction = (action as DrillthroughAction)) != null)
			{
				return this._rootHandler().Drillthrough(drillAction);
			}
			if ((paramAction = (action as ApplyParametersAction)) != null)
			{
				if (!string.IsNullOrEmpty(paramAction.TargetBookmark))
				{
					BookmarkAction bookmark = this._viewer.Document?.GetBookmark(paramAction.TargetBookmark);
					if (bookmark != null)
					{
						this._pane.CurrentPageIndex = bookmark.TargetPage;
						this._pane.ScrollArea = bookmark.TargetArea;
					}
				}
				// Returns true even when the bookmark is missing or the document is null, so
				// chained handlers never see this action.
				return true;
			}
			// Returning false lets a chained handler try the action.
			return false;
		}

		public bool Drillthrough(DrillthroughAction drillAction)
		{
			// Read before Report is replaced, so the drilled-to report inherits the current galley
			// mode.
			bool galleyMode = this._viewer.Report.GalleyMode;
			// Uses the current report's execution context, or the thread's current
			// SynchronizationContext when the report has none.
			SynchronizationContext context = this._viewer.Report?.ExecutionContext ?? SynchronizationContext.Current;
			// Called before Report is reassigned, so it still sees the report being left.
			this._viewer.PushCurrentReport();
			ReportModelBase targetReport = drillAction.TargetReport;
			targetReport.SetupExecutionContext(context, this._viewer);
			this._viewer.Report = drillAction.TargetReport;
			this._viewer.Report.GalleyMode = galleyMode;
			// If the report cannot run yet and has parameters, the parameters pane is shown so the
			// user can fill them in. If it has neither, nothing more happens.
			if (targetReport.Run.CanExecute(null))
			{
				targetReport.Run.Execute(null);
			}
			else if (targetReport.HasParameters)
			{
				this._viewer.ActiveSidebarPane = SidebarTabs.Parameters;
				this._viewer.IsSidebarVisible = true;
			}
			return true;
		}

		private readonly ReportPaneModel _pane;
		private readonly Action<string> _openHyperlink;
		private readonly Func<IActionHandler> _rootHandler;
		private readonly ViewerModel _viewer;
	}
}

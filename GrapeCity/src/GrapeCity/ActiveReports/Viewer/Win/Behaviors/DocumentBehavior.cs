/*
 * Handles mouse interaction with interactive report content. Each pointer position is hit-tested
 * against the current page to drive tooltips and the cursor. A mouse down on an element that
 * accepts events sets _active and captures the host. The matching mouse up asks the document to
 * process the click, then ends the press and releases the host. The click's result either repaints
 * the view, reruns the report while keeping the page, offset and history, or sends an action first
 * to the viewer's OnAction command and then to the handler chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
	internal class DocumentBehavior : BehaviorBase
	{
		private readonly BehavioralView _view;
		private readonly IActionHandler _handler;
		private readonly IBehaviorsHost _host;
		private readonly ViewerModel _viewer;
		private bool _active;
		private readonly ToolTip _toolTip = new ToolTip();
		public DocumentBehavior(BehavioralView view, IActionHandler customHandler, Action<Action<ViewerModel, ReportPaneModel>> viewerPicker, IBehaviorsHost host)
		{
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			if (viewerPicker == null)
			{
				throw new ArgumentNullException("picker");
			}
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			// The picker hands over the viewer and pane through a callback; if it never invokes
			// the callback, both stay null and are stored as null.
			ViewerModel viewer = null;
			ReportPaneModel pane = null;
			viewerPicker.Invoke(delegate(ViewerModel _v, ReportPaneModel _p)
			{
				viewer = _v;
				pane = _p;
			});
			_view = view;
			_viewer = viewer;
			_host = host;
			// Handlers are chained as custom (or the null handler), then default, then the
			// fallback that reports an error. The default handler gets a lambda rather than
			// _handler itself because the field is only assigned once this whole expression has
			// been built.
			_handler = (customHandler ?? HandlerExtensions.Null).Chain(new DefaultActionHandler(_viewer, pane, HyperlinkHandler, () => _handler)).Chain(new UnhandledActionHandler(_viewer));
		}

		/// <summary>
		/// Opens a link through the shell. A Win32Exception, such as a target with no associated
		/// program, is swallowed, so the click does nothing.
		/// </summary>
		private static void HyperlinkHandler(string url)
		{
			try
			{
				Process.Start(new ProcessStartInfo
				{
					FileName = url,
					UseShellExecute = true
				});
			}
			catch (Win32Exception)
			{
			}
		}

		public override void OnMouseMove(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			HitTestInfoBase hi = HitTest(e);
			if (hi.ShowTooltip)
			{
				string toolTipString = ((IInteractiveDocument)_viewer.Document).GetTooltipText(hi);
				// The tooltip is shown again only when its text differs from the one already
				// attached to the view.
				if (_toolTip.GetToolTip(_view) != toolTipString)
				{
					_toolTip.Show(toolTipString, _view);
				}
			}
			else
			{
				_toolTip.Hide(_view);
			}
			// A hand cursor appears over clickable elements and while a press is active. An
			// element that only has a tooltip gets an arrow. Both cases mark the event handled so
			// later behaviors leave the cursor alone.
			if (hi.AcceptsEvents || _active)
			{
				if (!e.CursorUpdated)
				{
					_view.Cursor = Cursors.Hand;
					e.CursorUpdated = true;
				}
				e.Handled = true;
			}
			else if (hi.ShowTooltip)
			{
				if (!e.CursorUpdated)
				{
					_view.Cursor = Cursors.Arrow;
				}
				e.CursorUpdated = true;
				e.Handled = true;
			}
		}

		public override void OnMouseUp(BehaviorMouseEventArgs e)
		{
			var hi = HitTest(e);
			// Acts only if this behavior's mouse down set _active. A release outside an element
			// still ends the press below.
			if (!e.Handled && _active)
			{
				if (hi.AcceptsEvents)
				{
					var cr = ChangeResult.Empty;
					var doc = (IInteractiveDocument)_viewer.Document;
					try
					{
						cr = doc.ProcessOnClick(hi, _viewer);
					}
					catch (ReportException ex)
					{
						_viewer.HandleError(ex);
					}
					catch (InvalidOperationException ex)
					{
						_viewer.HandleError(ex);
					}
					// Empty means the click changed nothing or the document threw an error that
					// was already reported.
					if (!ReferenceEquals(cr, ChangeResult.Empty))
					{
						switch (cr.ChangeType)
						{
							case ChangeType.Repaint:
								_view.Invalidate();
								break;
							case ChangeType.Relayout:
								// Page index, offset and history are captured before the document
								// is replaced, because the reload resets them.
								int? tmpCurrentPageIndex = _viewer.CurrentPane.CurrentPageIndex;
								var pageOffset = _viewer.CurrentPane.PageOffset;
								var tmpHistory = this.SaveNavigationHistory(_viewer.CurrentPane.History);
								_viewer.Document = DocumentModel.NullInstance;
								var runOptions = new RunOptions
								{
									ForceDataRefresh = cr.Action is ApplyParametersAction,
									LoadCompleteCallback = () =>
									{
										_viewer.CurrentPane.History.Clear();
										// A stack built from the page indexes [1,4,7] pops 7, 4,
										// 1, so entries are re-added in the reverse of
										// GetPageIndexes order.
										while (tmpHistory.Count > 0)
										{
											var pageIndex = tmpHistory.Pop();
											_viewer.CurrentPane.History.Add(pageIndex);
										}
										int? fixedTmpCurrentPageIndex = null;
										// Clamps the saved page to the new page count, e.g. saved
										// index 9 with 5 pages becomes 4.
										if (tmpCurrentPageIndex.HasValue && _viewer.Document.PageCount != null) fixedTmpCurrentPageIndex = Math.Min(tmpCurrentPageIndex.Value, _viewer.Document.PageCount.Value - 1);
										// The saved page is applied only while the reloaded pane
										// reports page 0.
										if (fixedTmpCurrentPageIndex != 0 && _viewer.CurrentPane.CurrentPageIndex == 0)
											_viewer.CurrentPane.CurrentPageIndex = fixedTmpCurrentPageIndex;
										_viewer.CurrentPane.PageOffset = pageOffset;

										// An ApplyParametersAction is sent on only after the data
										// has reloaded.
										if (cr.Action is ApplyParametersAction)
										{
											OnAction(e.Button, cr.Action);
										}
									}
								};
								var reportRun = _viewer.Report.Run;
								var reportCancel = _viewer.Report.Cancel;
								// If a run can't start with these options but one can be
								// cancelled, the current run is cancelled first and the start is
								// tried again.
								if (!reportRun.CanExecute(runOptions) && reportCancel.CanExecute(null))
								{
									reportCancel.Execute(null);
								}
								if (reportRun.CanExecute(runOptions))
								{
									reportRun.Execute(runOptions);
								}
								break;
							case ChangeType.Action:
								OnAction(e.Button, cr.Action);
								break;
						}
					}
				}
				e.Handled = true;
				_active = false;
				_view.DisableActionOnInertiaStopping = false;
				_host.Release(this);
			}
		}

		public Stack<int> SaveNavigationHistory(HistoryService history)
		{
			return new Stack<int>(history.GetPageIndexes());
		}

		/// <summary>
		/// Skips the event when any behavior already holds the capture; IsCaptured(null) asks about
		/// every behavior.
		/// </summary>
		public override void OnMouseDown(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			if (_host.IsCaptured(null))
			{
				return;
			}
			var hi = HitTest(e);
			if (hi != null)
			{
				if (hi.AcceptsEvents)
				{
					e.Handled = true;
					_active = true;
					_host.Capture(this, true);
				}
			}
		}

		private void OnAction(MouseButtons mouseButton, IAction action)
		{
			// A touch tap that only stopped inertia scrolling, as flagged by InertiaTouchBehavior,
			// must not trigger a link or drill-through.
			if (this._view.DisableActionOnInertiaStopping && this._view.IsMouseEventFromTouch)
			{
				return;
			}

			try
			{
				ICommand cmdOnAction = _viewer.OnAction;
				var argsOnAction = new GenericActionEventArgs(mouseButton, action);
				if (cmdOnAction.CanExecute(argsOnAction))
				{
					cmdOnAction.Execute(argsOnAction);
				}

				// The handler chain runs only if the OnAction command left the action unhandled.
				if (!argsOnAction.Handled && action != null)
				{
					_handler.ProcessAction(action);
				}
			}
			catch (Exception ex)
			{
				// Any failure is wrapped in a localized message and reported through the viewer,
				// not thrown.
				_viewer.HandleError(new Exception(Resources.Error_FailedToProcessAction, ex));
			}
		}

		/// <summary>
		/// Last link of the chain: it reports any action that reaches it as unsupported and returns
		/// true.
		/// </summary>
		private sealed class UnhandledActionHandler : IActionHandler
		{
			private readonly IErrorHandler _errHandler;

			public UnhandledActionHandler(IErrorHandler errHandler)
			{
				_errHandler = errHandler;
			}

			public bool ProcessAction(IAction action)
			{
				_errHandler.HandleError(new Exception($"Unhandled/unsupported {nameof(Action)} {action.GetType()}"));
				return true;
			}

			public bool Drillthrough(DrillthroughAction action)
			{
				_errHandler.HandleError(new Exception("Unhandled Drillthrough action"));
				return true;
			}
		}

		/// <summary>
		/// Converts view coordinates into a page index and a point on that page, then asks the
		/// document. Returns Empty when the document isn't interactive or the point misses every
		/// page.
		/// </summary>
		private HitTestInfoBase HitTest(MouseEventArgs e)
		{
			var doc = _viewer.Document as IInteractiveDocument;
			if (doc != null)
			{
				var vr = _view.HitTest(e.X, e.Y);
				if (!vr.IsEmpty)
				{
					var p = PagePointFromView(vr.Point);
					return doc.HitTest(vr.PageIndex, p.X, p.Y);
				}
			}

			return HitTestInfoBase.Empty;
		}
	}
}

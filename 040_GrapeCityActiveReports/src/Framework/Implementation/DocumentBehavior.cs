/*
 * Handles clicks on interactive report content inside the viewer's scroll viewer. Mouse down
 * hit-tests the pointer; if the hit item accepts events, it captures the mouse and marks the
 * behavior active. Mouse move shows a hand cursor. Mouse up on an active behavior passes the hit
 * result to ProcessOnClick and releases capture. ProcessOnClick lets the document interpret the
 * click, then does one of three things: reruns the report while keeping the page, offset and
 * history; repaints; or routes an action through the viewer's OnAction command and then the
 * handler chain built in OnInitialize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Forms = System.Windows.Forms;
using Point = System.Windows.Point;
using ICommand = GrapeCity.Viewer.Common.ICommand;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Wpf;
using GrapeCity.ActiveReports.Viewer.Wpf.View;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
	public class DocumentBehavior : ScrollBehavior
	{
		private IActionHandler _handler;

		/// <summary>
		/// Set by an accepted mouse down and cleared by the matching mouse up. While set, moves
		/// keep the hand cursor and the mouse up is processed even if the pointer has left the
		/// item.
		/// </summary>
		private bool _active;

		public DocumentBehavior()
		{
		}

		/// <summary>
		/// The Stack constructor pushes the indexes in enumeration order, so pops return them
		/// last-first: for indexes 1, 4, 7, Pop yields 7, then 4, then 1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Stack<int> SaveNavigationHistory(HistoryService history)
		{
			return new Stack<int>(history.GetPageIndexes());
		}

		protected override void Attach(ScrollViewer host)
		{
			base.Attach(host);
			host.PreviewMouseUp += new MouseButtonEventHandler(this.HostOnPreviewMouseUp);
			host.PreviewMouseDown += new MouseButtonEventHandler(this.HostOnPreviewMouseDown);
			host.PreviewMouseMove += new MouseEventHandler(this.HostOnPreviewMouseMove);
		}

		protected override void Detach(ScrollViewer host)
		{
			base.Detach(host);
			host.PreviewMouseUp -= new MouseButtonEventHandler(this.HostOnPreviewMouseUp);
			host.PreviewMouseDown -= new MouseButtonEventHandler(this.HostOnPreviewMouseDown);
			host.PreviewMouseMove -= new MouseEventHandler(this.HostOnPreviewMouseMove);
		}

		protected override void OnInitialize(ViewTypeViewModel viewModel)
		{
			if (viewModel == null)
			{
				return;
			}
			// A missing view-model handler is replaced with the null handler, so the chain always
			// has a first link.
			IActionHandler baseHandler = viewModel.ActionHandler ?? HandlerExtensions.Null;
			// The default handler gets a lambda rather than the chain itself, because the full
			// chain is only assigned on the next line; the lambda reads the field when called.
			DefaultActionHandler defaultHandler = new DefaultActionHandler(base.ViewerModel, base.PaneViewModel, DocumentBehavior.HyperlinkHandler, () => this._handler);
			// Links the handlers in this order: view model, default, then UnhandledActionHandler,
			// which reports any action given to it as an error.
			this._handler = HandlerExtensions.Chain(HandlerExtensions.Chain(baseHandler, defaultHandler), new UnhandledActionHandler(base.ViewerModel));
		}

		/// <summary>
		/// Opens the link through the shell. A Win32Exception from Process.Start is swallowed, so a
		/// link that cannot be opened does not throw out of action processing.
		/// </summary>
		private static void HyperlinkHandler(string url)
		{
			try
			{
				Process.Start(new ProcessStartInfo()
				{
					FileName = url,
					UseShellExecute = true
				});
			}
			catch (Win32Exception)
			{
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual HitTestInfoBase HitTest(Func<UIElement, Point> getMousePosition = null)
		{
			return DocumentBehavior.HitTestImpl(getMousePosition, base.HostObject, base.Model);
		}

		/// <summary>
		/// Finds the page index and the pointer position in unzoomed page coordinates, then asks
		/// the document what lies there, scaling both coordinates by 1/96. For example, a pointer
		/// at (192, 96) at zoom 2 becomes (96, 48) and is passed as (1, 0.5).
		/// </summary>
		internal static HitTestInfoBase HitTestImpl(Func<UIElement, Point> getMousePosition, ScrollViewer HostObject, ViewTypeViewModel Model)
		{
			Point point = new Point(0, 0);
			int pageIndex = -1;
			// In single-page mode the pointer is measured against the page element itself.
			if (Model.ViewType == ViewType.SinglePage)
			{
				UIElement pageElement = ScrollBehavior.FindPageUiElement(HostObject);
				if (pageElement != null)
				{
					Point position = getMousePosition != null ? getMousePosition(pageElement) : Mouse.GetPosition(pageElement);
					if (position.X < 0 || position.X > HostObject.ExtentWidth || position.Y < 0 || position.Y > HostObject.ExtentHeight)
					{
						return HitTestInfoBase.Empty;
					}
					point = position;
					double actualWidth = pageElement.RenderSize.Width;
					double actualHeight = pageElement.RenderSize.Height;
					// Right-to-left layout mirrors X: on an 800-wide page, X = 100 becomes 700.
					if (pageElement is FrameworkElement frameworkElement && frameworkElement.FlowDirection == FlowDirection.RightToLeft)
					{
						point.X = actualWidth - point.X;
					}
					// The extent can be larger than the rendered page, so the pointer is also
					// checked against the page's own size.
					if (point.X < 0 || point.X > actualWidth || point.Y < 0 || point.Y > actualHeight)
					{
						return HitTestInfoBase.Empty;
					}
					pageIndex = Model.CurrentPageIndex;
					// Dividing by Zoom removes the current magnification from the point.
					point = new Point(point.X / Model.Zoom, point.Y / Model.Zoom);
				}
				else
				{
					return HitTestInfoBase.Empty;
				}
			}
			else
			{
				// In multi-page mode the content must be a VirtualViewsControl; otherwise
				// pageIndex stays -1 and the result is Empty.
				var extendedView = HostObject.Content as VirtualViewsControl;
				if (extendedView != null)
				{
					Point position = getMousePosition != null ? getMousePosition(extendedView) : Mouse.GetPosition(extendedView);
					if (position.X < 0 || position.X > HostObject.ExtentWidth || position.Y < 0 || position.Y > HostObject.ExtentHeight)
					{
						return HitTestInfoBase.Empty;
					}
					var relativePoint = extendedView.GetLocationInPage(position, out pageIndex);
					point = new Point(relativePoint.X / Model.Zoom, relativePoint.Y / Model.Zoom);
				}
			}
			var interactiveDocument = Model.Document as IInteractiveDocument;
			// A null PageCount makes the comparison false, so the result is also Empty.
			if (interactiveDocument != null && pageIndex >= 0 && pageIndex < Model.Document.PageCount)
			{
				return interactiveDocument.HitTest(pageIndex, (float)(point.X / 96), (float)(point.Y / 96));
			}
			return HitTestInfoBase.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual Point GetPosition(MouseEventArgs e, IInputElement element)
		{
			return e.MouseDevice.GetPosition(element);
		}

		private void HostOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			HitTestInfoBase hitTest = this.HitTest(null);
			if (hitTest == null)
			{
				return;
			}
			if (!hitTest.AcceptsEvents)
			{
				return;
			}
			e.Handled = true;
			this._active = true;
			// Capturing the mouse ensures the mouse up reaches this behavior even if the button is
			// released outside the host.
			base.HostObject.CaptureMouse();
		}

		private void HostOnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			HitTestInfoBase hitTest = this.HitTest(null);
			if (hitTest == null)
			{
				return;
			}
			// The hand cursor shows over items that accept events, and during an active press even
			// when the pointer has left the item.
			if (!hitTest.AcceptsEvents && !this._active)
			{
				return;
			}
			base.HostObject.Cursor = Cursors.Hand;
			e.Handled = true;
		}

		private void HostOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			HitTestInfoBase hitTest = this.HitTest(null);
			if (e.Handled)
			{
				return;
			}
			if (!this._active)
			{
				return;
			}
			// Maps the WPF button to the WinForms enum by name; each WPF name (Left, Middle,
			// Right, XButton1, XButton2) has a WinForms member of the same name.
			Forms.MouseButtons mouseButton = (Forms.MouseButtons)Enum.Parse(typeof(Forms.MouseButtons), e.ChangedButton.ToString());
			DocumentBehavior.ProcessOnClick(base.HostObject, this._handler, base.ViewerModel, mouseButton, hitTest);
			e.Handled = true;
			this._active = false;
			base.HostObject.ReleaseMouseCapture();
		}

		internal static void ProcessOnClick(ScrollViewer hostObject, IActionHandler handler, ViewerModel viewerModel, Forms.MouseButtons mouseButtons, HitTestInfoBase htd)
		{
			if (!htd.AcceptsEvents)
			{
				return;
			}
			ChangeResult empty = ChangeResult.Empty;
			IInteractiveDocument document = (IInteractiveDocument)viewerModel.Document;
			// A ReportException goes to the viewer's error handler; the result then stays Empty,
			// so nothing further happens.
			try
			{
				empty = document.ProcessOnClick(htd, viewerModel);
			}
			catch (ReportException reportException)
			{
				viewerModel.HandleError(reportException);
			}
			if (empty == ChangeResult.Empty)
			{
				return;
			}
			switch (empty.ChangeType)
			{
			case ChangeType.Relayout:
			{
				// The page, offset and history are saved before the document is cleared, so the
				// callback can restore them after the rerun.
				int? currentPageIndex = viewerModel.CurrentPane.CurrentPageIndex;
				GrapeCity.Viewer.Common.Point pageOffset = viewerModel.CurrentPane.PageOffset;
				Stack<int> tmpHistory = SaveNavigationHistory(viewerModel.CurrentPane.History);
				viewerModel.Document = DocumentModel.NullInstance;
				RunOptions runOption = new RunOptions()
				{
					ForceDataRefresh = false,
					LoadCompleteCallback = () => {
						viewerModel.CurrentPane.History.Clear();
						while (tmpHistory.Count > 0)
						{
							int pageIndex = tmpHistory.Pop();
							viewerModel.CurrentPane.History.Add(pageIndex);
						}
						int? newPageIndex = null;
						if (currentPageIndex.HasValue && viewerModel.Document.PageCount.HasValue)
						{
							// The old page index is clamped to the new page count: page 9 with 5
							// pages becomes 4.
							newPageIndex = new int?(Math.Min(currentPageIndex.Value, viewerModel.Document.PageCount.Value - 1));
						}
						// The page only moves when the clamped index is not 0 and the pane is
						// still on the first page.
						if (newPageIndex != 0)
						{
							if (viewerModel.CurrentPane.CurrentPageIndex == 0)
							{
								viewerModel.CurrentPane.CurrentPageIndex = newPageIndex;
							}
						}
						viewerModel.CurrentPane.PageOffset = pageOffset;
						// A parameter-applying action is carried out only after the relayout has
						// finished loading.
						ApplyParametersAction applyParametersAction = empty.Action as ApplyParametersAction;
						if (applyParametersAction != null)
						{
							OnAction(mouseButtons, applyParametersAction, handler, viewerModel);
						}
					}
				};
				ICommand report = viewerModel.Report.Run;
				ICommand cancel = viewerModel.Report.Cancel;
				// If Run is unavailable but Cancel is, the run in progress is cancelled first; if
				// Run is still unavailable, no rerun starts.
				if (!report.CanExecute(runOption) && cancel.CanExecute(null))
				{
					cancel.Execute(null);
				}
				if (!report.CanExecute(runOption))
				{
					break;
				}
				report.Execute(runOption);
				break;
			}
			case ChangeType.Repaint:
			{
				hostObject.InvalidateMeasure();
				break;
			}
			case ChangeType.Action:
			{
				OnAction(mouseButtons, empty.Action, handler, viewerModel);
				break;
			}
			default:
			{
				break;
			}
			}
		}

		/// <summary>
		/// The OnAction command sees the action first and may handle it or replace it. The handler
		/// chain only gets an action that is still unhandled and non-null. Any exception is wrapped
		/// and reported through the viewer.
		/// </summary>
		private static void OnAction(Forms.MouseButtons button, IAction action, IActionHandler handler, ViewerModel viewerModel)
		{
			try
			{
				ICommand onAction = viewerModel.OnAction;
				GenericActionEventArgs genericActionEventArg = new GenericActionEventArgs(button, action);
				if (onAction.CanExecute(genericActionEventArg))
				{
					onAction.Execute(genericActionEventArg);
				}
				if (!genericActionEventArg.Handled && genericActionEventArg.Action != null)
				{
					handler.ProcessAction(genericActionEventArg.Action);
				}
			}
			catch (Exception exception)
			{
				viewerModel.HandleError(new Exception(WpfResources.Error_FailedToProcessAction, exception));
			}
		}

		/// <summary>
		/// The last link in the chain: it reports the action as an error and returns true.
		/// </summary>
		private sealed class UnhandledActionHandler : IActionHandler
		{
			private readonly IErrorHandler _errHandler;

			public UnhandledActionHandler(IErrorHandler errHandler)
			{
				this._errHandler = errHandler;
			}

			public bool Drillthrough(DrillthroughAction action)
			{
				this._errHandler.HandleError(new Exception(string.Format("Unhandled Drillthrough action", new object[0])));
				return true;
			}

			public bool ProcessAction(IAction action)
			{
				this._errHandler.HandleError(new Exception(string.Format("Unhandled/unsupported Action {0}", action.GetType())));
				return true;
			}
		}
	}
}

/*
 * Exposes the page-visit history of the viewer model's current pane, and each member re-reads
 * CurrentPane, so switching panes switches which history is reported and moved through. MoveNext
 * and MovePrev step the pane's HistoryService and assign the page number it returns to the pane's
 * CurrentPageIndex.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Default implementation of IHistoryApi service interface.
	/// </summary>
	internal class ViewerHistoryApi : IHistoryApi
	{
		public ViewerHistoryApi(ViewerModel model)
		{
			if(model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}
			_viewerModel = model;
		}

		private readonly ViewerModel _viewerModel;

		private HistoryService CurrentPaneHistory => _viewerModel.CurrentPane.History;

		/// <inheritdoc />
		public int Count => CurrentPaneHistory.Count;
		/// <inheritdoc />
		public int Position => CurrentPaneHistory.CurrentElementIndex;
		/// <inheritdoc />
		public void MoveNext()
		{
			var pane = _viewerModel.CurrentPane;
			var history = pane.History;
			// The check comes first because HistoryService.Next throws InvalidOperationException
			// at the newest record, so moving past either end is silently a no-op.
			if (history.HasNext)
			{
				pane.CurrentPageIndex = history.Next;
			}
		}
		/// <inheritdoc />
		public void MovePrev()
		{
			var pane = _viewerModel.CurrentPane;
			var history = pane.History;
			if (history.HasPrevious)
			{
				pane.CurrentPageIndex = history.Previous;
			}
		}
		/// <inheritdoc />
		public void Clear()
		{
			CurrentPaneHistory.Clear();
		}
	}
}

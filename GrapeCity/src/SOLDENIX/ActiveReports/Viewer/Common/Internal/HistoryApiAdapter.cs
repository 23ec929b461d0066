/*
 * Exposes the history of whichever pane is current. The pane is looked up on each call, so the
 * adapter follows pane switches. Moves check HasNext or HasPrevious first, so at either end they
 * do nothing instead of throwing. A successful move sets the pane's current page to the history
 * entry.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class HistoryApiAdapter : IHistoryApi
	{
		private readonly ViewerModel _viewerModel;

		public HistoryApiAdapter(ViewerModel model)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));

			_viewerModel = model;
		}

		private HistoryService CurrentPaneHistory => _viewerModel.CurrentPane.History;

		public int Count => CurrentPaneHistory.Count;

		/// <summary>
		/// Is -1 when the current pane's history is empty.
		/// </summary>
		public int Position => CurrentPaneHistory.CurrentElementIndex;

		public void MoveNext()
		{
			var currentPane = _viewerModel.CurrentPane;
			var history = currentPane.History;
			if (history.HasNext)
				currentPane.CurrentPageIndex = history.Next;
		}

		public void MovePrev()
		{
			var currentPane = _viewerModel.CurrentPane;
			var history = currentPane.History;
			if (history.HasPrevious)
				currentPane.CurrentPageIndex = history.Previous;
		}

		public void Clear()
		{
			CurrentPaneHistory.Clear();
		}
	}
}

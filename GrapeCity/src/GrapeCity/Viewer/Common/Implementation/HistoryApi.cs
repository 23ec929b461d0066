using System;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Предоставляет методы для работы с историей открытых страниц
	/// </summary>
	internal class HistoryApi : IHistoryApi
	{
		private readonly ViewerModel _viewerModel;


		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="model">Модель данных просмотрщика</param>
		public HistoryApi(ViewerModel model)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			_viewerModel = model;
		}

		/// <summary>
		/// Read on every access, so after the current pane changes, all members act on the new
		/// pane's history.
		/// </summary>
		private HistoryService CurrentPaneHistory { get { return _viewerModel.CurrentPane.History; } }

		#region IHistoryApi

		/// <summary>
		/// Возвращает количество элементов хранящихся в истории
		/// </summary>
		public int Count
		{
			get { return CurrentPaneHistory.Count; }
		}

		/// <summary>
		/// Возвращает текущую позицию в истории
		/// </summary>
		public int Position
		{
			get { return CurrentPaneHistory.CurrentElementIndex; }
		}

		/// <summary>
		/// Перемещает указатель истории вперед
		/// </summary>
		public void MoveNext()
		{
			var pane = _viewerModel.CurrentPane;
			var history = pane.History;

			// Does nothing at the end of the history. Reading Next both yields the page and moves
			// through the history.
			if (history.HasNext)
				pane.CurrentPageIndex = history.Next;
		}

		/// <summary>
		/// Перемещает указатель истории назад
		/// </summary>
		public void MovePrev()
		{
			var pane = _viewerModel.CurrentPane;
			var history = pane.History;

			// Does nothing at the start of the history, mirroring MoveNext.
			if (history.HasPrevious)
				pane.CurrentPageIndex = history.Previous;
		}

		/// <summary>
		/// Очищает историю
		/// </summary>
		public void Clear()
		{
			// Clears the history of the current pane only.
			CurrentPaneHistory.Clear();
		}

		#endregion
	}
}

/*
 * Adapts the designer's UndoService to IUndoStack: the constructor resolves the service from the
 * provider, counts, undo, redo and clear are forwarded, and UndoListChanged and Undone are raised
 * again as Changed with this object as sender. Dispose detaches both handlers.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class UndoServiceProvider : IUndoStack, IDisposable
	{
		private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService _undoService;

		public UndoServiceProvider(IServiceProvider provider) {
			if (provider == null) throw new ArgumentNullException(nameof(provider));
			// A missing service makes the next line throw NullReferenceException.
			this._undoService = (GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService)provider.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService));
			this._undoService.UndoListChanged += OnChanged;
			this._undoService.Undone += OnChanged;
		}

		private void OnChanged(object sender, EventArgs e) => this.Changed?.Invoke(this, e);

		public int UndoCount => this._undoService.UndoCount;
		public string GetUndoName(int index)
		{
			var names = this._undoService.GetUndoListNames();
			// Index counts from the end: with names {a, b, c}, index 0 gives c and index 2 gives
			// a.
			return names[names.Length - index - 1];
		}
		public int RedoCount => this._undoService.RedoCount;
		public string GetRedoName(int index)
		{
			var names = this._undoService.GetRedoListNames();
			return names[names.Length - index - 1];
		}
		public void DoUndo() => this._undoService.Undo();
		public void DoRedo() => this._undoService.Redo();
		public void Clear() => this._undoService.Clear();

		public event EventHandler Changed;

		public void Dispose()
		{
			this._undoService.UndoListChanged -= OnChanged;
			this._undoService.Undone -= OnChanged;
		}
	}
}

/*
 * Wraps an UndoService taken from a service provider, passing its undo, redo and clear calls and
 * counts straight through, and re-raising its UndoListChanged and Undone events as one Changed
 * event until Dispose detaches them.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal sealed class UndoServiceAdapter
    : UndoNotifierBase, IDisposable
  {
    private readonly UndoService _undoService;

    public UndoServiceAdapter(IServiceProvider provider)
    {
      if (provider == null)
      {
        throw new ArgumentNullException("provider");
      }

      _undoService = (UndoService) provider.GetService(typeof (UndoService));
      // Dispose removes these same two handlers, so keep both lists in step.
      _undoService.UndoListChanged += OnChanged;
      _undoService.Undone += OnChanged;
    }

    private void OnChanged(object sender, EventArgs e)
    {
      // Both service events arrive here and are re-raised with the adapter as sender.
      if (Changed != null)
        Changed(this, e);
    }

    public int UndoCount
    {
      get { return _undoService.UndoCount; }
    }

    public string GetUndoName(int index)
    {
      string[] a = _undoService.GetUndoListNames();
      // Index counts from the end of the names array: with three names, index 0 returns a[2] and
      // index 2 returns a[0].
      return a[a.Length - index - 1];
    }

    public int RedoCount
    {
      get { return _undoService.RedoCount; }
    }

    public string GetRedoName(int index)
    {
      string[] a = _undoService.GetRedoListNames();
      // Same reversed indexing as GetUndoName.
      return a[a.Length - index - 1];
    }

    public void DoUndo()
    {
      _undoService.Undo();
    }

    public void DoRedo()
    {
      _undoService.Redo();
    }

    public void Clear()
    {
      _undoService.Clear();
    }

    public event EventHandler Changed;

    public void Dispose()
    {
      _undoService.UndoListChanged -= OnChanged;
      _undoService.Undone -= OnChanged;
    }
  }
}

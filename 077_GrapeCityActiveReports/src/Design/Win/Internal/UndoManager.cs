using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  public sealed class UndoManager : IUndoRedoStack, IDisposable
  {
    private readonly UndoService _undoService;

    public UndoManager(IServiceProvider provider)
    {
      if (provider == null)
        throw new ArgumentNullException("provider");
      // The provider must supply an UndoService, because the subscriptions below dereference it.
      _undoService = (UndoService) provider.GetService(typeof (UndoService));
      // Both list changes and undos are reported through the single Changed event.
      _undoService.UndoListChanged += OnChanged;
      _undoService.Undone += OnChanged;
    }

    private void OnChanged(object sender, EventArgs e)
    {
      if (Changed == null)
        return;
      // The sender is this manager, not the service.
      Changed(this, e);
    }

    public int UndoCount => _undoService.UndoCount;

    public string GetUndoName(int index)
    {
      string[] ss = _undoService.GetUndoListNames();
      // Reversed lookup: index 0 returns the last entry of the service's list. For names [a,b,c],
      // index 0 gives c.
      return ss[ss.Length - index - 1];
    }

    public int RedoCount => _undoService.RedoCount;

    public string GetRedoName(int index)
    {
      string[] ss = _undoService.GetRedoListNames();
      return ss[ss.Length - index - 1];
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
      // Unsubscribing stops the service from holding this instance and raising events to it.
      _undoService.UndoListChanged -= OnChanged;
      _undoService.Undone -= OnChanged;
    }
  }
}

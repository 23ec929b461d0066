/*
 * Gives one undo and redo interface over either an IUndoStack handed in or the UndoService
 * obtained from a service provider. Each member forwards to _stack when it is set and to the
 * service otherwise. Change events from the back end are raised again as Changed, with this
 * manager as the sender.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  public sealed class UndoManager : IUndoRedoStack, IUndoStack, IDisposable
  {
    private readonly UndoService _undoService;
    // The history this manager wraps: the section designer's PropertyGridUndoEngine, or the end-user Designer's
    // page-designer manager; null when this manager reads the UndoService itself.
    private readonly IUndoStack _stack;

    internal UndoManager(IUndoStack stack)
    {
      _stack = stack ?? throw new ArgumentNullException("stack");
      _stack.Changed += OnChanged;
    }

    public UndoManager(IServiceProvider provider)
    {
      if (provider == null)
        throw new ArgumentNullException("provider");
      _undoService = (UndoService) provider.GetService(typeof (UndoService));
      // Both a change to the undo list and a completed undo raise Changed.
      _undoService.UndoListChanged += OnChanged;
      _undoService.Undone += OnChanged;
    }

    private void OnChanged(object sender, EventArgs e)
    {
      if (Changed == null)
        return;
      Changed(this, e);
    }

    public int UndoCount => _stack?.UndoCount ?? _undoService.UndoCount;

    public string GetUndoName(int index)
    {
      if (_stack != null)
        return _stack.GetUndoName(index);
      // The service's name array is read from its end, so index 0 gives the last name: for [a, b,
      // c], index 0 is c and index 2 is a.
      string[] ss = _undoService.GetUndoListNames();
      return ss[ss.Length - index - 1];
    }

    public int RedoCount => _stack?.RedoCount ?? _undoService.RedoCount;

    public bool IsDisposed { get; private set; }

    public string GetRedoName(int index)
    {
      if (_stack != null)
        return _stack.GetRedoName(index);
      string[] ss = _undoService.GetRedoListNames();
      return ss[ss.Length - index - 1];
    }

    public void DoUndo()
    {
      if (_stack != null)
        _stack.DoUndo();
      else
        _undoService.Undo();
    }

    public void DoRedo()
    {
      if (_stack != null)
        _stack.DoRedo();
      else
        _undoService.Redo();
    }

    public void Undo() => DoUndo();

    public void Redo() => DoRedo();

    public void Clear()
    {
      if (_stack != null)
        _stack.Clear();
      else
        _undoService.Clear();
    }

    public event EventHandler Changed;

    public void Dispose()
    {
      // Only the back end in use was subscribed to, so only its handlers are removed.
      IsDisposed = true;
      if (_stack != null)
      {
        _stack.Changed -= OnChanged;
        return;
      }
      _undoService.UndoListChanged -= OnChanged;
      _undoService.Undone -= OnChanged;
    }
  }
}

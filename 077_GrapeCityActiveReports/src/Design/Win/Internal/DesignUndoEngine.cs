/*
 * Extends the framework UndoEngine with its own list of undo units and a cursor so the designer
 * can list and step through named undo and redo entries. Units before _currentPos can be undone
 * and those from it onward can be redone. Each undo or redo refreshes any PropertyGrid the service
 * provider supplies.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  
  internal sealed class DesignUndoEngine : UndoEngine, IUndoRedoStack
  {
    public DesignUndoEngine(IServiceProvider provider)
      : base(provider)
    {
      _provider = provider;
    }

    public int UndoCount { get { return _currentPos; } }

    public string GetUndoName(int index)
    {
      if (index >= 0 && index < UndoCount)
        return _undoUnitList[UndoCount - index - 1].Name;

      throw new ArgumentOutOfRangeException("index");
    }

    public int RedoCount { get { return _undoUnitList.Count - _currentPos; } }

    public string GetRedoName(int index)
    {
      if (index >= 0 && index < RedoCount)
        return _undoUnitList[_currentPos + index].Name;

      throw new ArgumentOutOfRangeException("index");
    }

    void RefreshPropertyGrid()
    {
      var pg = _provider.GetService(typeof(PropertyGrid)) as PropertyGrid;
      if (pg != null)
        pg.Refresh();
    }

    public void DoUndo()
    {
      if (_currentPos > 0)
      {
        _undoUnitList[_currentPos - 1].Undo();
        _currentPos--;
        RefreshPropertyGrid();
      }
    }
    public void DoRedo()
    {
      if (_currentPos < _undoUnitList.Count)
      {
        // UndoUnit.Undo alternately reverses and reapplies its changes, so calling it again on an
        // undone unit redoes it.
        _undoUnitList[_currentPos].Undo();
        _currentPos++;
        RefreshPropertyGrid();
      }
    }
    protected override void AddUndoUnit(UndoUnit unit)
    {
      // A new unit drops the redo tail: with 5 units and cursor 3, items 3 and 4 go, the unit is
      // appended and the cursor becomes 4.
      _undoUnitList.RemoveRange(_currentPos, _undoUnitList.Count - _currentPos);
      _undoUnitList.Add(unit);
      _currentPos = _undoUnitList.Count;
      RaiseChanged();
    }

    protected override void DiscardUndoUnit(UndoUnit unit)
    {
      _undoUnitList.Remove(unit);
      base.DiscardUndoUnit(unit);
    }

    public void Clear()
    {
      _currentPos = 0;
      // Unlike AddUndoUnit, this raises no Changed event.
      _undoUnitList.Clear();
    }

    private readonly IServiceProvider _provider;

    private int _currentPos;

    private readonly List<UndoUnit> _undoUnitList = new List<UndoUnit>();

    public event EventHandler Changed;

    void RaiseChanged() => Changed?.Invoke(this, null);
  }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Undo engine that keeps its own undo history and refreshes the property grid after undo and redo.
    /// </summary>
    internal sealed class PropertyGridUndoEngine : UndoEngine, IUndoStack
    {
        /// <summary>
        /// Used to look up the PropertyGrid service after undo or redo, so the grid shows the
        /// restored values.
        /// </summary>
        private readonly IServiceProvider _provider;
        /// <summary>
        /// Split point in _undoUnitList: units below it can be undone, units at or above it can be
        /// redone. Always between 0 and the list count.
        /// </summary>
        private int _currentPos;

        /// <summary>
        ///	Creates a new UndoManager for the UndoEngine.
        /// </summary>
        /// <param name="provider">A service provider.</param>
        public PropertyGridUndoEngine(IServiceProvider provider)
            : base(provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Gets the number of undo operations that can be performed.
        /// </summary>
        public int UndoCount
        {
            get
            {
                return _currentPos;
            }
        }

        /// <summary>
        /// Gets the name of an undo operation at the specified index.
        /// </summary>
        /// <param name="index">The index of an undo operation to get.</param>
        /// <returns>The name of the undo operation.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Undo operation at the specified index does not exist.
        /// </exception>
        public string GetUndoName(int index)
        {
            if (0 <= index && index < UndoCount)
            {
                // Index 0 is the most recent undo, so the list is read backwards from _currentPos
                // - 1. With five units and _currentPos 3, index 0 maps to unit 2.
                return _undoUnitList[UndoCount - index - 1].Name;
            }
            else
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }

        /// <summary>
        /// Gets the number of redo operations that can be performed.
        /// </summary>
        public int RedoCount
        {
            get
            {
                return _undoUnitList.Count - _currentPos;
            }
        }

        /// <summary>
        /// Gets the name of a redo operation at the specified index.
        /// </summary>
        /// <param name="index">The index of a redo operation to get.</param>
        /// <returns>The name of the redo operation.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Redo operation at the specified index does not exist.
        /// </exception>
        public string GetRedoName(int index)
        {
            if (0 <= index && index < RedoCount)
            {
                // Index 0 is the next unit to redo, the one just past the split point.
                return _undoUnitList[_currentPos + index].Name;
            }
            else
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }

        private void RefreshPropertyGrid()
        {
            var propertyGrid = _provider.GetService(typeof(PropertyGrid)) as PropertyGrid;
            propertyGrid?.Refresh();
        }

        /// <summary>
        /// Performs an undo operation.
        /// </summary>
        public void DoUndo()
        {
            if (_currentPos > 0)
            {
                // The unit is undone before the position moves, so the refresh shows the state
                // after undo.
                _undoUnitList[_currentPos - 1].Undo();
                _currentPos--;
                RefreshPropertyGrid();
            }
        }

        /// <summary>
        /// Performs a redo operation.
        /// </summary>
        public void DoRedo()
        {
            if (_currentPos < _undoUnitList.Count)
            {
                // UndoUnit.Undo toggles the unit, so calling it on a unit that was undone
                // reapplies its changes.
                _undoUnitList[_currentPos].Undo();
                _currentPos++;
                RefreshPropertyGrid();
            }
        }

        /// <summary>
        /// Adds a new undo unit to undo stack.
        /// </summary>
        /// <param name="unit">The UndoUnit to add to the queue.</param>
        /// <remarks>
        /// An own unit list is kept for all added units.
        /// </remarks>
        protected override void AddUndoUnit(UndoEngine.UndoUnit unit)
        {
            // A unit that recorded nothing is not kept, as .NET's engine discards it: Mono's engine closes and adds
            // one for a change notice that comes after its unit closed (the design surface's Style notice after a
            // style member's own), which took a first undo that did nothing.
            if (unit.IsEmpty)
                return;
            // A new unit drops every redoable unit above the split point, so redo history does not
            // survive a new edit.
            _undoUnitList.RemoveRange(_currentPos, _undoUnitList.Count - _currentPos);
            _undoUnitList.Add(unit);
            _currentPos = _undoUnitList.Count;
            RaiseChanged();
        }

        /// <summary>
        /// Discards the specified undo unit.
        /// </summary>
        /// <param name="unit">The UndoUnit to discard.</param>
        protected override void DiscardUndoUnit(UndoEngine.UndoUnit unit)
        {
            // If a discarded unit lies below _currentPos, removing it shifts the list while
            // _currentPos stays the same.
            _undoUnitList.Remove(unit);
            base.DiscardUndoUnit(unit);
        }

        /// <summary>
        /// Clears undo history
        /// </summary>
        public void Clear()
        {
            // Does not raise Changed, so listeners keep their old counts until the next added
            // unit.
            _currentPos = 0;
            _undoUnitList.Clear();
        }

        private readonly List<UndoEngine.UndoUnit> _undoUnitList = new List<UndoEngine.UndoUnit>();

        /// <summary>
        /// Creates the units that record the changes.
        /// </summary>
        protected override UndoEngine.UndoUnit CreateUndoUnit(string name, bool primary)
        {
            return new MemberUndoUnit(this, name);
        }

        /// <summary>
        /// A unit that records the changes of named members only. A change announced without a member (the host's
        /// notice around a component it destroys) is left to the unit's record of the removal: Mono's undo unit
        /// serializes the changed member and throws on a null one.
        /// </summary>
        private sealed class MemberUndoUnit : UndoEngine.UndoUnit
        {
            public MemberUndoUnit(UndoEngine engine, string name) : base(engine, name) { }

            public override void ComponentChanging(ComponentChangingEventArgs e)
            {
                if (e.Member != null)
                    base.ComponentChanging(e);
            }

            public override void ComponentChanged(ComponentChangedEventArgs e)
            {
                if (e.Member != null)
                    base.ComponentChanged(e);
            }
        }
        
        #region Changed event

        /// <summary>
        /// Event is raised when undo list is changed
        /// </summary>
        public event EventHandler Changed;

        private void RaiseChanged()
        {
            Changed?.Invoke(this, null);
        }

        #endregion
    }
}

/*
 * Binds a table row model and its renderer snapshot to one data scope, and exposes the row's
 * height, cells, grouping label, action and visibility for rendering. Cells are produced on
 * demand, each wrapping one model cell with this row as its owner, and service requests go to the
 * parent table. Hidden combines the snapshot's hidden expression with interactive toggle state: a
 * scope is picked, possibly from the table's detail rows, then walked up by the level count held
 * in the rendering context's toggle map, and a changed toggle for that scope inverts the evaluated
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TableRowComponent : ITableRow, IToggleReceiver, IDocumentMapItem, IActionableItem, IRenderComponent, IServiceProvider
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.TableRow _model;
        private readonly TableRowRenderer _snapshot;
        private IDataScopeInternal _dataScope;
        private GrapeCity.ActiveReports.Rendering.Components.Table.Table _table;

        internal TableRowComponent(
            GrapeCity.ActiveReports.Rendering.Components.Table.Table table, GrapeCity.ActiveReports.PageReportModel.TableRow model,
            TableRowRenderer snapshot, IDataScopeInternal dataScope)
        {
            _model = model;
            DataScope = dataScope;
            ParentTable = table;
            _snapshot = snapshot;
        }

        public IDataScopeInternal DataScope
        {
            get => _dataScope;
            private set => _dataScope = value;
        }

        public object GetService(Type serviceType)
        {
            return ParentTable.GetService(serviceType);
        }

        public IEnumerable<IRenderComponent> RenderComponents => Cells.Cast<IRenderComponent>();

        /// <summary>
        /// Each enumeration creates new CellWrapper instances, so wrappers are not shared between
        /// enumerations.
        /// </summary>
        public IEnumerable<ITableCell> Cells
        {
            get
            {
                foreach (var tableCell in _model.TableCells)
                {
                    yield return new CellWrapper(this, tableCell);
                }
            }
        }

        public Length Height => _model.Height;

        public string Label
        {
            get
            {
                // Only rows under a Details section of a table whose definition has details get a
                // label; every other row gets an empty string.
                if (!(_model.Parent is Details) || ParentTable.Definition.Details == null)
                {
                    return String.Empty;
                }

                // A missing label expression or a null result both give an empty string.
                return Convert.ToString(_snapshot.GroupingLabel?.Invoke(DataScope) ?? string.Empty);
            }
        }

        public bool CanShrink => _model.CanShrink;

        /// <summary>
        /// Without a snapshot action the NullAction singleton is returned instead of null;
        /// otherwise a new action is created for the current scope on each read.
        /// </summary>
        public IAction Action => _snapshot.Action is null
            ? NullAction.Instance
            : _snapshot.Action.Create(DataScope, null);

        public RepeatAsBlankRow RepeatAsBlankRow => _model.RepeatAsBlankRow;

        internal GrapeCity.ActiveReports.Rendering.Components.Table.Table ParentTable
        {
            get => _table;
            private set => _table = value;
        }

        public bool Hidden
        {
            get
            {
                var visibility = _model.Visibility;

                //no visibility, always visible
                if (visibility == null)
                {
                    return false;
                }

                // For a group scope with a parent level, the scope is replaced by the detail row
                // scope whose Id equals the parent's; if no row matches it becomes null and the
                // toggle counts as unchanged.
                var scope = DataScope;
                var parentScope = GetParentDataScope();
                if (parentScope != null)
                {
                    scope = GetScopeById(parentScope.Id);
                }

                // The hidden expression is always evaluated against the row's own scope, not the
                // toggle scope chosen above.
                var initialHidden = _snapshot.Hidden.Invoke(DataScope);

                if (!string.IsNullOrEmpty(visibility.ToggleItem))
                {
                    // A changed toggle flips the initial value, so a row hidden by its expression
                    // becomes visible and the reverse.
                    if (IsScopeToggleStateChanged(scope, _model, visibility.ToggleItem))
                    {
                        return !initialHidden;
                    }

                    return initialHidden;
                }

                return initialHidden;
            }
        }

        /// <summary>
        /// Rows that are not TableRowComponent are skipped; null is returned when no detail row
        /// scope has the Id.
        /// </summary>
        private IDataScopeInternal GetScopeById(int id)
        {
            return
                ParentTable.Details
                    .SelectMany(t => t.Rows)
                    .OfType<TableRowComponent>()
                    .Select(r => r.DataScope)
                    .FirstOrDefault(r => r.Id == id);
        }

        private IDataScopeInternal GetParentDataScope()
        {
            if (DataScope is GroupDataScope scope)
            {
                return scope.ParentLevel;
            }

            return null;
        }

        /// <summary>
        /// The toggle map gives how many parents to climb; with 2 the loop moves to the first
        /// parent twice and stops when the count reaches 0. State is then looked up by scope Id,
        /// toggle item and report internal name. A model missing from the map, or a parent chain
        /// that ends early, gives false.
        /// </summary>
        private bool IsScopeToggleStateChanged(IDataScopeInternal scope, object model, string toggleItem)
        {
            var context = ParentTable.RenderingContext;
            if (context.ToggleMap.TryGetValue(model, out var levels))
            {
                while (scope != null)
                {
                    if (levels-- > 0)
                    {
                        //find our direct parent scope
                        scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
                        continue;
                    }

                    break;
                }

                return scope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scope.Id, toggleItem, context.ReportInternalName));
            }

            return false;
        }

        /// <summary>
        /// Null when the model has no visibility.
        /// </summary>
        public string ToggleItem => _model.Visibility?.ToggleItem;
    }
}

/*
 * Wraps one table row definition and its compiled render info for a single data scope, and hands
 * the row's cells, height, label, action and visibility to the rendering pipeline. Service
 * lookups, the rendering context and sibling detail rows are all reached through the owning table.
 * Visibility combines the compiled hidden expression with a toggle state found by climbing the
 * data scope's parents.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Table;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class TableRowComponent : ITableRow, IToggleReceiver, IDocumentMapItem, IActionableItem, IRenderComponent, IServiceProvider
	{
		#region fields
		private readonly GrapeCity.ActiveReports.PageReportModel.TableRow _definition;
		private readonly RowRenderInfo _compiled;
		private IDataScopeInternal _dataScope;
		private GrapeCity.ActiveReports.Rendering.Components.Table.Table _parent;
		#endregion

		#region ctor
		internal TableRowComponent(GrapeCity.ActiveReports.Rendering.Components.Table.Table parent, GrapeCity.ActiveReports.PageReportModel.TableRow definition, RowRenderInfo compiled, IDataScopeInternal dataScope)
		{
			_definition = definition;
			DataScope = dataScope;
			OwnerTable = parent;
			_compiled = compiled;
		}
		#endregion

		public IDataScopeInternal DataScope
		{
			get { return _dataScope; }
			private set { _dataScope = value; }
		}

		public object GetService(Type serviceType) => OwnerTable.GetService(serviceType);

		/// <inheritdoc/>
		public IEnumerable<IRenderComponent> RenderComponents => Cells.Cast<IRenderComponent>();

		/// <inheritdoc/>
		public IEnumerable<ITableCell> Cells
		{
			get
			{
				foreach (var tc in _definition.TableCells)
				{
					// Each enumeration builds fresh cell wrappers and caches nothing, so two
					// passes yield different objects.
					yield return new TableCellComponent(this, tc);
				}
			}
		}
		/// <inheritdoc/>
		public Length Height
		{
			get { return _definition.Height; }
		}

		/// <inheritdoc/>
		public string Label
		{
			get
			{
				// Only rows under a Details section of a table that has Details get a grouping
				// label; a null label result becomes an empty string.
				var data = _definition.Parent as GrapeCity.ActiveReports.PageReportModel.Details;
				if (data is null)
					return string.Empty;
				if (OwnerTable.Definition.Details == null)
					return string.Empty;
				return Convert.ToString(_compiled.GroupingLabel?.Invoke(DataScope) ?? string.Empty);
			}
		}

		/// <inheritdoc/>
		public bool CanShrink => _definition.CanShrink;

		/// <inheritdoc/>
		public IAction Action => _compiled.Action != null ? _compiled.Action.Create(DataScope, null) : EmptyAction.Instance;

		internal GrapeCity.ActiveReports.Rendering.Components.Table.Table OwnerTable { get => _parent; private set => _parent = value; }

		/// <inheritdoc/>
		public bool Hidden
		{
			get
			{
				var visibility = _definition.Visibility;
				if (visibility is not { })
					return false;

				IDataScopeInternal scope = DataScope;

				var fixedLevel = GetFixedLevel();
				if (fixedLevel is not null)
				{
					// If no detail row's scope has this Id, scope becomes null and IsToggled then
					// returns false.
					scope = GetDataScopeById(fixedLevel.Id);
				}
				// The hidden expression is evaluated against the row's own scope, not the
				// fixed-level scope chosen above.
				var rowHidden = _compiled.Hidden.Invoke(DataScope);
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					var toggleState = IsToggled(scope, _definition, visibility.ToggleItem);
					// A changed toggle inverts the evaluated value: a row hidden by its expression
					// shows, and a visible one hides.
					return toggleState ? !rowHidden : rowHidden;
				}
				return rowHidden;
			}
		}

		private IDataScopeInternal GetDataScopeById(int id)
		{
			// Returns the first detail-row scope with the given Id, or null when none matches.
			return OwnerTable.Details.SelectMany(i => i.Rows).OfType<TableRowComponent>().Select(t => t.DataScope).FirstOrDefault(d => d.Id == id);
		}

		private IDataScopeInternal GetFixedLevel()
		{
			return (DataScope as GroupMemberScope)?.ParentLevel;
		}

		private bool IsToggled(IDataScopeInternal scope, object element, string toggleItem)
		{
			var context = OwnerTable.RenderingContext;
			// Elements missing from ToggleMap count as not toggled.
			if (!context.ToggleMap.TryGetValue(element, out int level))
			{
				return false;
			}
			// Climbs level first-parents; with level 2 the scope becomes its grandparent, stopping
			// early at a null parent.
			while (scope is not (null) && level-- > 0)
			{
				scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
			}

			// The toggle key combines the scope Id, the toggle item name and the report's internal
			// name.
			return scope is not (null) && context.Interactivity.ToggleStates.IsToggleStateChanged(new GrapeCity.ActiveReports.Rendering.Components.ReportItemKey(scope.Id, toggleItem, context.ReportInternalName));
		}

		public string ToggleItem => _definition.Visibility?.ToggleItem;
	}
}

/*
 * Exposes a model table column as a rendering column that toggles can act on. Width and auto-width
 * come from the column definition, with the width copied once at construction. Hidden evaluates
 * the Hidden expression in the column's data scope and inverts it when the column has a toggle
 * item whose toggle state has been changed. To find where that state is stored, it climbs parent
 * data scopes by the number of levels the rendering context's toggle map records for this column.
 * A column missing from the toggle map is never inverted.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Table = GrapeCity.ActiveReports.PageReportModel.Table;
	internal sealed class TableColumnWrapper : ITableColumn, IToggleReceiver
	{
		private readonly TableColumn rdlColumn;
		private Length width;
		private Table parentTable;
		private IDataScopeInternal dataScope;

		/// <summary>
		/// Only the column definition is checked; the table must be non-null before Hidden is read
		/// with a toggle item, since the toggle check reads its rendering context.
		/// </summary>
		internal TableColumnWrapper(Table table, TableColumn rdlColumn, IDataScopeInternal dataScope)
		{
			if (rdlColumn == null)
			{
				throw new System.ArgumentNullException(nameof(rdlColumn));
			}
			this.rdlColumn = rdlColumn;
			this.ParentTable = table;
			this.DataScope = dataScope;
			this.Width = rdlColumn.Width;
		}

		public Length Width
		{
			get
			{
				return this.width;
			}

			private set
			{
				this.width = value;
			}
		}

		internal Table ParentTable
		{
			get
			{
				return this.parentTable;
			}

			private set
			{
				this.parentTable = value;
			}
		}

		public IDataScopeInternal DataScope
		{
			get
			{
				return this.dataScope;
			}

			private set
			{
				this.dataScope = value;
			}
		}

		public bool Hidden
		{
			get
			{
				var visibility = this.rdlColumn.Visibility;
				if (visibility == null)
				{
					return false;
				}
				// Example: Hidden evaluates to true and the toggle state has been changed, so the
				// column is reported as shown (false).
				var k = this.DataScope.Evaluate<bool>(visibility.Hidden);
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					if (this.IsToggleStateChanged(this.DataScope, this.rdlColumn, visibility.ToggleItem))
					{
						return !k;
					}
					return k;
				}
				return k;
			}
		}
		/// <summary>
		/// The post-decrement means a recorded level of 0 keeps the current scope and a level of 2
		/// moves to the grandparent. If the parent chain ends first, the result is false. Otherwise
		/// the key is built from that scope's Id, the toggle item name and the report's internal
		/// name.
		/// </summary>
		private bool IsToggleStateChanged(IDataScopeInternal scope, object owner, string toggleItem)
		{
			var rc = this.ParentTable.RenderingContext;
			if (!rc.ToggleMap.TryGetValue(owner, out var toggleHierarchyLevel))
			{
				return false;
			}

			while (scope != null && toggleHierarchyLevel-- > 0)
			{
				scope = scope.Parents.FirstOrDefault() as IDataScopeInternal;
			}

			return scope != null && rc.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(scope.Id, toggleItem, rc.ReportInternalName));
		}
		public string ToggleItem
		{
			get
			{
				// Null when the column has no Visibility.
				return this.rdlColumn.Visibility?.ToggleItem;
			}
		}
		public AutoWidth AutoWidth
		{
			get
			{
				return this.rdlColumn.AutoWidth;
			}
		}
	}
}

/*
 * Wraps one table column definition for rendering: Width, AutoWidth and ToggleItem come straight
 * from the definition, while Hidden is worked out at render time. Hidden evaluates the column's
 * Hidden expression in its data scope. If a toggle item is named, Hidden flips that result when
 * the toggle state of a chosen ancestor scope has changed. That ancestor is found by climbing as
 * many first-parent links as the rendering context's toggle map records for this column
 * definition.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents PageReport table column.
	/// </summary>
	internal sealed class TableColumnComponent : ITableColumn, IToggleReceiver
	{
		#region private fields

		private readonly TableColumn columnDefinition;
		private Length width;
		private GrapeCity.ActiveReports.Rendering.Components.Table.Table table;
		private IDataScopeInternal dataScope;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the TableColumn class.
		/// </summary>
		/// <param name="table">Instance of table.</param>
		/// <param name="rdlColumn">PageReport table column.</param>
		internal TableColumnComponent(GrapeCity.ActiveReports.Rendering.Components.Table.Table table, TableColumn rdlColumn, IDataScopeInternal dataScope)
		{
			// Only the definition is checked here. Hidden casts DataScope, and
			// IsToggleStateChanged reads Table.RenderingContext.
			if (rdlColumn == null)
			{
				throw new ArgumentNullException("rdlColumn");
			}

			this.columnDefinition = rdlColumn;
			this.Table = table;
			this.DataScope = dataScope;

			// Width is read from the definition once, here, rather than on every access.
			this.Width = rdlColumn.Width;
		}

		#endregion

		/// <summary>
		/// Gets width.
		/// </summary>
		public Length Width
		{
			get { return width; }

			private set { width = value ; }
		}

		/// <summary>
		/// Gets table.
		/// </summary>
		internal GrapeCity.ActiveReports.Rendering.Components.Table.Table Table
		{
			get { return table; }
			private set { table = value; }
		}

		/// <summary>
		/// Gets data scope.
		/// </summary>
		public IDataScopeInternal DataScope
		{
			get { return dataScope; }
			private set { dataScope = value; }
		}

		/// <summary>
		/// Gets a value indicating whether hidden.
		/// </summary>
		public bool Hidden
		{
			get
			{
				var visibility = columnDefinition.Visibility;
				if (visibility == null)
				{
					return false;
				}

				// The data scope must implement IExpressionEvaluatorService, or this cast throws.
				var isHidden = ((IExpressionEvaluatorService)DataScope).Evaluate<bool>(visibility.Hidden);

				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					// Visibility is toggled/bindable for this item.
					var isToggled = this.IsToggleStateChanged(this.DataScope, this.columnDefinition, visibility.ToggleItem);
					// For example, with isHidden true and the toggle state changed, the column is
					// shown; with the state unchanged, it stays hidden.
					return isToggled ? !isHidden : isHidden;
				}

				return isHidden;
			}
		}

		/// <summary>
		/// Returns false when the owner has no entry in ToggleMap. Otherwise the stored level says
		/// how far up the scope chain the toggle state is kept. The key is built from that
		/// ancestor's Id, the toggle item name and the report's internal name.
		/// </summary>
		private bool IsToggleStateChanged(IDataScopeInternal dataScope, object owner, string toggleItemName)
		{
			var context = this.Table.RenderingContext;
			int hierarchyLevel;
			if (!context.ToggleMap.TryGetValue(owner, out hierarchyLevel))
			{
				return false;
			}

			// The post-decrement makes the loop run exactly hierarchyLevel times, so level 0 keeps
			// the current scope and level 2 reaches the grandparent. If the chain ends first, the
			// scope becomes null and the result is false.
			while (dataScope != null && hierarchyLevel-- > 0)
			{
				dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
			}

			return dataScope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(dataScope.Id, toggleItemName, context.ReportInternalName));
		}

		/// <summary>
		/// Gets toggle item.
		/// </summary>
		public string ToggleItem
		{
			get
			{
				return columnDefinition.Visibility?.ToggleItem;
			}
		}

		/// <summary>
		/// Gets auto width.
		/// </summary>
		public AutoWidth AutoWidth
		{
			get
			{
				return columnDefinition.AutoWidth;
			}
		}
	}
}

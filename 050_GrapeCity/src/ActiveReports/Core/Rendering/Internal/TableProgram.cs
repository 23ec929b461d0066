/*
 * Compiles a table's per-page detail limit and precomputes column and detail visibility when it
 * does not depend on data. Columns is filled only if every column's visibility is static;
 * otherwise it stays null and column visibility has to be resolved elsewhere.
 * DetailsStaticallyHidden reports details whose hidden flag is a constant true.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Program to build/retrieve/update/render <see cref="T:GrapeCity.ActiveReports.PageReportModel.Table" /> instance
	/// </summary>
	/// <seealso cref="T:GrapeCity.ActiveReports.Rendering.Components.DataRegionProgram`1" />
	internal sealed class TableProgram : DataRegionProgram<Table>
	{
		/// <summary>
		/// Fixed column description built once from the definition; it reports an empty toggle item
		/// because it is only created when no column has a toggle item.
		/// </summary>
		private sealed class TableColumnItem : ITableColumn, IToggleReceiver
		{
			private Length width;

			private bool hidden;

			private AutoWidth autoWidth;

			public TableColumnItem(Length width, bool hidden, AutoWidth auto)
			{
				AutoWidth = auto;
				Width = width;
				Hidden = hidden;
			}

			public Length Width
			{
				get
				{
					return width;
				}
				private set
				{
					width = value;
				}
			}

			public bool Hidden
			{
				get
				{
					return hidden;
				}
				private set
				{
					hidden = value;
				}
			}

			public string ToggleItem
			{
				get
				{
					return string.Empty;
				}
			}

			public AutoWidth AutoWidth
			{
				get
				{
					return autoWidth;
				}
				private set
				{
					autoWidth = value;
				}
			}
		}

		public readonly IItemCollection<ITableColumn> Columns;

		private readonly bool detailsStaticallyHidden;

		public readonly EvalFunc<int> MaxDetailsPerPage;

		public TableProgram(IProgramServices services, Table item, Content dataContent)
			: base(services, item, dataContent)
		{
			MaxDetailsPerPage = CompileExpression(item.MaxDetailsPerPage, 0);
			// A single toggled or non-constant column visibility leaves Columns null for the whole
			// table.
			if (base.Definition.TableColumns.Cast<TableColumn>().All(column => IsStaticVisibility(column.Visibility)))
			{
				Columns = (from TableColumn col in base.Definition.TableColumns
					let hidden = col.Visibility != null && EvalConst<bool>(col.Visibility.Hidden)
					select (ITableColumn)new TableColumnItem(col.Width, hidden, col.AutoWidth)).ToItemCollection();
			}
			// Details are marked hidden only when their visibility is both constant and evaluates
			// to true; a null Visibility leaves the details visible.
			if (base.Definition.Details != null && base.Definition.Details.Visibility != null && IsStaticVisibility(base.Definition.Details.Visibility) && EvalConst<bool>(base.Definition.Details.Visibility.Hidden))
			{
				detailsStaticallyHidden = true;
			}
		}

		public bool DetailsStaticallyHidden
		{
			get
			{
				return detailsStaticallyHidden;
			}
		}

		/// <summary>
		/// Static means evaluable without data: null visibility counts as static, any toggle item
		/// makes it dynamic, and otherwise only a constant Hidden expression qualifies.
		/// </summary>
		private static bool IsStaticVisibility(Visibility visibility)
		{
			if (visibility == null)
			{
				return true;
			}
			if (!string.IsNullOrEmpty(visibility.ToggleItem))
			{
				return false;
			}
			return visibility.Hidden.IsConstant;
		}
	}
}

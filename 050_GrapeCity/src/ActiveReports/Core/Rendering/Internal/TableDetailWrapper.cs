/*
 * Wraps a table's Details definition as a rendering detail section bound to one data scope. Rows
 * are built once, on first read, by making a row renderer per definition row and passing them to
 * the table's CreateRows. The render components are the cells of those rows. Page-break settings
 * come from the grouping, with None or PageBreak used when there is no grouping or the break is
 * disabled. Hidden combines the Hidden expression with toggle state. For a recursive group whose
 * toggle item sits inside its own rows, visibility instead follows the chain of parent group
 * levels, and level 0 is never hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Table;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Table = GrapeCity.ActiveReports.PageReportModel.Table;
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
	internal class TableDetailWrapper : RenderComponent, ITableDetail
	{
		private readonly Table table;
		private readonly PageReportModel.Details definition;
		private readonly bool hasRecursiveParent;
		private IItemCollection<ITableRow> rows;
		private IDataScopeInternal dataScope;
		/// <summary>
		/// Evaluated in a data scope to get the recursion level of the current group instance; 0 is
		/// the top level.
		/// </summary>
		private static readonly ExpressionInfo LevelExpression = ExpressionInfo.FromString("=Level()");

		/// <summary>
		/// When noRecChild is set for a recursive group with a toggle item, an empty toggle is
		/// recorded for this scope's key, unless the key is ReportItemKey.Null.
		/// </summary>
		public TableDetailWrapper(Table table, PageReportModel.Details definition, IDataScopeInternal dataScope, bool noRecChild = false)
		{
			this.table = table;
			this.definition = definition;
			this.DataScope = dataScope;
			this.hasRecursiveParent = IsRecursiveGroup(this.definition);
			var t = this.ToggleItem;
			if (noRecChild && hasRecursiveParent && t != null)
			{
				var key = dataScope.GetToggleItemKey(table.RenderingContext, definition, t);
				if (!key.Equals(ReportItemKey.Null))
				{
					table.RenderingContext.Interactivity.ToggleStates.SetEmptyToggle(key);
				}
			}
		}

		/// <summary>
		/// Lets callers holding only this component reach its data scope; other service types go to
		/// the base class.
		/// </summary>
		public override object GetService(Type serviceType)
		{
			if (serviceType == typeof(IDataScopeInternal))
			{
				return this.DataScope;
			}
			return base.GetService(serviceType);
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

		public IItemCollection<ITableRow> Rows
		{
			get
			{
				if (this.rows == null)
				{
					// The second null check makes a caller that waited on the lock return the
					// collection the first caller built, instead of building it again.
					lock (this)
					{
						if (this.rows != null)
						{
							return this.rows;
						}
						// ToArray creates every row renderer, one per definition row and in order,
						// before CreateRows receives them.
						var e = (from b in this.definition.TableRows select this.CreateRow(b)).ToArray();
						return this.rows = this.table.CreateRows(this.definition.TableRows, e, this.DataScope).ToItemCollection();
					}
				}
				return this.rows;
			}
		}

		public PageBreakLocation PageBreak
		{
			get
			{
				if (this.definition.Grouping != null)
				{
					var x = this.definition.Grouping.PageBreak;
					// Disabled is evaluated in this detail's scope; when it is true the break
					// location is replaced by None.
					if (!DataScope.Evaluate<bool>(x.Disabled))
					{
						return x.BreakLocation;
					}
					return PageBreakLocation.None;
				}
				else
				{
					return PageBreakLocation.None;
				}
			}
		}
		public EndSection EndSection
		{
			get
			{
				if (this.definition.Grouping != null)
				{
					var x = this.definition.Grouping.PageBreak;
					// A disabled break still yields PageBreak here, the same value used when there
					// is no grouping.
					if (!DataScope.Evaluate<bool>(x.Disabled))
					{
						return x.NewPage.ToEndSection();
					}
					else
					{
						return EndSection.PageBreak;
					}
				}
				else
				{
					return EndSection.PageBreak;
				}
			}
		}
		public bool KeepTogether
		{
			get
			{
				return this.definition.KeepTogether;
			}
		}
		public bool NewSection
		{
			get
			{
				return this.definition.Grouping != null && this.definition.Grouping.NewSection;
			}
		}
		public override IEnumerable<IRenderComponent> RenderComponents
		{
			get
			{
				return this.Rows.SelectMany(a => a.Cells, (a, b) => b);
			}
		}

		/// <summary>
		/// Details carry no group identity, so these group members return null or fixed defaults;
		/// CustomProperties is a new empty collection on each read.
		/// </summary>
		object IGroup.LabelValue
		{
			get
			{
				return null;
			}
		}

		string IGroup.Custom
		{
			get
			{
				return null;
			}
		}

		string IGroup.Name
		{
			get
			{
				return null;
			}
		}

		string IGroup.DataElementName
		{
			get
			{
				return null;
			}
		}

		public string Label
		{
			get
			{
				return null;
			}
		}

		DataElementOutput IGroup.DataElementOutput
		{
			get
			{
				return DataElementOutput.ContentsOnly;
			}
		}

		string IGroup.DataCollectionName
		{
			get
			{
				return null;
			}
		}

		CustomPropertyCollection IGroup.CustomProperties
		{
			get
			{
				return new CustomPropertyCollection();
			}
		}

		public bool Hidden
		{
			get
			{
				var visibility = this.definition.Visibility;
				if (visibility == null)
				{
					return false;
				}
				var f = this.DataScope.Evaluate<bool>(visibility.Hidden);
				// True only for a recursive grouping whose toggle item names a report item inside
				// this detail's own rows.
				var noRecChild = hasRecursiveParent && HasToggleItemInRows(this.definition);
				// Top-level rows of such a recursion stay visible even when the Hidden expression
				// is true.
				if (f && noRecChild && DataScope.Evaluate<int>(LevelExpression) == 0)
				{
					return false;
				}
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					if (!noRecChild)
					{
						if (this.IsToggleStateChanged(this.DataScope, this.definition, visibility.ToggleItem))
						{
							return !f;
						}
						return f;
					}
					else
					{
						// If the scope is not a group scope, the cast yields null and the plain
						// Hidden value is returned.
						return IsHiddenInRecursion(this.DataScope as GroupDataScope, visibility.ToggleItem, f);
					}
				}
				return f;
			}
		}
		/// <summary>
		/// A grouping counts as recursive when it has a non-empty Parent expression.
		/// </summary>
		internal static bool IsRecursiveGroup(PageReportModel.Details det)
		{
			var p = det?.Grouping?.Parent;
			return p != null && !p.IsEmptyString;
		}
		internal static bool HasToggleItemInRows(PageReportModel.Details details)
		{
			if (details == null)
			{
				return false;
			}
			var toggleItem = details.Visibility?.ToggleItem ?? string.Empty;
			// Names are compared case-insensitively across every report item in every cell of
			// every row.
			return details.TableRows.SelectMany(a => a.TableCells, (a, b) => b).SelectMany(a => a.ReportItems, (a, b) => b).Any(a => string.Equals(toggleItem, a.Name, StringComparison.InvariantCultureIgnoreCase));
		}
		/// <summary>
		/// Example: a level-2 row with Hidden true and parent P1 at level 1. The toggle at P1 is
		/// checked, then the recursive call checks P1's parent P0, and the call at P0 returns false
		/// because P0 is at level 0. So the row is shown only if the toggles at both P1 and P0 have
		/// been changed. Any ancestor whose adjusted value is true hides it.
		/// </summary>
		private bool IsHiddenInRecursion(GroupDataScope ds, string toggleItem, bool hiddenExpr)
		{
			if (ds == null)
			{
				return hiddenExpr;
			}
			if (ds.Evaluate<int>(LevelExpression) == 0)
			{
				return false;
			}
			if (!(ds.ParentLevel is GroupDataScope parent))
			{
				return hiddenExpr;
			}
			return (this.table.RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(((IDataScope)parent).Id, toggleItem, this.table.RenderingContext.ReportInternalName)) ? !hiddenExpr : hiddenExpr) || IsHiddenInRecursion(parent, toggleItem, hiddenExpr);
		}
		/// <summary>
		/// Here the owner looked up in the toggle map is the Details definition; the parent scopes
		/// are walked as for columns.
		/// </summary>
		private bool IsToggleStateChanged(IDataScopeInternal scope, object owner, string toggleItem)
		{
			var rc = this.table.RenderingContext;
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
				return this.definition.Visibility?.ToggleItem;
			}
		}

		/// <summary>
		/// The table's Program is cast to TableProgram, and the cast throws if it is any other
		/// type.
		/// </summary>
		private TableRowRenderer CreateRow(TableRow row)
		{
			return new TableRowRenderer(row, this.table.Definition, (TableProgram)this.table.Program);
		}
	}
}

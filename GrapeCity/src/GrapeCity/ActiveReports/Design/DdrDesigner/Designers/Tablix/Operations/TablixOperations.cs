/*
 * Implements the design-time edits of a tablix grid: adding rows, columns, groups and totals,
 * removing rows, columns and groups, merging and splitting cells, rescaling and validating. Each
 * operation reads the current selection from a TablixOperationContext and changes the designer's
 * column hierarchy, row hierarchy, corner and body. Hierarchy changes go through ProcessHierarchy.
 * It mirrors the designer member tree as NodeImpl nodes, lets a TreeOperations routine reshape
 * that tree, then clears and rebuilds the designer member collections from it. The corner and body
 * grids are then patched to match, the component size is adjusted, and removed report items are
 * destroyed after selection moves off them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
	using Tablix = GrapeCity.ActiveReports.PageReportModel.Tablix;
	/// <summary>
	/// Stateless entry points. Each public Can* method answers whether its matching action applies
	/// to the current selection, and the action reads the same selection again when it runs.
	/// </summary>
	internal static class TablixOperations
	{
		#region Add column/row

		/// <summary>
		/// Only the first selected cell decides, with filled cells taken before empty ones. Generic
		/// Before/After is refined by that cell's area before the Targeter check, because Convert
		/// throws on the unrefined values.
		/// </summary>
		public static bool CanAddColumn(TablixOperationContext a, TablixAddOperation b)
		{
            TxCell selection = a.SelectedCells.Concat(a.SelectedEmptyCells).FirstOrDefault();
            if (selection == null)
            {
                return false;
            }
            // The final true selects the column axis both for refinement and for finding the
            // initial target.
            return IsOperationAvailable(a, RefineOperation(a, selection, b, true), true);
		}

		public static bool CanAddRow(TablixOperationContext a, TablixAddOperation b)
		{
            TxCell selection = a.SelectedCells.Concat(a.SelectedEmptyCells).FirstOrDefault();
            if (selection == null)
            {
                return false;
            }
			// Same rule as CanAddColumn, with false selecting the row axis.
			return IsOperationAvailable(a, RefineOperation(a, selection, b, false), false);
		}

		public static void AddColumn(TablixOperationContext a, TablixAddOperation b)
		{
			AddColumnRow(a, b, true);
		}

		public static void AddRow(TablixOperationContext a, TablixAddOperation b)
		{
			AddColumnRow(a, b, false);
		}

		/// <summary>
		/// The flag is true for a column and false for a row. The steps are: refine the operation,
		/// resolve the target node, build axis-specific callbacks, dispatch to a core add routine,
		/// keep the selection, then refit the size. With no selected cell the call does nothing.
		/// </summary>
		private static void AddColumnRow(TablixOperationContext a, TablixAddOperation b, bool c)
		{
            TxCell selection = a.SelectedCells.Concat(a.SelectedEmptyCells).FirstOrDefault();
            if (selection == null)
            {
                return;
            }
            var designer = a.ViewModel.Designer;
            var td = designer.InternalDesigner;
			TablixAddOperation refinedBinaryOperation = RefineOperation(a, selection, b, c);
			// Inside-adjacent inserts need an inner level. GenerateEmptyLeafs first gives every
			// grouped or headed leaf of the same axis an empty headerless child, and it runs
			// before Targetify so that Targetify can see those new leaves.
			if (refinedBinaryOperation == TablixAddOperation.InsideAdjacentBefore || refinedBinaryOperation == TablixAddOperation.InsideAdjacentAfter)
			{
				GenerateEmptyLeafs(c ? td.ColumnHierarchy.Members : td.RowHierarchy.Members, !c);
			}
			INode target = Targetify(a, refinedBinaryOperation, c);

			bool before = refinedBinaryOperation.IsBeforeOperation();

            Func<ReportItem> createReportItem = a.ViewModel.Designer.DefaultReportItem;
			// For plain row and column adds the main member is a static member. It has a header of
			// the requested size, or no header when that size is zero.
			Func<Length, TablixMember> getDynamicMember = size => StaticMember(size, createReportItem);
            // The pre-edit size is what a parent grid is scaled back to. The width and height
            // locals are running totals that the updateComponentSize lambdas grow and write back
            // through SetWidth and SetHeight.
            var componentWidth = designer.ComponentWidth;
            var componentHeight = designer.ComponentHeight;
			Length width = designer.ComponentWidth, height = designer.ComponentHeight;
            Action<TablixMember, Length> addColumnToBody;
            Action<TablixMember> addColumnRowToCorner;
            Action<Length> updateComponentSize;
            if (c)
            {
                // The body callback receives (member, size), while AddColumnToBody and
                // AddRowToBody take (context, size, member), hence the reordering.
                addColumnToBody = (a1, b1) => AddColumnToBody(a, b1, a1);
                addColumnRowToCorner = a1 => AddColumnToCorner(a, a1, before);
                // The lambda captures width by reference, so repeated calls accumulate. For
                // example, a 4in tablix given a 1in column is set to 5in.
                updateComponentSize = v => SetWidth(designer, width += v);
            }
            else
            {
                addColumnToBody = (a1, b1) => AddRowToBody(a, b1, a1);
                addColumnRowToCorner = a1 => AddRowToCorner(a, a1, before);
                updateComponentSize = v => SetHeight(designer, height += v);
            }
            // New cells use the view model's default cell width for columns or default cell height
            // for rows, not the target's size.
            Length initialSize = c ? a.ViewModel.DefaultCellWidth : a.ViewModel.DefaultCellHeight;
			// Every adjacent variant shares AddAdjacent, which adds a body column or row.
			// Crosswise variants other than OutsideCrosswiseBefore add a level through
			// AddInsideCrosswise. OutsideCrosswiseBefore wraps the target in a new outer member.
			// Unlisted values do nothing here.
			switch (refinedBinaryOperation)
			{
				case TablixAddOperation.InsideAdjacentBefore:
				case TablixAddOperation.InsideAdjacentAfter:
				case TablixAddOperation.OutsideAdjacentBefore:
				case TablixAddOperation.OutsideAdjacentAfter:
				case TablixAddOperation.AdjacentBefore:
				case TablixAddOperation.AdjacentAfter:
                    AddAdjacent(a, target, getDynamicMember, createReportItem, initialSize, before, addColumnToBody, updateComponentSize);
					break;
				case TablixAddOperation.InsideCrosswiseBefore:
				case TablixAddOperation.InsideCrosswiseAfter:
				case TablixAddOperation.CrosswiseBefore:
				case TablixAddOperation.CrosswiseAfter:
                    AddInsideCrosswise(a, target, createReportItem, initialSize, before, addColumnRowToCorner, updateComponentSize);
					break;
				case TablixAddOperation.OutsideCrosswiseBefore:
				    AddOutsideCrosswise(a, target, getDynamicMember, createReportItem, initialSize, addColumnRowToCorner, updateComponentSize);
					break;
			}
			// Inserting before shifts the selected indices. KeepSelected is set on the descriptor
			// at the lowest selected index, which is the one whose index the insert changed.
			if (before)
			{
				KeepSelectedTxMember(a, c);
			}
			// In a parent grid the tablix is scaled back to its pre-edit size, so the new column
			// shrinks its neighbours. For example, 5in back to 4in is a 0.8 ratio. FPL reports
			// instead scale from the tracked size to whatever size the designer now reports, and
			// Fit skips a ratio of exactly 1.
			if (a.ViewModel.IsParentGrid)
			{
                Fit(designer, new DesignSize(componentWidth, componentHeight));
            }
            else if (a.ViewModel.IsFplReport)
            {
                Fit(designer, new DesignSize(width, height), new DesignSize(designer.ComponentWidth, designer.ComponentHeight));
            }
        }

		/// <summary>
		/// Only Before and After are rewritten; every other value passes through. For a column add,
		/// a Corner or RowHierarchy cell gives CrosswiseBefore/After, a new level of row headers. A
		/// Body or ColumnHierarchy cell gives AdjacentBefore/After, a sibling column. Rows use the
		/// mirror rule, with Corner or ColumnHierarchy cells producing crosswise operations.
		/// </summary>
		private static TablixAddOperation RefineOperation(TablixOperationContext a, TxCell b, TablixAddOperation c, bool d)
		{
			if (c != TablixAddOperation.Before && c != TablixAddOperation.After)
			{
				return c;
			}
			Areas sourceArea = b.Area;
			if (d)
			{
				if (sourceArea == Areas.Corner || sourceArea == Areas.RowHierarchy)
				{
					return c == TablixAddOperation.Before ? TablixAddOperation.CrosswiseBefore : TablixAddOperation.CrosswiseAfter;
				}
				return c == TablixAddOperation.Before ? TablixAddOperation.AdjacentBefore : TablixAddOperation.AdjacentAfter;
			}
			if (sourceArea == Areas.Corner || sourceArea == Areas.ColumnHierarchy)
			{
				return c == TablixAddOperation.Before ? TablixAddOperation.CrosswiseBefore : TablixAddOperation.CrosswiseAfter;
			}
			return c == TablixAddOperation.Before ? TablixAddOperation.AdjacentBefore : TablixAddOperation.AdjacentAfter;
		}

		#endregion

		#region Add column/row group

		/// <summary>
		/// Group operations are never refined, so they go straight to the availability check.
		/// </summary>
		public static bool CanAddColumnGroup(TablixOperationContext a, TablixAddOperation b)
		{
			return IsOperationAvailable(a, b, true);
		}

		public static bool CanAddRowGroup(TablixOperationContext a, TablixAddOperation b)
		{
			return IsOperationAvailable(a, b, false);
		}

		public static void AddColumnGroup(TablixOperationContext a, TablixAddOperation b)
		{
			AddColumnRowGroup(a, b, true);
		}

		public static void AddRowGroup(TablixOperationContext a, TablixAddOperation b)
		{
			AddColumnRowGroup(a, b, false);
		}

		/// <summary>
		/// nonCrosswise marks adjacent-group operations. alterComponent picks the axis whose body
		/// and size change. An adjacent column group adds a body column and widens the tablix. A
		/// parent or child column group adds a level of column headers, which is a new visual row,
		/// so corner rows and height change instead.
		/// </summary>
		private static void AddColumnRowGroup(TablixOperationContext a, TablixAddOperation b, bool c)
		{
            var designer = a.ViewModel.Designer;
            var target = Targetify(a, b, c);
			var nonCrosswise = b == TablixAddOperation.AdjacentGroupBefore || b == TablixAddOperation.AdjacentGroupAfter;
			var alterComponent = nonCrosswise ? c : !c;
			var targetComponent = (TablixMember)target.Item;
			// The new group member gets a header when the target has one, or for any crosswise
			// operation. An adjacent group next to a headerless member stays headerless.
			var dynamicMemberHeaderRequired = targetComponent.TablixHeader != null || !nonCrosswise;

            Func<ReportItem> createReportItem = a.ViewModel.Designer.DefaultReportItem;
			// Each new group's name is taken from the view model's GenerateGroupName for this
			// axis. Only the name is set on the Grouping here.
			Func<Length, TablixMember> getDynamicMember = size => DynamicMember(size, createReportItem, a.ViewModel.GenerateGroupName(c, null), dynamicMemberHeaderRequired);
            var componentWidth = designer.ComponentWidth;
            var componentHeight = designer.ComponentHeight;
            Length width = designer.ComponentWidth, height = designer.ComponentHeight;
            Action<TablixMember, Length> addColumnToBody;
            Action<TablixMember> addColumnRowToCorner;
            Action<Length> updateComponentSize;
            if (alterComponent)
            {
                // ChildGroup is tested first because IsBeforeOperation throws for ParentGroup and
                // ChildGroup. A parent group is therefore added before, a child group after, and
                // the others follow their Before/After suffix. The else branch computes the same
                // value.
                bool before = b != TablixAddOperation.ChildGroup && (b == TablixAddOperation.ParentGroup ||
                                                                     b.IsBeforeOperation());

                addColumnToBody = (a1, b1) => AddColumnToBody(a, b1, a1);
                addColumnRowToCorner = a1 => AddColumnToCorner(a, a1, before);
                updateComponentSize = v => SetWidth(designer, width += v);
            }
            else
            {
                bool before = b != TablixAddOperation.ChildGroup && (b == TablixAddOperation.ParentGroup ||
                                                                     b.IsBeforeOperation());
                addColumnToBody = (a1, b1) => AddRowToBody(a, b1, a1);
                addColumnRowToCorner = a1 => AddRowToCorner(a, a1, before);
                updateComponentSize = v => SetHeight(designer, height += v);
            }
            // The size follows the axis being altered, not the flag. A parent column group
            // therefore uses the default cell height.
            Length initialSize = alterComponent ? a.ViewModel.DefaultCellWidth : a.ViewModel.DefaultCellHeight;
			// ParentGroup inserts a grouped member around the target, ChildGroup inserts one
			// beneath it, and adjacent groups add a grouped sibling plus a body column or row.
			// Only the adjacent branch keeps the selection.
			switch (b)
			{
				case TablixAddOperation.ParentGroup:
                    AddOutsideCrosswise(a, target, getDynamicMember, createReportItem, initialSize, addColumnRowToCorner, updateComponentSize);
                    break;
                case TablixAddOperation.ChildGroup:
                    AddChildCrosswise(a, target, getDynamicMember, createReportItem, initialSize, addColumnRowToCorner, updateComponentSize);
                    break;
                case TablixAddOperation.AdjacentGroupBefore:
				case TablixAddOperation.AdjacentGroupAfter:
                    bool before = b.IsBeforeOperation();
                    AddAdjacent(a, target, getDynamicMember, createReportItem, initialSize, before, addColumnToBody, updateComponentSize);
                    if (before)
					{
						KeepSelectedTxMember(a, alterComponent);
					}
					break;
			}
            // Same refit rule as AddColumnRow. A parent grid returns to its original size; an FPL
            // report scales from the tracked size to the reported size.
            if (a.ViewModel.IsParentGrid)
			{
                Fit(designer, new DesignSize(componentWidth, componentHeight));
            }
            else if (a.ViewModel.IsFplReport)
            {
                Fit(designer, new DesignSize(width, height), new DesignSize(designer.ComponentWidth, designer.ComponentHeight));
			}
		}

		#endregion

		#region Targetify

		/// <summary>
		/// A null initial target means this selection and operation pair is not supported on this
		/// axis. For corner selections the method returns true without asking Targeter.
		/// </summary>
		private static bool IsOperationAvailable(TablixOperationContext a, TablixAddOperation b, bool c)
		{
			AddOperation op = b.Convert();
			var initialTarget = DetermineInitialTarget(a, op, c);
			if (initialTarget == null)
			{
				return false;
			}
			if (a.IsInitiatedFromCorner())
			{
				//Actual tree for corner situations may differ from what is shown in visual.
				return true;
			}
			bool ret = Targeter.IsOperationAvailable(initialTarget, op);
			return ret;
		}

		/// <summary>
		/// Targeter may move the target from the selected node to the node the operation really
		/// applies to. Corner selections keep the level node chosen by DetermineInitialTarget.
		/// </summary>
		private static INode Targetify(TablixOperationContext a, TablixAddOperation b, bool c)
		{
			var op = b.Convert();
			var initialTarget = DetermineInitialTarget(a, op, c);
            return a.IsInitiatedFromCorner()
                ? //Actual tree for corner situations may differ from what is shown in visual.
                  initialTarget
                : Targeter.Targetify(initialTarget, op);
		}

		/// <summary>
		/// Maps the designer-facing operation onto the tree operation. Group operations become the
		/// Colored* forms. Before/After throw because callers must run RefineOperation first, and
		/// any value without a case also throws.
		/// </summary>
		private static AddOperation Convert(this TablixAddOperation a)
		{
			switch (a)
			{
				case TablixAddOperation.ParentGroup:
					return AddOperation.ColoredParent;
				case TablixAddOperation.ChildGroup:
					return AddOperation.ColoredChild;
				case TablixAddOperation.AdjacentGroupBefore:
					return AddOperation.ColoredAdjacentBefore;
				case TablixAddOperation.AdjacentGroupAfter:
					return AddOperation.ColoredAdjacentAfter;
				case TablixAddOperation.InsideAdjacentBefore:
					return AddOperation.InsideAdjacentBefore;
				case TablixAddOperation.InsideAdjacentAfter:
					return AddOperation.InsideAdjacentAfter;
				case TablixAddOperation.InsideCrosswiseBefore:
					return AddOperation.InsideCrosswiseBefore;
				case TablixAddOperation.InsideCrosswiseAfter:
					return AddOperation.InsideCrosswiseAfter;
				case TablixAddOperation.OutsideAdjacentBefore:
					return AddOperation.OutsideAdjacentBefore;
				case TablixAddOperation.OutsideAdjacentAfter:
					return AddOperation.OutsideAdjacentAfter;
				case TablixAddOperation.OutsideCrosswiseBefore:
					return AddOperation.OutsideCrosswiseBefore;
				case TablixAddOperation.Before:
				case TablixAddOperation.After:
					throw new InvalidOperationException("Common adding operation must be refined outside to more specific type: crosswise or adjacent");
				case TablixAddOperation.AdjacentBefore:
					return AddOperation.AdjacentBefore;
				case TablixAddOperation.AdjacentAfter:
					return AddOperation.AdjacentAfter;
				case TablixAddOperation.CrosswiseBefore:
					return AddOperation.CrosswiseBefore;
				case TablixAddOperation.CrosswiseAfter:
					return AddOperation.CrosswiseAfter;
				default:
					throw new InvalidOperationException("No corresponding adding operation exists.");
			}
		}

		private static bool IsInitiatedFromCorner(this TablixOperationContext a)
		{
            // Uses the same first-selection rule as the other operations, so an empty selection is
            // never treated as a corner selection.
            TxCell selection = a.SelectedCells.Concat(a.SelectedEmptyCells).FirstOrDefault();
            return selection != null && selection.Area == Areas.Corner;
		}

		/// <summary>
		/// Finds the starting node for an operation, or null when the pair is unsupported.
		/// Hierarchy cells on the operation's own axis take the single selected member, or
		/// otherwise the cell's member for adjacent or colored operations. Hierarchy cells on the
		/// other axis only allow crosswise operations. Body cells map to a leaf. Corner cells map
		/// to a level.
		/// </summary>
		private static INode DetermineInitialTarget(TablixOperationContext a, AddOperation b, bool c)
		{
            TxCell selection = a.SelectedCells.Concat(a.SelectedEmptyCells).FirstOrDefault();
            if (selection == null) return null;
			Areas sourceArea = selection.Area;
            //First step is to find actual selected node
		    var designer = a.ViewModel.Designer.InternalDesigner;
            switch (sourceArea)
			{
				case Areas.RowHierarchy:
				case Areas.ColumnHierarchy:
					// For example, adding a column from a column-header cell, or a row from a
					// row-header cell.
					if (c && sourceArea == Areas.ColumnHierarchy || !c && sourceArea == Areas.RowHierarchy)
					{
						// With exactly one selected member, that member is used for any operation
						// on this axis, crosswise ones included.
						if (a.SelectedMembers.Count == 1)
						{
							return a.SelectedMembers[0].Adapt();
						}
						if (b == AddOperation.AdjacentBefore || b == AddOperation.AdjacentAfter || b == AddOperation.InsideAdjacentBefore
							|| b == AddOperation.InsideAdjacentAfter || b == AddOperation.OutsideAdjacentBefore || b == AddOperation.OutsideAdjacentAfter || b == AddOperation.ColoredParent
							|| b == AddOperation.ColoredChild || b == AddOperation.ColoredAdjacentBefore || b == AddOperation.ColoredAdjacentAfter)
						{
							return selection.Member.Component.Adapt();
						}
						return null;
					}
					// A header cell of the other axis can only grow that axis by a level, so only
					// crosswise operations get a target.
					if (b == AddOperation.CrosswiseBefore || b == AddOperation.CrosswiseAfter || b == AddOperation.InsideCrosswiseBefore
						|| b == AddOperation.InsideCrosswiseAfter || b == AddOperation.OutsideCrosswiseBefore)
					{
						return selection.Member.Component.Adapt();
					}
					return null;
				case Areas.Body:
					//Note: due to possibility of spanned cells processing of body area has distinctions from processing of hierarchies
					if (c)
					{
						int firstBodyColumn = a.ViewModel.BodyRange.StartColumn;
						// Body cells map to leaves by position. If the body starts at visual
						// column 2 and the cell sits at column 5, i is 3, so the fourth
						// column-hierarchy leaf is taken. This relies on leaf order matching body
						// column order, the same order CalculateIndexForBody uses.
						int i = selection.Column.Index - firstBodyColumn;
						if (b == AddOperation.AdjacentBefore || b == AddOperation.AdjacentAfter || b == AddOperation.InsideAdjacentBefore
							|| b == AddOperation.InsideAdjacentAfter || b == AddOperation.OutsideAdjacentBefore || b == AddOperation.OutsideAdjacentAfter || b == AddOperation.ColoredParent
							|| b == AddOperation.ColoredChild || b == AddOperation.ColoredAdjacentBefore || b == AddOperation.ColoredAdjacentAfter)
						{
							return designer.Component.TablixColumnHierarchy.Adapt().FindLeafs().ToArray()[i];
						}
						return null;
					}
					// Rows use the same mapping with the row hierarchy's leaves and the body's
					// first row.
					int firstBodyRow = a.ViewModel.BodyRange.StartRow;
					int j = selection.Row.Index - firstBodyRow;
					if (b == AddOperation.AdjacentBefore || b == AddOperation.AdjacentAfter || b == AddOperation.InsideAdjacentBefore
						|| b == AddOperation.InsideAdjacentAfter || b == AddOperation.OutsideAdjacentBefore || b == AddOperation.OutsideAdjacentAfter || b == AddOperation.ColoredParent
						|| b == AddOperation.ColoredChild || b == AddOperation.ColoredAdjacentBefore || b == AddOperation.ColoredAdjacentAfter)
					{
						return designer.Component.TablixRowHierarchy.Adapt().FindLeafs().ToArray()[j];
					}
					return null;
				case Areas.Corner:
					if (b == AddOperation.CrosswiseBefore || b == AddOperation.CrosswiseAfter)
					{
						if (c)
						{
							var row = designer.Component.TablixRowHierarchy.Adapt();
							// Before uses the cell's first column and After its last column as the
							// level. The first node at that level that passes HasSize is the
							// target. For a corner cell spanning columns 1 to 2 with
							// CrosswiseAfter, level 2 of the row hierarchy is used.
							int i = b == AddOperation.CrosswiseBefore ? selection.StartColumnIndex : selection.EndColumnIndex;
							return row.FindNodesAtLevel(i, v => v.HasSize()).First();
						}
						var col = designer.Component.TablixColumnHierarchy.Adapt();
						int m = b == AddOperation.CrosswiseBefore ? selection.StartRowIndex : selection.EndRowIndex;
						return col.FindNodesAtLevel(m, v => v.HasSize()).First();
					}
					return null;
			}
            return null;
		}

		#endregion

		#region Core add

		//Basement for all adding operations
		private static void AddOutsideCrosswise(TablixOperationContext a, INode b, Func<Length, TablixMember> c, Func<ReportItem> d, Length e, Action<TablixMember> f, Action<Length> g)
		{
            // Creates the main member once and lets TreeOperations place it as a new level around
            // the target, filling the other branches with same-size static members. The corner
            // level is added afterwards because AddLevelToCorner reads the member's Level, which
            // needs the member already in the rebuilt tree. The component then grows by one
            // default size.
            Length size = e;
            Func<ReportItem> createReportItem = d;
            TablixMember mainMember = c.Invoke(size);
            ProcessHierarchy(a, b, x => TreeOperations.AddOutsideCrosswise(x, new NodeImpl(mainMember), () => new NodeImpl(StaticMember(size, createReportItem))));
			f.Invoke(mainMember);
            g.Invoke(size);
		}

		private static void AddInsideCrosswise(TablixOperationContext a, INode b, Func<ReportItem> c, Length d, bool e, Action<TablixMember> f, Action<Length> g)
		{
			// The satellite factory records each member it makes in pivot. The corner callback
			// therefore receives the last static member TreeOperations requested.
			TablixMember pivot = null;
		    var createReportItem = c;
			Func<TablixMember> generateSatelliteMember = () => pivot = StaticMember(d, createReportItem);
            ProcessHierarchy(a, b, x => TreeOperations.AddInsideCrosswise(x, () => new NodeImpl(generateSatelliteMember.Invoke()), e));
			f.Invoke(pivot);
            g.Invoke(d);
		}

		private static void AddChildCrosswise(TablixOperationContext a, INode b, Func<Length, TablixMember> c, Func<ReportItem> d, Length e, Action<TablixMember> f, Action<Length> g)
		{
            // Same flow as AddOutsideCrosswise, except the main member is inserted beneath the
            // target as a child level.
            Length size = e;
            Func<ReportItem> createReportItem = d;
            TablixMember mainMember = c.Invoke(size);
            ProcessHierarchy(a, b, x => TreeOperations.AddChildCrosswise(x, new NodeImpl(mainMember), () => new NodeImpl(StaticMember(size, createReportItem))));
			f.Invoke(mainMember);
            g.Invoke(size);
		}

		private static void AddAdjacent(TablixOperationContext a, INode b, Func<Length, TablixMember> c, Func<ReportItem> d, Length e, bool f, Action<TablixMember, Length> g, Action<Length> h)
		{
			// TreeOperations.AddAdjacent asks for a main member sized like the node it passes, and
			// for static satellites of matching sizes elsewhere. pivot ends as the last main
			// member created, and the body gets a column or row at that member's leaf position.
			// That body column or row uses the default cell size, not the header size.
			TablixMember pivot = null;
            Func<Length, TablixMember> generateMainMember = c;
            Func<ReportItem> createReportItem = d;
            ProcessHierarchy(a, b, x => TreeOperations.AddAdjacent(x, 
				a1 =>
				{
					var a2 = generateMainMember.Invoke(a1.Size);
					return new NodeImpl(pivot = a2);
				}, 
				a2 => new NodeImpl(StaticMember(a2.Size, createReportItem)), 
				f));
            g.Invoke(pivot, e);
			h.Invoke(e);
		}

		private static void AddRowToCorner(TablixOperationContext a, TablixMember b, bool c)
		{
			AddLevelToCorner(a, b, c);
		}

		private static void AddColumnToCorner(TablixOperationContext a, TablixMember b, bool c)
		{
			AddLevelToCorner(a, b, c, true);
		}

		/// <summary>
		/// Keeps the corner grid consistent after a hierarchy level is added. A column level is a
		/// new row-header column; a row level is a new column-header row. Existing spans that
		/// straddle the insertion point are widened. Elsewhere a new cell or an empty placeholder
		/// is inserted. The final pass pads short rows.
		/// </summary>
		private static void AddLevelToCorner(TablixOperationContext a, TablixMember b, bool before, bool columnLevel = false)
		{
            var level = b.Adapt().Level();
            Func<ReportItem> createReportItem = a.ViewModel.Designer.DefaultReportItem;
            var bodyRange = a.ViewModel.BodyRange;
            var tablix = a.ViewModel.Designer.InternalDesigner;
            var cd = tablix.Corner;
			// When the corner has no rows, rows are created only if the body range starts at index
			// 0 on the extended axis. A column level gets one corner row per column-header row,
			// each with a single 1x1 cell. A row level gets one row holding StartColumn cells, and
			// only when StartColumn is above 0.
			if (cd.CornerRows.Count == 0)
			{
				if (columnLevel && bodyRange.StartColumn == 0 || !columnLevel && bodyRange.StartRow == 0)
				{
					if (columnLevel)
					{
                        Enumerable.Range(0, bodyRange.StartRow).ForEach(cs =>
						{
                            var row = new TxCornerRowDesigner(new TablixCornerRow());
							row.CornerCells.Add(new TxCornerCellDesigner(CornerCell(createReportItem, 1, 1)));
							cd.CornerRows.Insert(0, row);
						});
					}
					else if (bodyRange.StartColumn > 0)
					{
						var row = new TxCornerRowDesigner(new TablixCornerRow());
						row.CornerCells.AddRange(Enumerable.Range(0, bodyRange.StartColumn).Select(cs => new TxCornerCellDesigner(CornerCell(createReportItem))));
						cd.CornerRows.Insert(0, row);
					}
				}
			}
			else
			{
				if (columnLevel)
				{
					// Level is clamped so the insertion never goes past the existing header
					// columns.
					level = Math.Min(level, bodyRange.StartColumn);
					var newRow = new TablixCornerCell[bodyRange.StartRow];
					for (int i = 0; i < bodyRange.StartRow;)
					{
						var row = cd.CornerRows[i];
						TxCornerCellDesigner corner = null;
						int x = 0;
						// Scans left from the insertion column for the nearest cell with contents.
						// The scan starts at level when inserting before and at level-1 otherwise,
						// clamped to 0..StartColumn-1.
						for (int j = Math.Min(bodyRange.StartColumn - 1, Math.Max(0, before ? level : level - 1)); j >= 0; j--)
						{
							corner = row.CornerCells[j];
							x = j;
							if (corner.CellContents != null)
							{
								break;
							}
						}
						if (corner != null && corner.CellContents != null)
						{
							// A span crossing the insertion point absorbs the new column. For
							// example, a cell at x=0 with ColSpan 3 and level 1 gives 0<1 and 3>1,
							// so ColSpan becomes 4 and only a placeholder is inserted. Otherwise a
							// 1-wide cell with the same RowSpan is prepared.
							if (x < level && x + corner.CellContents.ColSpan > level)
							{
								corner.CellContents.ColSpan++;
							}
							else
							{
								newRow[i] = CornerCell(createReportItem, 1, corner.CellContents.RowSpan);
							}
							// The row index skips by the found cell's RowSpan, so rows covered by
							// a vertical span get a placeholder rather than their own new cell.
							i += corner.CellContents.RowSpan;
						}
						else
						{
							i++;
						}
					}
					for (int i = 0; i < bodyRange.StartRow; i++)
					{
						// A null entry becomes CornerCell with zero span, which has no contents
						// and acts as the placeholder for a covered position.
						cd.CornerRows[i].CornerCells.Insert(level, new TxCornerCellDesigner(newRow[i] ?? CornerCell(createReportItem, 0, 0)));
					}
				}
				else
				{
					// Row-level case: the mirror of the column case. It scans upward in each
					// corner column and widens RowSpan instead of ColSpan, then inserts one whole
					// new corner row at level.
					level = Math.Min(level, bodyRange.StartRow);
					var newColumn = new TablixCornerCell[bodyRange.StartColumn];
					for (int i = 0; i < bodyRange.StartColumn;)
					{
						TxCornerCellDesigner corner = null;
						int x = 0;
						for (int j = Math.Min(bodyRange.StartRow - 1, Math.Max(0, before ? level : level - 1)); j >= 0; j--)
						{
							corner = cd.CornerRows[j].CornerCells[i];
							x = j;
							if (corner.CellContents != null)
							{
								break;
							}
						}
						if (corner != null && corner.CellContents != null)
						{
							if (x < level && x + corner.CellContents.RowSpan > level)
							{
								corner.CellContents.RowSpan++;
							}
							else
							{
								newColumn[i] = CornerCell(createReportItem, corner.CellContents.ColSpan);
							}
							i += corner.CellContents.ColSpan;
						}
						else
						{
							i++;
						}
					}
					var row = new TxCornerRowDesigner(new TablixCornerRow());
					row.CornerCells.AddRange(newColumn.Select(a1 => new TxCornerCellDesigner(a1 ?? CornerCell(createReportItem, 0, 0))));
					cd.CornerRows.Insert(level, row);
				}
			}

            // Pads every corner row with empty cells up to StartColumn. Math.Max keeps the count
            // at zero for rows that already have enough cells.
            cd.CornerRows.ForEach(el => el.CornerCells.AddRange(Enumerable.Range(0, Math.Max(0, bodyRange.StartColumn - el.CornerCells.Count)).Select(by => CornerCell(createReportItem, 0, 0))));
		}

		/// <summary>
		/// The index is the new member's position among all leaves. Each row gets a cell there. If
		/// the cell already at that index is a placeholder covered by a span, the new cell is also
		/// a placeholder and the nearest content cell to the left widens. For example, [A(ColSpan
		/// 2), empty, B] inserting at 1 gives A ColSpan 3. Otherwise, including an append past the
		/// end, a fresh 1x1 cell is added.
		/// </summary>
		private static void AddColumnToBody(TablixOperationContext a, Length b, TablixMember c)
		{
			Func<ReportItem> getReportItem = a.ViewModel.Designer.DefaultReportItem;
            var td = a.ViewModel.Designer.InternalDesigner;
            int columnIndex = CalculateIndexForBody(c);
			td.Body.BodyColumns.Insert(columnIndex, new TxBodyColumnDesigner(new TablixColumn {Width = b}));
            foreach (var row in td.Body.BodyRows)
			{
				if (columnIndex < row.Cells.Count && row.Cells[columnIndex].CellContents == null)
				{
					row.Cells.Insert(columnIndex, new TxBodyCellDesigner(BodyCell(getReportItem, 0)));
					for (int i = columnIndex - 1; i >= 0; i--)
					{
						if (row.Cells[i].CellContents != null)
						{
							row.Cells[i].CellContents.ColSpan++;
							break;
						}
					}
				}
				else
				{
					row.Cells.Insert(columnIndex, new TxBodyCellDesigner(BodyCell(getReportItem)));
				}
			}
		}

		/// <summary>
		/// The cell count is copied from the first body row, so at least one row must exist. Every
		/// new cell is a 1x1 cell with the default item, and spans from neighbouring rows are not
		/// extended.
		/// </summary>
		private static void AddRowToBody(TablixOperationContext a, Length b, TablixMember c)
		{
            Func<ReportItem> createReportItem = a.ViewModel.Designer.DefaultReportItem;
            var td = a.ViewModel.Designer.InternalDesigner;
            int rowIndex = CalculateIndexForBody(c);
            var cellsCopy = td.Body.BodyRows.First().Cells.Select(by => new TxBodyCellDesigner(BodyCell(createReportItem)));
			var newRow = new TxBodyRowDesigner(new TablixRow {Height = b});
			newRow.Cells.AddRange(cellsCopy);
			td.Body.BodyRows.Insert(rowIndex, newRow);
		}

		/// <summary>
		/// The member must have exactly one leaf beneath it, or be that leaf itself, since Single
		/// throws otherwise. Its index among all leaves of the root is the body column or row
		/// index.
		/// </summary>
		private static int CalculateIndexForBody(TablixMember a)
		{
			INode node = a.Adapt();
			INode leaf = node.FindLeafs().Single();
			var flattenized = node.FindRoot().FindLeafs();
			return flattenized.IndexOf(leaf);
		}

		#endregion

		#region Add helpers

		/// <summary>
		/// Classifies operations by direction. ParentGroup, ChildGroup and any value not listed
		/// throw, so callers test for those first.
		/// </summary>
		private static bool IsBeforeOperation(this TablixAddOperation a)
		{
			switch (a)
			{
				case TablixAddOperation.AdjacentGroupBefore:
				case TablixAddOperation.InsideAdjacentBefore:
				case TablixAddOperation.OutsideAdjacentBefore:
				case TablixAddOperation.InsideCrosswiseBefore:
				case TablixAddOperation.OutsideCrosswiseBefore:
				case TablixAddOperation.Before:
				case TablixAddOperation.AdjacentBefore:
				case TablixAddOperation.CrosswiseBefore:
					return true;
				case TablixAddOperation.AdjacentGroupAfter:
				case TablixAddOperation.InsideAdjacentAfter:
				case TablixAddOperation.OutsideAdjacentAfter:
				case TablixAddOperation.InsideCrosswiseAfter:
				case TablixAddOperation.After:
				case TablixAddOperation.AdjacentAfter:
				case TablixAddOperation.CrosswiseAfter:
					return false;
				default:
					throw new InvalidOperationException("Operation is not of before/after type.");
			}
		}

		private static void KeepSelectedTxMember(TablixOperationContext a, bool b)
		{
			// Does nothing when no column or row is selected on the requested axis. The Min over
			// indices picks the leftmost or topmost descriptor.
			if (b && !a.SelectedColumns.Any() || !b && !a.SelectedRows.Any())
			{
				return;
			}
			if (b)
			{
				a.ViewModel.ColumnDescriptors[a.SelectedColumns.Min(by => by.Index)].KeepSelected = true;
			}
			else
			{
				a.ViewModel.RowDescriptors[a.SelectedRows.Min(cb => cb.Index)].KeepSelected = true;
			}
		}

		/// <summary>
		/// Builds a member with a named Grouping and, when asked, a header of the given size
		/// holding a new report item.
		/// </summary>
		private static TablixMember DynamicMember(Length a, Func<ReportItem> b, string c, bool d)
		{
			var grouping = new Grouping {Name = c};
            var header = d ? new TablixHeader {CellContents = new CellContents {ReportItem = b.Invoke()}, Size = a} : null;
            return new TablixMember {TablixHeader = header, Grouping = grouping};
		}

		private static TablixMember StaticMember(Length a, Func<ReportItem> b)
		{
			// A zero size yields a bare member without a header, so no report item is created for
			// it.
			if (a.IsZero)
			{
				return new TablixMember();
			}
            var contents = new CellContents {ReportItem = b.Invoke()};
            return new TablixMember
			{
				TablixHeader = new TablixHeader {CellContents = contents, Size = a}
			};
		}

		private static TablixMember StaticMemberWithoutHeader()
		{
			return new TablixMember();
		}

		/// <summary>
		/// A zero span in either direction returns a cell without contents, the placeholder used
		/// for covered positions. The factory is not called in that case, which is why
		/// RemoveRowFromCorner can pass null.
		/// </summary>
		private static TablixCornerCell CornerCell(Func<ReportItem> a, int b = 1, int c = 1)
		{
			if (b == 0 || c == 0)
			{
				return new TablixCornerCell();
			}
            var contents = new CellContents {ColSpan = b, RowSpan = c, ReportItem = a.Invoke()};
            return new TablixCornerCell {CellContents = contents};
		}

		/// <summary>
		/// A zero ColSpan yields a content-less placeholder cell. Otherwise the cell is one row
		/// high.
		/// </summary>
		private static TablixCell BodyCell(Func<ReportItem> a, int b = 1)
		{
			if (b == 0)
			{
				return new TablixCell();
			}
            var contents = new CellContents {ColSpan = b, RowSpan = 1, ReportItem = a.Invoke()};
            return new TablixCell {CellContents = contents};
		}

		private static void SetWidth(this TablixDesigner a, Length b)
		{
			// Goes through the ComponentSize shadow property and keeps the current height.
			// SetHeight does the same for width.
			a.SetShadowProperty("ComponentSize", new DesignSize(b, a.ComponentHeight));
		}

		private static void SetHeight(this TablixDesigner a, Length b)
		{
			a.SetShadowProperty("ComponentSize", new DesignSize(a.ComponentWidth, b));
		}

		/// <summary>
		/// Moves the selection off the doomed components first. Still-valid selected components are
		/// kept. If none remain, the first view-model cell whose item survives is selected, or the
		/// tablix itself. Report items are then destroyed recursively. Column and row descriptors
		/// are also removed from the view model's lists before the host destroys them.
		/// </summary>
		private static void DestroyComponents(this TablixDesigner a, IEnumerable<IComponent> b)
		{
            var components = b;
		    var selectedComponents = a.SelectionService.GetSelectedComponents().Cast<object>().ToList().Where(cp =>
		    {
		        object obj = cp;
		        return components.All(by => by != obj);
		    }).ToList();
            if (selectedComponents.Count == 0)
			{
                var remainingCell = a.ViewModel.Cells.FirstOrDefault(cr =>
                {
                    var cell = cr;
                    return components.All(by => by != cell.ReportItem);
                });
                selectedComponents.Add(remainingCell == null ? (IComponent)a.Component : remainingCell.ReportItem);
			}
            a.SelectionService.SetSelectedComponents(selectedComponents, SelectionTypes.Replace);
			foreach (var component in components)
			{
				if (component is ReportItem)
				{
					ReportDesignHelpers.DestroyRecursively(a.Host, component as ReportItem, null, true);
					continue;
				}
				if (component is TablixColumnDescriptor)
				{
					a.ViewModel.ColumnDescriptors.Remove(component as TablixColumnDescriptor);
				}
				else if (component is TablixRowDescriptor)
				{
					a.ViewModel.RowDescriptors.Remove(component as TablixRowDescriptor);
				}
				a.Host.DestroyComponent(component);
			}
		}

		/// <summary>
		/// Rescales from size b to size c after refreshing the view model. A width ratio scales
		/// row-hierarchy header sizes and body column widths, then sets the width. A height ratio
		/// scales column-hierarchy headers and body row heights. Each length keeps its original
		/// unit. For example, 5in to 4in gives 0.8, so a 1.25in column becomes 1in.
		/// </summary>
		public static void Fit(this TablixDesigner a, DesignSize b, DesignSize c)
		{
			var td = a.InternalDesigner;
			a.ViewModel.Update(false);
			float widthRatio = c.Width.ToTwips() / b.Width.ToTwips();
            float heightRatio = c.Height.ToTwips() / b.Height.ToTwips();
			// A ratio of exactly 1 means nothing to do, and a zero ratio, from a zero target
			// dimension, is skipped as well.
			if (Math.Abs(widthRatio) > 0 && widthRatio != 1)
			{
				var source = td.RowHierarchy.Members.Flatten(dc => dc.ChildMembers).Where(@do => @do.Header != null).ToList();
				foreach (var header in source)
				{
					header.Header.SetSize(Length.FromTwips(header.Header.Component.Size.ToTwips() * widthRatio, header.Header.Component.Size.OriginalUnit));
				}
				foreach (var column in td.Body.BodyColumns)
				{
					column.SetWidth(Length.FromTwips(column.Component.Width.ToTwips() * widthRatio, column.Component.Width.OriginalUnit));
				}
				a.SetWidth(c.Width);
			}
			if (Math.Abs(heightRatio) > 0 && heightRatio != 1)
			{
				var source = td.ColumnHierarchy.Members.Flatten(ds => ds.ChildMembers).Where(dt => dt.Header != null).ToList();
				foreach (var header in source)
				{
					header.Header.SetSize(Length.FromTwips(header.Header.Component.Size.ToTwips() * heightRatio, header.Header.Component.Size.OriginalUnit));
				}
				foreach (var row in td.Body.BodyRows)
				{
					row.SetHeight(Length.FromTwips(row.Component.Height.ToTwips() * heightRatio, row.Component.Height.OriginalUnit));
				}
				a.SetHeight(c.Height);
			}
		}

		public static void Fit(this TablixDesigner a, DesignSize b)
		{
			// Rescales from the current component size to the given one; callers use it to restore
			// a size captured before an edit.
			a.Fit(new DesignSize(a.ComponentWidth, a.ComponentHeight), b);
        }

        /// <summary>
        /// Walks down to the leaves. Each leaf with a group or a header gets one headerless static
        /// child, so a later inside insert has a level to go into. Leaves with neither are left
        /// alone.
        /// </summary>
        private static void GenerateEmptyLeafs(IEnumerable<TxMemberDesigner> a, bool horizontalHierarchy)
        {
            foreach (TxMemberDesigner txMemberDesigner in a)
            {
                if (txMemberDesigner.ChildMembers.Any())
                {
                    GenerateEmptyLeafs(txMemberDesigner.ChildMembers, horizontalHierarchy);
                }
                else if (txMemberDesigner.Group != null || txMemberDesigner.Header != null)
                {
                    txMemberDesigner.ChildMembers.Add(new TxMemberDesigner(StaticMemberWithoutHeader(), horizontalHierarchy));
                }
            }
        }

        /// <summary>
        /// Matches the node's root item by reference against the two hierarchy components. A node
        /// from neither hierarchy gives null.
        /// </summary>
        private static TxHierarchyDesigner DetermineHierarchy(TablixOperationContext a, INode b)
        {
            var td = a.ViewModel.Designer.InternalDesigner;
            var rootNode = b.FindRoot();
            if (td.ColumnHierarchy.Component == rootNode.Item)
            {
                return td.ColumnHierarchy;
            }
            if (td.RowHierarchy.Component == rootNode.Item)
            {
                return td.RowHierarchy;
            }
            return null;
        }

        /// <summary>
        /// Single-node convenience wrapper; all overloads end up in the generic list version.
        /// </summary>
        private static void ProcessHierarchy(TablixOperationContext a, INode b, Action<INode> c)
        {
            Action<INode> action = c;
            ProcessHierarchy(a, new INode[]
            {
                b
            }, delegate(IEnumerable<INode> by)
            {
                action(by.First());
            });
        }

        private static T ProcessHierarchy<T>(TablixOperationContext a, INode b, Func<INode, T> c)
        {
            Func<INode, T> action = c;
            return ProcessHierarchy(a, new INode[]
            {
                b
            }, (IEnumerable<INode> by) => action(by.First()));
        }

        private static void ProcessHierarchy(TablixOperationContext a, IEnumerable<INode> b, Action<IEnumerable<INode>> c)
        {
            Action<IEnumerable<INode>> action = c;
            ProcessHierarchy(a, b, delegate(IEnumerable<INode> by)
            {
                action(by);
                return 0;
            });
        }

        /// <summary>
        /// BuildTree replaces each listed node in place with its NodeImpl counterpart, matched by
        /// the same Item, so the callback works on the mutable tree. Afterwards the designer's
        /// members are cleared recursively and rebuilt from the root's children. The hierarchy
        /// comes from the first node, so all nodes must belong to the same hierarchy.
        /// </summary>
        private static T ProcessHierarchy<T>(TablixOperationContext a, IEnumerable<INode> b, Func<IEnumerable<INode>, T> c)
        {
            var nodes = b.ToList();
            var hierarchy = DetermineHierarchy(a, nodes.First());
            var root = TablixOperations.NodeImpl.BuildTree(hierarchy, nodes);
            var result = c(nodes);
            ClearHierarchy(hierarchy.Members);
            FillHierarchy(hierarchy.Members, root.Children);
            return result;
        }

        /// <summary>
        /// Each member's model child list is cleared before re-adding, so children come only from
        /// the node tree. Children are then filled by index. This relies on the target collection
        /// having been empty, which ClearHierarchy ensures, so that a[i] matches list[i].
        /// </summary>
        private static void FillHierarchy(TxMemberCollection a, IEnumerable<INode> b)
        {
            var list = b.ToArray();
            var array = list.Select(ch => (TablixMember)ch.Item).ToArray();
            foreach (var current in array)
            {
                current.TablixMembers.Clear();
            }
            a.AddRange(array);
            for (int i = 0; i < a.Count; i++)
            {
                var tablixMemberDesigners = list[i].Children.ToArray();
                if (tablixMemberDesigners.Length != 0)
                {
                    FillHierarchy(a[i].ChildMembers, tablixMemberDesigners);
                }
            }
        }

        /// <summary>
        /// Clears depth first, so nested designer collections are emptied before their parent
        /// collection.
        /// </summary>
        private static void ClearHierarchy(TxMemberCollection a)
        {
            foreach (var current in a)
            {
                if (current.ChildMembers.Count > 0)
                {
                    ClearHierarchy(current.ChildMembers);
                }
            }
            a.Clear();
        }

        /// <summary>
        /// Asks only when a removed component is the report item of a corner cell that is not empty
        /// by IsEmpty. With the flag false, AskConfirmation returns true without prompting, so the
        /// call returns normally. A cancelled prompt throws ActionNotConfirmedException.
        /// </summary>
        private static void RemovedComponentsCheck(TablixDesigner a, IEnumerable<IComponent> b, bool c)
        {
            TablixDesigner designer = a;
            if (!b.Any(rc =>
            {
                var component = rc;
                return designer.ViewModel.Cells.Any(by => by.Area == Areas.Corner && by.ReportItem == component && !IsEmpty(by.ReportItem));
            }))
            {
                return;
            }
            if (AskConfirmation(a.Host.GetService(typeof(IUIService)) as IUIService, c))
            {
                return;
            }
            throw new ActionNotConfirmedException();
        }

        /// <summary>
        /// Only a TextBox with an empty value and an empty action counts as empty; any other report
        /// item type is treated as having content.
        /// </summary>
        private static bool IsEmpty(ReportItem a)
        {
            TextBox textBox = a as TextBox;
            return textBox != null && TablixOperations.IsEmpty(a.Action) && textBox.Value == ExpressionInfo.EmptyString;
        }

        private static bool IsEmpty(GrapeCity.ActiveReports.PageReportModel.Action a)
        {
            // All three link expressions must be empty; the Drillthrough object itself is read, so
            // it must be present.
            return a.BookmarkLink == ExpressionInfo.EmptyString && a.Hyperlink == ExpressionInfo.EmptyString && a.Drillthrough.ReportName == ExpressionInfo.EmptyString;
        }

        private static bool AskConfirmation(IUIService a, bool b)
        {
            if (!b)
            {
                return true;
            }
            // True only when the user presses OK.
            return a.ShowMessage(TablixResources.MergeAskConfirmationMessage, TablixResources.MergeAskConfirmationCaption, System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK;
        }    
    
    #endregion

    #region Size and spacing distribution

    public static void DistributeColumnsEvenly(TablixOperationContext a)
    {
        a.ViewModel.DistributeColumnsEvenly();
    }

    public static void DistributeRowsEvenly(TablixOperationContext a)
    {
        a.ViewModel.DistributeRowsEvenly();
    }

    #endregion

    #region Size and spacing merging

    /// <summary>
    /// Distribution needs at least two selected columns, or two rows in CanDistributeRows.
    /// </summary>
    public static bool CanDistributeColumns(TablixOperationContext a)
    {
			return a.SelectedColumns.Count > 1;
		}

		public static bool CanDistributeRows(TablixOperationContext a)
		{
			return a.SelectedRows.Count > 1;
    }

    /// <summary>
    /// Needs at least two selected cells, all in one area, that exactly cover their bounding
    /// rectangle. Then the area's own rule applies, and corner cells always pass.
    /// </summary>
    public static bool CanMerge(TablixOperationContext a)
    {
			var context = a;
			if (context.SelectedCells.Count < 2)
			{
				return false;
			}
			if (context.SelectedCells.Skip(1).Any(by => by.Area != context.SelectedCells[0].Area))
			{
				return false;
			}
			CellRange cellRange = GetCellRange(context);
			if (!CheckShape(cellRange))
			{
				return false;
			}
			switch (context.SelectedCells[0].Area)
			{
				case Areas.Body:
					return CanMergeInBody(context, cellRange);
				case Areas.ColumnHierarchy:
            return CanMergeInHierarchy(cellRange, Areas.ColumnHierarchy);
				case Areas.RowHierarchy:
            return CanMergeInHierarchy(cellRange, Areas.RowHierarchy);
				case Areas.Corner:
            return CanMergeInCorner();
				default:
					return false;
			}
    }

    private static bool CanMergeInCorner()
    {
        return true;
    }

    /// <summary>
    /// A column-hierarchy selection within one visual row is checked as a crosswise merge, and one
    /// within a single visual column as an adjacent merge. The row hierarchy swaps these. Members
    /// are ordered by position, and a selection spanning both directions is rejected.
    /// </summary>
    private static bool CanMergeInHierarchy(CellRange a, Areas b)
		{
			var cellRange = a;
			if (b == Areas.ColumnHierarchy)
			{
				if (cellRange.Cells.All(by => by.Row.Index == cellRange.Cells[0].Row.Index))
				{
					return cellRange.Cells.OrderBy(cb => cb.Column.Index).Select(cc => cc.Member.Component).ToList().CanCrosswiseMerge();
				}
				if (cellRange.Cells.All(cd => cd.Column.Index == cellRange.Cells[0].Column.Index))
				{
					return cellRange.Cells.OrderBy(ce => ce.Row.Index).Select(cg => cg.Member.Component).ToList().CanAdjacentMerge();
				}
				return false;
			}
			if (cellRange.Cells.All(ch => ch.Column.Index == cellRange.Cells[0].Column.Index))
			{
				return cellRange.Cells.OrderBy(ci => ci.Row.Index).Select(cp => cp.Member.Component).ToList().CanCrosswiseMerge();
			}
			if (cellRange.Cells.All(cr => cr.Row.Index == cellRange.Cells[0].Row.Index))
			{
				return cellRange.Cells.OrderBy(cs => cs.Column.Index).Select(cx => cx.Member.Component).ToList().CanAdjacentMerge();
			}
			return false;
		}

		/// <summary>
		/// All members must share a parent, and at most one of them may have both a grouping and a
		/// header, since the merge keeps only one.
		/// </summary>
		private static bool CanCrosswiseMerge(this IList<TablixMember> a)
		{
			var nodes = a;
			if (nodes.Any(by => by.Parent != nodes[0].Parent))
			{
				return false;
			}
			if (nodes.Count(by => by.Grouping != null && by.TablixHeader != null) > 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rejects a grouped, headed member whose parent is also selected. Rejects any member
		/// before the last with more than one child. Rejects any member after the first whose
		/// parent has a grouping but no header.
		/// </summary>
		private static bool CanAdjacentMerge(this IList<TablixMember> a)
		{
			var nodes = a;
			if (nodes.Count(by => by.Grouping != null && nodes.Contains(by.Parent as TablixMember) && by.TablixHeader != null) > 0)
			{
				return false;
			}
			if (nodes.Take(nodes.Count - 1).Any(cb => cb.TablixMembers.Count > 1))
			{
				return false;
			}
			if (nodes.Skip(1).Any(cc => ((TablixMember)cc.Parent).Grouping != null && ((TablixMember)cc.Parent).TablixHeader == null))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Body merges must stay inside one row. With column groups, the range must lie within the
		/// single deepest-level group. For example, a deepest group over 2 to 4 allows 3 to 4 but
		/// not 1 to 3. More than one group at that level rejects the merge.
		/// </summary>
		private static bool CanMergeInBody(TablixOperationContext a, CellRange b)
		{
			if (b.StartRow != b.EndRow)
			{
				return false;
			}
			if (a.ColumnGroups.Count == 0)
			{
				return true;
			}
			int num = a.ColumnGroups.Max(by => by.Level);
			var list = a.ColumnGroups.Where(cc => cc.Level == num).ToList();
			if (list.Count > 1)
			{
				return false;
			}
			return b.StartColumn >= list[0].Start && b.EndColumn <= list[0].End;
		}

		/// <summary>
		/// Marks every position covered by each cell's span in a grid the size of the bounding box,
		/// then fails on any unmarked slot. For example, selecting (0,0), (0,1) and (1,0) leaves
		/// (1,1) unmarked, so the shape is not a rectangle. Indices are offsets from the range
		/// start, which GetCellRange computed from these same cells.
		/// </summary>
		private static bool CheckShape(CellRange a)
		{
			int startColumn = a.StartColumn;
			int startRow = a.StartRow;
			int num = a.EndColumn - a.StartColumn;
			bool[,] array = new bool[a.EndRow - a.StartRow + 1, num + 1];
			foreach (var cg in a.Cells)
			{
				int cgColumnIndex = cg.Column.Index - startColumn;
				int cgRowIndex = cg.Row.Index - startRow;
				for (int i = 0; i < cg.RowSpan; i++)
				{
					for (int j = 0; j < cg.ColSpan; j++)
					{
						array[cgRowIndex + i, cgColumnIndex + j] = true;
					}
				}
			}
			bool[,] array2 = array;
			{
				int upperBound = array2.GetUpperBound(0);
				int upperBound2 = array2.GetUpperBound(1);
				for (int i = array2.GetLowerBound(0); i <= upperBound; i++)
				{
					for (int j = array2.GetLowerBound(1); j <= upperBound2; j++)
					{
						if (!array2[i, j])
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Each area's merge changes the model and returns the components to destroy. The prompt
		/// appears only when a non-empty corner item is among them. On cancel, the collected
		/// components are still destroyed and the view refreshed before the exception is rethrown.
		/// Afterwards the merged item is selected, or the tablix's report item when the merge
		/// reports none, as hierarchy merges do.
		/// </summary>
		public static void Merge(TablixOperationContext a)
		{
            TablixDesigner designer = a.ViewModel.Designer;
			CellRange source = GetCellRange(a);
			var destroyed = new List<IComponent>();
            var componentWidth = designer.ComponentWidth;
            var componentHeight = designer.ComponentHeight;
			var firstArea = source.Cells.First().Area;
			ReportItem selectedComponent = null;
			switch (firstArea)
			{
				case Areas.Body:
					destroyed.AddRange(BodyMerge(a, source, out selectedComponent));
					break;
				case Areas.Corner:
					destroyed.AddRange(CornerMerge(a, source, out selectedComponent));
					break;
				case Areas.ColumnHierarchy:
					destroyed.AddRange(HierarchyMerge(a, source, Areas.ColumnHierarchy));
					break;
				case Areas.RowHierarchy:
					destroyed.AddRange(HierarchyMerge(a, source, Areas.RowHierarchy));
					break;
			}

			try
			{
                RemovedComponentsCheck(designer, destroyed, true);
            }
            catch (ActionNotConfirmedException)
            {
                DestroyComponents(designer, destroyed);
                designer.ViewModel.Update(false);
                throw;
			}

			if (a.ViewModel.IsParentGrid)
			{
                Fit(designer, new DesignSize(componentWidth, componentHeight));
            }
            DestroyComponents(designer, destroyed);
			if (selectedComponent == null)
			{
				selectedComponent = designer.ReportItem;
			}
            designer.SelectionService.SetSelectedComponents(new[] { selectedComponent }, SelectionTypes.Replace);
		}

		/// <summary>
		/// The merged contents reuse the first selected cell's report item and span the whole
		/// range. They go in the range's top-left slot and every other slot is cleared. Each
		/// touched designer is replaced with a new TxCornerCellDesigner over the same component.
		/// </summary>
		private static IEnumerable<IComponent> CornerMerge(TablixOperationContext a, CellRange b, out ReportItem c)
		{
            var td = a.ViewModel.Designer.InternalDesigner;
			var cell = b.Cells.First().CornerCell.CellContents.Component;
            cell = new CellContents
			{
				ReportItem = cell.ReportItem,
				RowSpan = b.EndRow - b.StartRow + 1,
				ColSpan = b.EndColumn - b.StartColumn + 1
			};
			c = cell.ReportItem;
			var destroyed = new List<IComponent>();
			for (int i = b.StartRow; i <= b.EndRow; i++)
			{
				var row = td.Corner.CornerRows[i];
				for (int j = b.StartColumn; j <= b.EndColumn; j++)
				{
					var corner = row.CornerCells[j];
					if (corner.CellContents != null && cell != corner.CellContents.Component)
					{
						destroyed.Add(corner.CellContents.Component.ReportItem);
					}
					bool replace = i == b.StartRow && j == b.StartColumn;
                    if (replace && corner.CellContents != null && corner.CellContents.Component == cell) continue;
                    corner.SetCellContents(replace ? cell : null);
                    row.CornerCells.Remove(corner);
                    row.CornerCells.Insert(j, new TxCornerCellDesigner(corner.Component));
                }
			}
			return destroyed;
		}

		/// <summary>
		/// Only the column span changes, because CanMergeInBody allows a single row and the first
		/// cell's RowSpan is kept. Visual indices become body indices by subtracting the body
		/// start. For example, with the body at visual (2,1), merging row 4 columns 3 to 5 edits
		/// body row 2 cells 2 to 4 with ColSpan 3.
		/// </summary>
		private static IEnumerable<IComponent> BodyMerge(TablixOperationContext a, CellRange b, out ReportItem c)
		{
            var td = a.ViewModel.Designer.InternalDesigner;
            var visualStartRow = a.ViewModel.BodyRange.StartRow;
            var visualStartColumn = a.ViewModel.BodyRange.StartColumn;
            var cell = b.Cells.First().BodyCell.CellContents.Component;
			cell = new CellContents
			{
				ReportItem = cell.ReportItem,
				RowSpan = cell.RowSpan,
				ColSpan = b.EndColumn - b.StartColumn + 1
			};
			c = cell.ReportItem;
			var destroyed = new List<IComponent>();
			var kvp = td.Body.BodyRows[b.StartRow - visualStartRow];
			int index = b.StartColumn - visualStartColumn;
			for (int i = b.EndColumn - visualStartColumn, j = index; j <= i; j++)
			{
				var kvp2 = kvp.Cells[j];
				if (kvp2.CellContents != null && cell != kvp2.CellContents.Component)
				{
					destroyed.Add(kvp2.CellContents.Component.ReportItem);
				}
				bool replace = j == index;
				if (!replace || kvp2.CellContents == null || kvp2.CellContents.Component != cell)
				{
					kvp2.ComponentCellContentsProperty.SetValue(kvp2.Component, replace ? cell : null);
					kvp.Cells.Remove(kvp2);
					kvp.Cells.Insert(j, new TxBodyCellDesigner(kvp2.Component));
				}
			}
			return destroyed;
		}

		/// <summary>
		/// Uses the same shape test as CanMergeInHierarchy to choose between a crosswise and an
		/// adjacent merge.
		/// </summary>
		private static IEnumerable<IComponent> HierarchyMerge(TablixOperationContext a, CellRange b, Areas c)
		{
			var cellRange = b;
			if (c == Areas.ColumnHierarchy)
			{
				if (cellRange.Cells.All(by => by.Row.Index == cellRange.Cells[0].Row.Index))
				{
					return CrosswiseHierarchyMerge(a, cellRange);
				}
				return AdjacentHierarchyMerge(a, cellRange, c);
			}
			if (cellRange.Cells.All(cb => cb.Column.Index == cellRange.Cells[0].Column.Index))
			{
				return CrosswiseHierarchyMerge(a, cellRange);
			}
			return AdjacentHierarchyMerge(a, cellRange, c);
		}

		/// <summary>
		/// MergeCrosswise returns the nodes it drops, and their header items are returned for
		/// destruction. Headerless static members fill any gaps it asks for.
		/// </summary>
		private static IEnumerable<IComponent> CrosswiseHierarchyMerge(TablixOperationContext a, CellRange b)
        {
		    var nodes = b.Cells.Select<TxCell, INode>(cb => cb.Member.Component.Adapt()).ToArray();
            return ProcessHierarchy(a, nodes,
                cc => TreeOperations.MergeCrosswise(cc, () => new NodeImpl(StaticMemberWithoutHeader())))
                .Select(cd => ((TablixMember)cd.Item).TablixHeader.CellContents.ReportItem);
		}

		/// <summary>
		/// A grouped node whose parent is also selected is refused. Otherwise the grouped node is
		/// moved to the front, so it becomes the first node of the merge. RemoveLevels first drops
		/// visual levels that would become empty. A true adjacent merge runs only when more than
		/// one node remains.
		/// </summary>
		private static IEnumerable<IComponent> AdjacentHierarchyMerge(TablixOperationContext a, CellRange b, Areas c)
		{
			var context = a;
			var destroyed = new List<IComponent>();
			var nodes = b.Cells.Select(by => by.Member.Component.Adapt()).ToList();
			var coloredNode = nodes.FirstOrDefault(cg => cg.Color != null);
			if (coloredNode != null && nodes.Contains(coloredNode.Parent))
			{
				throw new InvalidOperationException("Invalid cells for merge!");
			}
			if (coloredNode != null && !nodes[0].Equals(coloredNode))
			{
				nodes.Remove(coloredNode);
				nodes.Insert(0, coloredNode);
			}
			RemoveLevels(context, nodes, c, destroyed);
			if (nodes.Count > 1)
			{
				var value = ProcessHierarchy(context, nodes, ch => TreeOperations.MergeAdjacent(ch, context.ViewModel.Designer.DesignerCultureService.ZeroLength));
				destroyed.AddRange(value.Select(ci => ((TablixMember)ci.Item).TablixHeader.CellContents.ReportItem));
			}
			return destroyed;
		}

		/// <summary>
		/// cNode ends as the shallowest selected node. Each node's band runs from its level's start
		/// bound to that start plus its own size. A node that is the only sized node in its band,
		/// other than cNode, owns a whole visual row or column. That row or column is removed at
		/// the node's level and the node is dropped from the list. The tracked width and height are
		/// written back at the end.
		/// </summary>
		private static void RemoveLevels(TablixOperationContext a, List<INode> b, Areas c, List<IComponent> d)
		{
			List<INode> mergingNodes = b;
            var tablix = a.ViewModel.Designer.InternalDesigner;
			INode cNode = mergingNodes[0];
			int nodeLevel = cNode.Level();
			var root = (c == Areas.ColumnHierarchy ? tablix.Component.TablixColumnHierarchy : tablix.Component.TablixRowHierarchy).Adapt();
			var boundaries = root.LevelsBounds().ToArray();
			var result = new Dictionary<INode, Length[]>();
			foreach (var node in mergingNodes)
			{
				int level = node.Level();
				if (level < nodeLevel)
				{
					cNode = node;
					nodeLevel = level;
				}
				var left = boundaries[level];
				result.Add(node, new[]
				{
					left,
					left + node.Size
				});
			}
			var onlyOneNode = new Dictionary<INode, bool>();
			foreach (var node in mergingNodes)
			{
				var nodes = root.FindNodesInBounds(result[node][0], result[node][1]).Where(by => by.HasSize()).ToArray();
				onlyOneNode.Add(node, nodes.Length == 1);
			}
			var removeNodes = new List<INode>();
			var designer = a.ViewModel.Designer;
			var width = designer.ComponentWidth;
			var height = designer.ComponentHeight;
			foreach (var node in mergingNodes.ToArray())
			{
				int maxVisualDepth = -1;
				INode visualParent = null;
				if (!node.Equals(cNode) && onlyOneNode[node])
				{
					int visualDepth = node.Level();
					if (visualDepth > maxVisualDepth)
					{
						maxVisualDepth = visualDepth;
						visualParent = node;
					}
				}
				if (visualParent != null)
				{
					removeNodes.Add(visualParent);
					d.AddRange(c == Areas.ColumnHierarchy ? RemoveRow(a, maxVisualDepth, deduct => height -= deduct) : RemoveColumn(a, maxVisualDepth, deduct => width -= deduct));
				}
			}
			removeNodes.ForEach(fn => mergingNodes.Remove(fn));
			designer.SetWidth(width);
			designer.SetHeight(height);
		}

		/// <summary>
		/// Builds the bounding box of the selected cells including spans. The last index is start +
		/// span - 1, so a cell at column 2 with ColSpan 3 ends at column 4.
		/// </summary>
		private static CellRange GetCellRange(TablixOperationContext a)
		{
			int startColumn = int.MaxValue;
			int startRow = int.MaxValue;
			int endColumn = int.MinValue;
			int endRow = int.MinValue;
			foreach (var cg in a.SelectedCells)
			{
                if (cg.Column.Index < startColumn)
                {
                    startColumn = cg.Column.Index;
                }
                if (cg.Column.Index + cg.ColSpan - 1 > endColumn)
                {
                    endColumn = cg.Column.Index + cg.ColSpan - 1;
                }
                if (cg.Row.Index < startRow)
                {
                    startRow = cg.Row.Index;
                }
                if (cg.Row.Index + cg.RowSpan - 1 > endRow)
                {
                    endRow = cg.Row.Index + cg.RowSpan - 1;
                }
			}
            return new CellRange(startColumn, endColumn, startRow, endRow)
            {
                Cells = a.SelectedCells.ToList()
            };
    }

    #endregion

    #region Left/right packaging utilites

    /// <summary>
    /// Wraps a model member or hierarchy as a read-only INode, so the Targeter and tree helpers can
    /// inspect the model without the designer.
    /// </summary>
    public static INode Adapt(this TablixMember a)
		{
			return new RomNodeAdapter(a);
		}

		public static INode Adapt(this TablixHierarchy a)
		{
			return new RomNodeAdapter(a);
		}

		/// <summary>
		/// A read-only INode over the report model, where every setter throws. Color maps to
		/// Grouping, Value to the header and Size to the header size, or zero without a header. A
		/// hierarchy has no parent. Equality compares the wrapped component, so separately created
		/// adapters for one member are equal.
		/// </summary>
		private class RomNodeAdapter : INode
		{
			private readonly ReportComponent _reportComponent;
			private INode _parentAdapter;
			private IEnumerable<INode> _childrenAdapters;

			public RomNodeAdapter(ReportComponent a)
			{
				if (!(a is TablixMember) && !(a is TablixHierarchy))
				{
					throw new ArgumentException("reportComponent");
				}
				_reportComponent = a;
			}

			public INode Parent
			{
				get
				{
					if (_reportComponent is TablixHierarchy)
					{
						return null;
					}
					// The parent adapter is created on first use and cached.
					return _parentAdapter ?? (_parentAdapter = new RomNodeAdapter(_reportComponent.Parent as ReportComponent));
				}
			}

			public object Item => _reportComponent;

			public object Color
			{
				get
				{
					var tablixMember = _reportComponent as TablixMember;
					if (tablixMember == null)
					{
						return null;
					}
					return tablixMember.Grouping;
				}
				set { throw new InvalidOperationException(); }
			}

			public object Value
			{
				get
				{
					var tablixMember = _reportComponent as TablixMember;
					if (tablixMember == null)
					{
						return null;
					}
					return tablixMember.TablixHeader;
				}
				set { throw new InvalidOperationException(); }
			}

			public Length Size
			{
				get
				{
					var tablixMember = _reportComponent as TablixMember;
					if (tablixMember != null && tablixMember.TablixHeader != null)
					{
						return tablixMember.TablixHeader.Size;
					}
					return Length.Zero;
				}
				set
				{
					throw new InvalidOperationException();
				}
			}

			public IEnumerable<INode> Children
			{
				get
				{
					if (_childrenAdapters == null)
					{
					    var member = _reportComponent as TablixMember;
                        var hierarchy = _reportComponent as TablixHierarchy;
                        // Caches a deferred Select, so every enumeration of Children creates fresh
                        // adapters. Equals makes them interchangeable.
                        _childrenAdapters = member != null
							? member.TablixMembers.Select(a => a.Adapt())
							: hierarchy != null
								? hierarchy.TablixMembers.Select(a => a.Adapt())
								: Enumerable.Empty<INode>();
					}
					return _childrenAdapters;
				}
				set { throw new InvalidOperationException(); }
			}

			private bool Equals(RomNodeAdapter a)
			{
				return Equals(_reportComponent, a._reportComponent);
			}

			public override bool Equals(object a)
			{
				if (a == null) return false;
                if (ReferenceEquals(this, a)) return true;
                return a.GetType() == this.GetType() && Equals((RomNodeAdapter)a);
			}

			public override int GetHashCode()
			{
				if (_reportComponent == null)
				{
					return 0;
				}
				return _reportComponent.GetHashCode();
			}

			public override string ToString()
			{
				var member = _reportComponent as TablixMember;
				// A member is labelled static when its first group expression is empty, dynamic
				// otherwise, and a hierarchy is labelled as such.
				string str = member == null ? "hierarchy" : string.IsNullOrEmpty(member.Grouping.GroupExpressions.First().Expression) ? "static" : "dynamic";
				var item = Item is string ? Item : Item.GetType().Name;
				return $"{str} {item} size={Size}";
			}
        }

        /// <summary>
        /// A mutable INode used during ProcessHierarchy. There are three kinds: the root over a
        /// hierarchy designer, a node over an existing member designer, and a node over a fresh
        /// TablixMember. Writes on designer-backed nodes go through the designer's property
        /// helpers. Writes on fresh nodes set the model object directly.
        /// </summary>
        private class NodeImpl : INode
        {
            private readonly TxHierarchyDesigner _hierarchy;
            private readonly TxMemberDesigner _member;
            private readonly TablixMember _component;
            private NodeImpl _parent;

            /// <summary>
            /// Besides building the tree, it swaps every caller-supplied non-NodeImpl node whose
            /// Item is the hierarchy or a member for the matching NodeImpl. That lets the caller's
            /// list point into this tree.
            /// </summary>
            public static INode BuildTree(TxHierarchyDesigner a, List<INode> b)
            {
                NodeImpl nodeImpl = new NodeImpl(a);
                for (int i = 0; i < b.Count; i++)
                {
                    if (!(b[i] is NodeImpl) && b[i].Item == a.Component)
                    {
                        b[i] = nodeImpl;
                    }
                }
                nodeImpl._children.AddRange(BuildTree(a.Members, nodeImpl, b).ToList());
                return nodeImpl;
            }

            private static IEnumerable<NodeImpl> BuildTree(IEnumerable<TxMemberDesigner> a, NodeImpl b, List<INode> c)
            {
                List<NodeImpl> list = new List<NodeImpl>();
                foreach (TxMemberDesigner current in a)
                {
                    NodeImpl nodeImpl = new NodeImpl(current, b);
                    for (int i = 0; i < c.Count; i++)
                    {
                        if (!(c[i] is NodeImpl) && c[i].Item == current.Component)
                        {
                            c[i] = nodeImpl;
                        }
                    }
                    nodeImpl._children.AddRange(BuildTree(current.ChildMembers, nodeImpl, c).ToList());
                    list.Add(nodeImpl);
                }
                return list;
            }

            private readonly List<NodeImpl> _children = new List<NodeImpl>();

            public NodeImpl(TablixMember a)
            {
                _component = a;
            }

            private NodeImpl(TxHierarchyDesigner a)
            {
                _hierarchy = a;
            }

            private NodeImpl(TxMemberDesigner a, INode b)
            {
                _member = a;
                _component = a.Component;
                _parent = (NodeImpl)b;
            }

            public INode Parent => _parent;

            /// <summary>
            /// Member nodes report their TablixMember; the root reports the hierarchy component.
            /// </summary>
            public object Item => (object)_component ?? _hierarchy.Component;

            public object Color
            {
                get
                {
                    if (_component == null)
                    {
                        return null;
                    }
                    return _component.Grouping;
                }
                // Only a Grouping or null is accepted, and setting it on the root throws.
                set
                {
                    if (_component == null || (value != null && !(value is Grouping)))
                    {
                        throw new InvalidOperationException();
                    }
                    var grouping = value as Grouping;
                    if (_member != null)
                    {
                        _member.ComponentGroupingProperty.SetValue(_component, grouping);
                        return;
                    }
                    _component.Grouping = grouping;
                }
            }

            public object Value
            {
                get
                {
                    if (_component == null)
                    {
                        return null;
                    }
                    return _component.TablixHeader;
                }
                set
                {
                    // Only a TablixHeader or null is accepted; null removes the header.
                    if (_component == null || (value != null && !(value is TablixHeader)))
                    {
                        throw new InvalidOperationException();
                    }
                    var header = value as TablixHeader;
                    if (_member != null)
                    {
                        _member.ComponentTablixHeaderProperty.SetValue(_component, header);
                        return;
                    }
                    _component.TablixHeader = header;
                }
            }

            public Length Size
            {
                get
                {
                    if (_component == null || _component.TablixHeader == null)
                    {
                        return Length.Zero;
                    }
                    return _component.TablixHeader.Size;
                }
                set
                {
                    // Only a node that already has a header can be resized.
                    if (_component == null || _component.TablixHeader == null)
                    {
                        throw new InvalidOperationException();
                    }
                    if (_member != null)
                    {
                        _member.Header.SetSize(value);
                        return;
                    }
                    if (_component != null)
                    {
                        _component.TablixHeader.Size = value;
                    }
                }
            }

            public IEnumerable<INode> Children
            {
                get => _children.Select(a => (INode)a);
                // Replaces the children and repoints each one's parent here, so trees rearranged
                // by TreeOperations stay consistent.
                set
                {
                    _children.Clear();
                    _children.AddRange(value.Select(a => (NodeImpl)a).ToList());
                    foreach (var current in _children)
                    {
                        current._parent = this;
                    }
                }
            }
        }

        #endregion

        #region Remove rows/columns

        /// <summary>
        /// Only selected indices at or after the body start count toward the limit; header columns
        /// do not. At least one body column must remain. For example, a 3-column body starting at
        /// visual column 1 with 1 to 3 selected gives 3, which is not below 3, so removal is
        /// refused.
        /// </summary>
        public static bool CanRemoveColumns(TablixOperationContext a)
		{
			var td = a.ViewModel.Designer.InternalDesigner;
			int bodyStartCol = a.ViewModel.BodyRange.StartColumn;
			int num = GetColumnsForRemove(a).Count(by => by >= bodyStartCol);
			int colCount = td.Body.BodyColumns.Count;
			return (a.SelectedCells.Count > 0 || a.SelectedEmptyCells.Count > 0) && num < colCount;
		}

		/// <summary>
		/// Indices come in descending order, so removing one column never shifts the indices still
		/// waiting. Each removal subtracts its width through the callback before the final width is
		/// written.
		/// </summary>
		public static void RemoveColumns(TablixOperationContext a)
        {
            TablixDesigner designer = a.ViewModel.Designer;
			var componentWidth = designer.ComponentWidth;
			var componentHeight = designer.ComponentHeight;
			Length width = designer.ComponentWidth;
			var columnsForRemove = GetColumnsForRemove(a);
			var destroyed = new List<IComponent>();
			foreach (int index in columnsForRemove)
			{
				destroyed.AddRange(RemoveColumn(a, index, deduct => width -= deduct));
			}
			designer.DestroyComponents(destroyed);
			a.ViewModel.Update(false);
			designer.SetWidth(width);
			if (a.ViewModel.IsParentGrid)
			{
				designer.Fit(new DesignSize(componentWidth, componentHeight));
			}
		}

        /// <summary>
        /// Unlike columns, only filled selected cells count here, so empty cells alone cannot
        /// enable row removal.
        /// </summary>
        public static bool CanRemoveRows(TablixOperationContext a)
        {
            TxDesigner test = a.ViewModel.Designer.InternalDesigner;
            int bodyStartRow = a.ViewModel.BodyRange.StartRow;
            int num = GetRowsForRemove(a).Count(by => by >= bodyStartRow);
            int rowCount = test.Body.BodyRows.Count;
            return a.SelectedCells.Count > 0 && num < rowCount;
        }

        public static void RemoveRows(TablixOperationContext a)
        {
            TablixDesigner designer = a.ViewModel.Designer;
            var componentWidth = designer.ComponentWidth;
            var componentHeight = designer.ComponentHeight;
            Length height = designer.ComponentHeight;
            // Descending order again keeps pending row indices valid while earlier ones are
            // removed.
            var rowsForRemove = GetRowsForRemove(a);
            var destroyed = new List<IComponent>();
            foreach (int current in rowsForRemove)
            {
                destroyed.AddRange(RemoveRow(a, current, deduct => height -= deduct));
            }
            designer.DestroyComponents(destroyed);
            a.ViewModel.Update(false);
            designer.SetHeight(height);
            if (a.ViewModel.IsParentGrid)
            {
                designer.Fit(new DesignSize(componentWidth, componentHeight));
            }
        }

        /// <summary>
        /// Collects every visual column each selected or empty cell covers, without duplicates,
        /// largest first. Cells over 1 to 2 and 2 to 3 give 3, 2, 1.
        /// </summary>
        private static IEnumerable<int> GetColumnsForRemove(TablixOperationContext a)
        {
			var list = new List<int>();
			foreach (var current in a.SelectedCells)
            {
                for (int i = current.StartColumnIndex; i <= current.EndColumnIndex; i++)
                {
                    list.Add(i);
				}
			}
			foreach (var current in a.SelectedEmptyCells)
			{
				for (int i = current.StartColumnIndex; i <= current.EndColumnIndex; i++)
				{
					list.Add(i);
				}
			}
			return list.Distinct().OrderByDescending(ch => ch);
        }

        private static IEnumerable<int> GetRowsForRemove(TablixOperationContext a)
        {
            var list = new List<int>();
            foreach (var current in a.SelectedCells)
            {
                for (int i = current.StartRowIndex; i <= current.EndRowIndex; i++)
                {
                    list.Add(i);
                }
            }
            return list.Distinct().OrderByDescending(ce => ce);
        }

        /// <summary>
        /// Always queues the column's descriptor. A header column drops a row-hierarchy level and
        /// the matching corner column, and the width falls by that level's extent. When that
        /// empties the corner, all corner rows go too. A body column drops its column-hierarchy
        /// branch and body cells, and the width falls by the column width.
        /// </summary>
        private static IEnumerable<IComponent> RemoveColumn(TablixOperationContext a, int b, Action<Length> c = null)
        {
            var context2 = a;
            var viewModel = context2.ViewModel;
            var designer = viewModel.Designer;
            var idt = designer.InternalDesigner;
            var removedComponents = new List<IComponent>();
            var corner = idt.Corner;
            int bodyStartColumn = viewModel.BodyRange.StartColumn;
            Length decWidth = Length.Zero;
            removedComponents.Add(viewModel.ColumnDescriptors[b]);
            if (b < bodyStartColumn)
            {
                removedComponents.AddRange(RemoveHierarchyLevel(context2, idt.RowHierarchy, b, by => decWidth = by));
                int cornerRows = corner.CornerRows.Count;
                if (cornerRows > 0)
                {
                    removedComponents.AddRange(RemoveColumnFromCorner(corner, b));
                    if (corner.CornerRows[0].CornerCells.Count == 0)
                    {
                        removedComponents.AddRange(corner.CornerRows.Cast<IComponent>());
                        for (int i = cornerRows - 1; i >= 0; i--)
                        {
                            corner.CornerRows.Remove(corner.CornerRows[i]);
                        }
                    }
                }
            }
            else
            {
                int rowIndex = b - bodyStartColumn;
                decWidth = idt.Body.BodyColumns[rowIndex].Component.Width;
		        // The index is relative to the body. When the branch removal leaves a
		        // column-hierarchy depth empty, the callbacks remove that corner row and queue the
		        // row descriptor at the same depth.
		        removedComponents.AddRange(RemoveHierarchyBranch(context2, idt.ColumnHierarchy, rowIndex, rh => { removedComponents.AddRange(RemoveRowFromCorner(corner, rh)); }, rd => removedComponents.Add(viewModel.RowDescriptors[rd])));
		        removedComponents.AddRange(RemoveColumnFromBody(idt.Body, rowIndex));
                // Passing false means no prompt is shown, so this never throws.
                RemovedComponentsCheck(designer, removedComponents, false);
            }
            if (c != null)
            {
                c(decWidth);
            }
        return removedComponents;
        }

        /// <summary>
        /// The mirror of RemoveColumn. A header row drops a column-hierarchy level and its corner
        /// row. Corner cells with RowSpan 1 are queued first, while the cells that span further are
        /// moved down by RemoveRowFromCorner. A body row drops its row-hierarchy branch and the
        /// whole TablixRow, queuing its filled cells.
        /// </summary>
        private static IEnumerable<IComponent> RemoveRow(TablixOperationContext a, int b, Action<Length> c = null)
		{
            var context2 = a;
            var viewModel = context2.ViewModel;
            var designer = viewModel.Designer;
            var idt = designer.InternalDesigner;
            var removedComponents = new List<IComponent>();
            var corner = idt.Corner;
            int bodyStartRow = viewModel.BodyRange.StartRow;
            Length decHeight = Length.Zero;
            removedComponents.Add(viewModel.RowDescriptors[b]);
            if (b < bodyStartRow)
            {
                removedComponents.AddRange(RemoveHierarchyLevel(context2, idt.ColumnHierarchy, b, by => decHeight = by));
                if (corner.CornerRows.Count > 0)
                {
                    removedComponents.AddRange(corner.CornerRows[b].CornerCells.Where(cg => cg.CellContents != null && cg.CellContents.RowSpan == 1).Select(ch => ch.CellContents.Component.ReportItem));
                    removedComponents.AddRange(RemoveRowFromCorner(corner, b));
                }
            }
            else
            {
                int rowIndex = b - bodyStartRow;
                decHeight = idt.Body.BodyRows[rowIndex].Component.Height;
                removedComponents.AddRange(RemoveHierarchyBranch(context2, idt.RowHierarchy, rowIndex, ch => { removedComponents.AddRange(RemoveColumnFromCorner(corner, ch)); }, ch => removedComponents.Add(viewModel.ColumnDescriptors[ch])));
                removedComponents.AddRange(idt.Body.BodyRows[rowIndex].Cells
                                               .Where(cs => cs.CellContents != null)
                                               .Select(cd => cd.CellContents.Component.ReportItem));
                idt.Body.BodyRows.Remove(idt.Body.BodyRows[rowIndex]);
                RemovedComponentsCheck(designer, removedComponents, false);
            }
            if (c != null)
            {
                c(decHeight);
            }
            return removedComponents;
        }

        /// <summary>
        /// Cells in the removed row that span further down move to the next row with RowSpan
        /// reduced by one, and a placeholder takes their old slot, so their items survive. Each
        /// placeholder left in the row then shrinks the nearest content cell above it when that
        /// span reaches this row. What remains is returned for destruction and the row is removed.
        /// </summary>
        private static IEnumerable<IComponent> RemoveRowFromCorner(TxCornerDesigner a, int b)
		{
			if (a.CornerRows.Count == 0)
			{
				return Enumerable.Empty<IComponent>();
			}
            var rst = new List<IComponent>();
            var row = a.CornerRows[b];
			if (b + 1 < a.CornerRows.Count)
			{
                var nextRow = a.CornerRows[b + 1];
                var rowCopy = new List<TxCornerCellDesigner>(row.CornerCells);
                for (int cellIndex = 0; cellIndex < rowCopy.Count; cellIndex++)
                {
                    var current2 = rowCopy[cellIndex];
                    if (current2.CellContents == null)
                    {
                        continue;
                    }
					int num = current2.CellContents.RowSpan;
					if (num > 1)
					{
						current2.CellContents.RowSpan = num - 1;
						row.CornerCells.Remove(current2);
                        row.CornerCells.Insert(cellIndex, new TxCornerCellDesigner(CornerCell(null, 0, 0)));
                        nextRow.CornerCells.Remove(nextRow.CornerCells[cellIndex]);
                        nextRow.CornerCells.Insert(cellIndex, current2);
					}
				}
			}
			if (b < a.CornerRows.Count)
			{
				for (int i = row.CornerCells.Count - 1; i >= 0; i--)
				{
					var cd = row.CornerCells[i].CellContents;
					if (cd == null)
					{
						for (int j = b - 1; j >= 0; j--)
						{
							cd = a.CornerRows[j].CornerCells[i].CellContents;
							if (cd != null)
							{
								// For example, a cell at row 0 with RowSpan 3 reaches row 1
								// (0+3>1), so removing row 1 makes its RowSpan 2. A span ending
								// above b is left alone.
								if (cd.RowSpan <= 1 || j + cd.RowSpan <= b)
								{
									break;
								}
								cd.RowSpan--;
								break;
							}
						}
					}
				}
			}
            foreach (var corner in row.CornerCells)
            {
                if (corner.CellContents != null)
                {
                    rst.Add(corner.CellContents.Component.ReportItem);
                }
            }
            a.CornerRows.Remove(row);
            return rst;
        }

        /// <summary>
        /// The level's band runs from bounds c to c+1, and CutOutCrosswise removes everything
        /// inside it. For example, bounds [0, 1in, 2.5in] at level 1 cut 1in to 2.5in, and the
        /// callback reports 1.5in. The items of the removed headers are returned.
        /// </summary>
        private static IEnumerable<IComponent> RemoveHierarchyLevel(TablixOperationContext a, TxHierarchyDesigner b, int c, Action<Length> d)
		{
			var items = new List<IComponent>();
			var rowHierarchy = b.Component.Adapt();
			var boundaries = rowHierarchy.LevelsBounds().ToList();
			Length levelStart = boundaries[c];
			Length levelEnd = boundaries[c + 1];
			var removedHeaders = ProcessHierarchy<IEnumerable<object>>(a, rowHierarchy, by => TreeOperations.CutOutCrosswise(by, levelStart, levelEnd, false));
			items.AddRange(removedHeaders.Select(cg => ((TablixHeader)cg).CellContents.ReportItem));
			d(levelEnd - levelStart);
			return items;
        }

        /// <summary>
        /// Records the Level of every sized node, then removes the branch for the c-th node yielded
        /// by Traverse down to childless nodes. Depths left with no sized node are reported deepest
        /// first, so the removals done by the callbacks don't shift shallower indices. For example,
        /// depths {0,1,2} with depth 2 emptied call both callbacks with 2.
        /// </summary>
        private static IEnumerable<IComponent> RemoveHierarchyBranch(TablixOperationContext a, TxHierarchyDesigner b, int c, Action<int> d, Action<int> e)
		{
			var items = new List<IComponent>();
			var hierarchyRoot = b.Component.Adapt();
			var nodeToDepthMapping = new Dictionary<object, int>();
			foreach (var node in hierarchyRoot.Flatten(dc => dc.Children))
			{
				if (node.Size != Length.Zero)
				{
					nodeToDepthMapping[node.Item] = node.Level();
				}
			}
			// DefaultIfEmpty(-1) covers a hierarchy with no sized nodes, in which case the depth
			// pass below is skipped.
			int maxDepthBeforeBranchRemoving = nodeToDepthMapping.Values.DefaultIfEmpty(-1).Max();
			var branchLineArray = (new[]
			{
				hierarchyRoot
			}).Traverse(@do => @do.Children, ds => !ds.Children.Any()).ToList();
            var childrenNodes = ProcessHierarchy(a, branchLineArray[c], dt => TreeOperations.RemoveAdjacent(dt));
			items.AddRange(childrenNodes.Select(dx => (TablixMember)dx.Item).Where(dy => dy.TablixHeader != null).Select(ei => ei.TablixHeader.CellContents.ReportItem));
		    if (maxDepthBeforeBranchRemoving >= 0)
		    {
		        foreach (var node in childrenNodes)
		        {
		            nodeToDepthMapping.Remove(node.Item);
		        }
	            var visualDepthMask = new BitArray(maxDepthBeforeBranchRemoving + 1);
	            visualDepthMask.SetAll(false);
	            foreach (var visualDepth in nodeToDepthMapping.Values)
	            {
	                visualDepthMask[visualDepth] = true;
	            }
	            for (int depth = maxDepthBeforeBranchRemoving; depth >= 0; depth--)
	            {
	                if (!visualDepthMask[depth])
	                {
	                    d(depth);
                        e(depth);
	                }
	            }
            }
		    return items;
		}

        private static IEnumerable<IComponent> RemoveColumnFromCorner(TxCornerDesigner a, int b)
		{
			if (a.CornerRows.Count == 0)
			{
				return Enumerable.Empty<IComponent>();
			}
			return a.CornerRows.RemoveColumnFromRows(b, by => by.CornerCells, cb => cb.CellContents);
		}

		private static IEnumerable<IComponent> RemoveColumnFromBody(TxBodyDesigner a, int b)
		{
			a.BodyColumns.Remove(a.BodyColumns[b]);
			return a.BodyRows.RemoveColumnFromRows(b, by => by.Cells, cb => cb.CellContents);
		}

		/// <summary>
		/// Handles three cases in each row. A placeholder at the index is dropped, and the nearest
		/// content cell to its left shrinks if its span covered the index. A spanning content cell
		/// followed by a placeholder drops that placeholder and shrinks, keeping its item.
		/// Otherwise the content cell is removed and its item returned. For example, removing 0
		/// from [A(2), empty, B] gives [A(1), B].
		/// </summary>
		private static IEnumerable<IComponent> RemoveColumnFromRows<TRow, TCell, TCellComponent>(this IEnumerable<TRow> a, int b, Func<TRow, DesignCollection<TCellComponent, TCell>> c, Func<TCell, CellContentsDesigner> d) where TRow : ItemDesignerBase where TCell : class, IItemDesigner<TCellComponent> where TCellComponent : Component
		{
			var destroyed = new List<IComponent>();
			foreach (var current in a)
			{
				var cellDesigners = c.Invoke(current);
				var cellContentsDesigner = d(cellDesigners[b]);
				if (cellContentsDesigner == null)
				{
					cellDesigners.Remove(cellDesigners[b]);
					for (int i = b - 1; i >= 0; i--)
					{
						cellContentsDesigner = d(cellDesigners[i]);
						if (cellContentsDesigner != null)
						{
							if (cellContentsDesigner.ColSpan <= 1 || i + cellContentsDesigner.ColSpan <= b)
							{
								break;
							}
							cellContentsDesigner.ColSpan--;
							break;
						}
					}
				}
				else if (cellDesigners.Count > b + 1 && d(cellDesigners[b + 1]) == null && cellContentsDesigner.ColSpan > 1)
				{
					cellDesigners.Remove(cellDesigners[b + 1]);
					cellContentsDesigner.ColSpan--;
				}
				else
				{
					destroyed.Add(cellContentsDesigner.Component.ReportItem);
					cellDesigners.Remove(cellDesigners[b]);
				}
			}
			return destroyed;
		}

		#endregion

		#region Remove column/row group

		public static bool CanRemoveColumnGroup(TablixOperationContext a)
		{
			// Group removal is offered whenever the context reports an active group on that axis.
			return a.ActiveColumnGroup != null;
		}

		public static void RemoveColumnGroup(TablixOperationContext a)
		{
			RemoveGroup(a, a.ActiveColumnGroup);
		}

		public static bool CanRemoveRowGroup(TablixOperationContext a)
		{
			return a.ActiveRowGroup != null;
		}

		public static void RemoveRowGroup(TablixOperationContext a)
		{
			RemoveGroup(a, a.ActiveRowGroup);
		}

		/// <summary>
		/// A grouped member without a header but with children is removed from the tree by
		/// TreeOperations.RemoveNode. Any other grouped member just loses its grouping and keeps
		/// its header as a static member.
		/// </summary>
		private static void RemoveGroup(TablixOperationContext a, TxGroup b)
		{
			INode node = b.Member.Component.Adapt();
			ProcessHierarchy(a, node, delegate(INode cb)
			{
				if (cb.Value == null && cb.Children.Any())
				{
					TreeOperations.RemoveNode(cb);
					return;
				}
				cb.Color = null;
			});
		}

		#endregion

		#region Split

		public static bool CanSplit(TablixOperationContext a)
		{
			return a.SelectedCells.Any(CanSplit);
		}

		public static void Split(TablixOperationContext a)
		{
			// Every selected cell that can split is split one at a time, each against the model
			// left by the previous split.
			foreach (var current in a.SelectedCells)
			{
				if (CanSplit(current))
				{
					Split(a, current);
				}
			}
		}

		/// <summary>
		/// Body and corner cells split only when spanned. Hierarchy cells split when an adjacent or
		/// crosswise split applies.
		/// </summary>
		private static bool CanSplit(TxCell a)
		{
			var sourceArea = a.Area;
			switch (sourceArea)
			{
				case Areas.Body:
					if (a.ColSpan > 1 || a.RowSpan > 1)
					{
						return true;
					}
					break;
				case Areas.Corner:
					if (a.ColSpan > 1 || a.RowSpan > 1)
					{
						return true;
					}
					break;
				case Areas.RowHierarchy:
				case Areas.ColumnHierarchy:
					return CanAdjacentSplit(a) || CanCrosswiseSplit(a);
			}
			return false;
		}

		private static bool CanCrosswiseSplit(TxCell a)
		{
			// A crosswise split needs more than one child member under the cell's member.
			return (a.Member != null ? a.Member.Component.Adapt().Children.Count() : 0) > 1;
		}

		/// <summary>
		/// An adjacent split needs a header spanning across levels: more than one column in the row
		/// hierarchy, or more than one row in the column hierarchy.
		/// </summary>
		private static bool CanAdjacentSplit(TxCell a)
		{
			var sourceArea = a.Area;
			if (sourceArea != Areas.RowHierarchy)
			{
				if (sourceArea == Areas.ColumnHierarchy)
				{
					return a.RowSpan > 1;
				}
			}
			else
			{
				return a.ColSpan > 1;
			}
			return false;
		}

		private static void Split(TablixOperationContext a, TxCell b)
        {
            var context2 = a;
            var cell = b;
            TxDesigner designerInternalDesigner = context2.ViewModel.Designer.InternalDesigner;
            // New cells get report items styled like the item being split.
            Func<ReportItem> createReportItem = () => context2.ViewModel.Designer.StyledReportItem(cell.ReportItem.Style);
            switch (cell.Area)
            {
                case Areas.Body:
                    BodySplit(designerInternalDesigner.Body, context2.ViewModel.BodyRange, cell, createReportItem);
                    return;
                case Areas.Corner:
                    CornerSplit(designerInternalDesigner.Corner, cell, createReportItem);
                    return;
                case Areas.RowHierarchy:
                case Areas.ColumnHierarchy:
                    HierarchySplit(context2, cell, createReportItem);
                    return;
			}
		}

		/// <summary>
		/// Splits only horizontally within the cell's first row. The slots from j+1 to k get fresh
		/// 1x1 contents and replacement designers, and the original ColSpan drops to 1. For
		/// example, a cell at body column 1 spanning 3 fills columns 2 and 3. RowSpan is not
		/// changed.
		/// </summary>
		private static void BodySplit(TxBodyDesigner a, CellRange b, TxCell c, Func<ReportItem> d)
		{
			int i = c.StartRowIndex - b.StartRow;
			int j = c.StartColumnIndex - b.StartColumn;
			int k = c.EndColumnIndex - b.StartColumn;
			var row = a.BodyRows[i];
			var cellContents = row.Cells[j].CellContents;
			for (int l = j + 1; l <= k; l++)
			{
				var cell = row.Cells[l];
				cell.ComponentCellContentsProperty.SetValue(cell.Component, new CellContents
				{
					ColSpan = 1,
					RowSpan = 1,
					ReportItem = d()
				});
				row.Cells.Remove(cell);
				row.Cells.Insert(l, new TxBodyCellDesigner(cell.Component));
			}
			cellContents.ColSpan = 1;
		}

		/// <summary>
		/// Every slot of the span except the original gets fresh 1x1 contents and a new designer.
		/// The original is then reset to 1x1 and keeps its item.
		/// </summary>
		private static void CornerSplit(TxCornerDesigner a, TxCell b, Func<ReportItem> c)
		{
			var cellContents = a.CornerRows[b.StartRowIndex].CornerCells[b.StartColumnIndex].CellContents;
			for (int i = b.StartRowIndex; i <= b.EndRowIndex; i++)
			{
				var row = a.CornerRows[i];
				for (int j = b.StartColumnIndex; j <= b.EndColumnIndex; j++)
				{
					var cell = row.CornerCells[j];
					if (cell.CellContents != cellContents)
					{
						cell.SetCellContents(new CellContents
						{
							ColSpan = 1,
							RowSpan = 1,
							ReportItem = c()
						});
						row.CornerCells.Remove(cell);
						row.CornerCells.Insert(j, new TxCornerCellDesigner(cell.Component));
					}
				}
			}
			cellContents.ColSpan = 1;
			cellContents.RowSpan = 1;
		}

		/// <summary>
		/// A crosswise split is done first when possible, using the header size read before the
		/// tree changes. Each resulting part is then split adjacently if the cell also qualifies.
		/// Otherwise only the adjacent split runs.
		/// </summary>
		private static void HierarchySplit(TablixOperationContext a, TxCell b, Func<ReportItem> c)
		{
			var cell = b;
		    Func<Length, INode> generateNode = size => new NodeImpl(StaticMember(size, c));
			INode cNode = cell.Member.Component.Adapt();
			if (CanCrosswiseSplit(cell))
            {
                Length size = cell.Member.Component.TablixHeader.Size;
                ProcessHierarchy(a, cNode, dz =>
                {
                    var parts = TreeOperations.SplitCrosswise(dz, () => new NodeImpl(StaticMemberWithoutHeader()), () => new NodeImpl(StaticMember(size, c)));
                    if (CanAdjacentSplit(cell))
                    {
                        foreach (var part in parts)
                        {
                            ProcessHierarchy(a, part, dt => TreeOperations.SplitAdjacent(dt, generateNode));
                        }
                    }
                });
                return;
            }
            if (CanAdjacentSplit(cell))
			{
                var nodes = new[] { cNode };
				foreach (var node in nodes)
                {
					ProcessHierarchy(a, node, dt => TreeOperations.SplitAdjacent(dt, generateNode));
                }
            }
		}

		#endregion

		#region Total

		/// <summary>
		/// All selected cells must sit in one hierarchy with an active group on that axis. An empty
		/// selection falls into the column branch, since All is true for no elements.
		/// </summary>
		public static bool CanAddTotal(TablixOperationContext a)
        {
            if (a.SelectedCells.All(by => by.Area == Areas.ColumnHierarchy))
            {
                return a.ActiveColumnGroup != null;
            }

            return a.SelectedCells.All(cb => cb.Area == Areas.RowHierarchy) && a.ActiveRowGroup != null;
        }

        /// <summary>
        /// Only Before and After are accepted. For After, cells run from the highest start row and
        /// column down; for Before, from the lowest up. Each gets a cloned total member. The first
        /// processed cell's header receives the default total label and the rest are emptied. Then
        /// body rows or columns are added, the size grows and the refit rule of AddColumnRow
        /// applies.
        /// </summary>
        public static void AddTotal(TablixOperationContext a, TablixAddOperation b)
        {
            TablixDesigner designer = a.ViewModel.Designer;
			var operationType = b;
	        if (!CanAddTotal(a) || (operationType != TablixAddOperation.Before && operationType != TablixAddOperation.After))
		    {
                throw new InvalidOperationException("Can't add total: Wrong context and/or operation type");
		    }
            TxCell[] array = operationType == TablixAddOperation.After
				? a.SelectedCells.OrderByDescending(cs => cs.StartRowIndex).ThenByDescending(ds => ds.StartColumnIndex)
					.ToArray()
				: a.SelectedCells.OrderBy(dt => dt.StartRowIndex)
					.ThenBy(dx => dx.StartColumnIndex)
					.ToArray();
			foreach (var current in array)
			{
				Func<Style, ReportItem> createReportItem = designer.StyledReportItem;
				INode nodeToTotal = current.Member.Component.Adapt();
				// TreeOperations.AddTotal clones the subtree through CloneMember, and the node it
				// returns carries the new member.
				var newMember = ProcessHierarchy(a, nodeToTotal, node => TreeOperations.AddTotal(node, operationType == TablixAddOperation.Before, child => child.CloneMember(createReportItem)).Item as TablixMember);
				if (newMember == null)
				{
					throw new InvalidOperationException("Can't add total: Resulting tree is null");
				}
				((TextItemDesigner)designer.Host.GetDesigner(newMember.TablixHeader.CellContents.ReportItem)).SetShadowProperty("Value", current == array.First() ? ExpressionInfo.FromString(TablixResources.TotalDefaultLabel) : ExpressionInfo.FromString(string.Empty));
			}
            Length width = designer.ComponentWidth, height = designer.ComponentHeight;
            Length newWidth = designer.ComponentWidth, newHeight = designer.ComponentHeight;
            // Column-hierarchy totals add body columns over the selection's column span; row
            // totals add body rows over its row span.
            bool horizontal = a.SelectedCells.All(by => by.Area == Areas.ColumnHierarchy);
            if (horizontal)
            {
                Length widthDeduct = AddColumnTotalsInBody(a, a.SelectedCells.Min(ei => ei.StartColumnIndex),
                    a.SelectedCells.Max(ex => ex.EndColumnIndex), operationType);
                designer.SetWidth(newWidth += widthDeduct);
            }
            else
            {
                Length heightDeduct = AddRowTotalsInBody(a, a.SelectedCells.Min(el => el.StartRowIndex),
                    a.SelectedCells.Max(ey => ey.EndRowIndex), operationType);
                designer.SetHeight(newHeight += heightDeduct);
            }

			if (a.ViewModel.IsParentGrid)
			{
                designer.Fit(new DesignSize(width, height));
            }
			else if (a.ViewModel.IsFplReport)
			{
                designer.Fit(new DesignSize(newWidth, newHeight), new DesignSize(designer.ComponentWidth, designer.ComponentHeight));
			}
		}

		/// <summary>
		/// Converts visual rows to body rows, copies rows b to c through CreateTotalCell, and
		/// inserts the copies together at b for Before or at c+1 for After. The copies are built
		/// before any insert, so the template indices stay valid. For example, with the body at row
		/// 2, visual rows 3 to 4 with After copy body rows 1 to 2 into positions 3 and 4.
		/// </summary>
		private static Length AddRowTotalsInBody(TablixOperationContext a, int b, int c, TablixAddOperation d)
        {
			b -= a.ViewModel.BodyRange.StartRow;
			c -= a.ViewModel.BodyRange.StartRow;
			int totalInsertionPoint = (d == TablixAddOperation.Before) ? b : (d == TablixAddOperation.After) ? c + 1 : -1;
            var tableBody = a.ViewModel.Designer.InternalDesigner.Body;
			var rows = new List<TxBodyRowDesigner>();
			for (int i = b; i <= c; i++)
			{
                var templateRow = tableBody.BodyRows[i];
				var row = new TxBodyRowDesigner(new TablixRow
				{
					Height = a.ViewModel.DefaultCellHeight
				});
				for (int j = 0; j < templateRow.Cells.Count; j++)
				{
					row.Cells.Add(a.CreateTotalCell(templateRow.Cells[j]));
				}
				rows.Add(row);
			}
            Length deduct = a.ViewModel.Designer.DesignerCultureService.ZeroLength;
			foreach (var current2 in rows)
			{
                tableBody.BodyRows.Insert(totalInsertionPoint, current2);
				deduct += current2.Component.Height;
				totalInsertionPoint++;
			}
            return deduct;
        }

		/// <summary>
		/// Copies cells b to c of every row into the insertion point, then inserts the same number
		/// of default-width columns there. The returned width is their total.
		/// </summary>
		private static Length AddColumnTotalsInBody(TablixOperationContext a, int b, int c, TablixAddOperation d)
        {
            b -= a.ViewModel.BodyRange.StartColumn;
			c -= a.ViewModel.BodyRange.StartColumn;
			int totalInsertionPoint = (d == TablixAddOperation.Before) ? b : (d == TablixAddOperation.After) ? c + 1 : -1;
            var tableBody = a.ViewModel.Designer.InternalDesigner.Body;
            foreach (var current2 in tableBody.BodyRows)
			{
				var rows = new List<TxBodyCellDesigner>();
				for (int i = b; i <= c; i++)
				{
					rows.Add(a.CreateTotalCell(current2.Cells[i]));
				}
				int insertionIndex = totalInsertionPoint;
				foreach (var current in rows)
				{
					current2.Cells.Insert(insertionIndex, current);
					insertionIndex++;
				}
			}
            Length deduct = a.ViewModel.Designer.DesignerCultureService.ZeroLength;
            for (int k = b; k <= c; k++)
			{
				var tablixColumnDesigner = new TxBodyColumnDesigner(new TablixColumn
				{
					Width = a.ViewModel.DefaultCellWidth
				});
                tableBody.BodyColumns.Insert(totalInsertionPoint, tablixColumnDesigner);
				deduct += tablixColumnDesigner.Component.Width;
			}
            return deduct;
		}

		/// <summary>
		/// Placeholders stay placeholders. Other cells get a new styled item with the same spans. A
		/// non-empty value is trimmed, and a plain field reference is wrapped in Sum, so
		/// =Fields!Amount.Value becomes =Sum(Fields!Amount.Value). Other expressions are copied
		/// unchanged.
		/// </summary>
		private static TxBodyCellDesigner CreateTotalCell(this TablixOperationContext a, TxBodyCellDesigner b)
		{
			if (b.CellContents == null)
			{
				return new TxBodyCellDesigner(BodyCell(a.ViewModel.Designer.DefaultReportItem, 0));
			}
			var cellContents = b.CellContents.Component;
			var cell = new TablixCell();
			if (cellContents != null)
            {
				var reportItem = cellContents.ReportItem;
				var textItem = (TextItem)a.ViewModel.Designer.StyledReportItem(reportItem.Style);
				cell.CellContents = new CellContents
				{
					ColSpan = cellContents.ColSpan,
					RowSpan = cellContents.RowSpan,
					ReportItem = textItem
				};
                if (reportItem is TextItem textItem1 && textItem1.Value != ExpressionInfo.FromString(string.Empty))
                {
                    var text = textItem1.Value.ToString().Trim();
                    if (text.StartsWith("=Fields!"))
                    {
                        text = $"=Sum({text.Substring(1)})";
                    }
                    textItem.Value = (ExpressionInfo)text;
                }
            }
			return new TxBodyCellDesigner(cell);
		}

		/// <summary>
		/// A headerless member clones to a headerless member. Otherwise the clone keeps the header
		/// size, styles its new item like the original and copies the text value when both items
		/// are text items.
		/// </summary>
		private static INode CloneMember(this INode a, Func<Style, ReportItem> b)
		{
			var createReportItem = b;
			if (a.Value == null)
			{
				return new NodeImpl(StaticMemberWithoutHeader());
			}
			var currentHeader = (TablixHeader)a.Value;
			var reportItem = currentHeader.CellContents.ReportItem;
			var newMember = StaticMember(currentHeader.Size, () => createReportItem(reportItem.Style));
			var textItem = ((TablixHeader)a.Value).CellContents.ReportItem as TextItem;
			var textItem2 = newMember.TablixHeader.CellContents.ReportItem as TextItem;
			if (textItem != null && textItem2 != null)
			{
				textItem2.Value = textItem.Value;
			}
            return new NodeImpl(newMember);
        }

        #endregion

        #region Tablix validation

        /// <summary>
        /// Collects design-time validation entries from the body, the corner if present, each
        /// top-level member with its direct children, and the common checks. It then warns when the
        /// header extent plus summed row heights differs from Height, or the header extent plus
        /// summed column widths differs from Width.
        /// </summary>
        public static List<ValidationEntry> Validate(Tablix tablix)
        {
            var context = new ValidationContext(ValidationMode.DesignTime);
            var result =  new List<ValidationEntry>();
            result.AddRange(tablix.TablixBody.Validate(context));
            if (tablix.TablixCorner != null)
            {
                result.AddRange(tablix.TablixCorner.Validate(context));
            }
            foreach (var tablixMember in tablix.TablixColumnHierarchy.TablixMembers)
            {
                result.AddRange(ValidateMembers(tablixMember, context));
            }
            foreach (var tablixMember in tablix.TablixRowHierarchy.TablixMembers)
            {
                result.AddRange(ValidateMembers(tablixMember, context));
            }
            result.AddRange(tablix.ValidateCommon(context));
            //Check integral dimensions
            Length headerHeightMin = GetHeaderHeight(tablix.TablixColumnHierarchy.TablixMembers);
            // Starts from the column-header band height and adds every body row height.
            var headerHeight = tablix.TablixBody.TablixRows.Aggregate(headerHeightMin, (ci, b) => ci + b.Height);
            if (headerHeight != tablix.Height)
            {
                result.Add(new ValidationEntry(Severity.Warning, "Calculated height doesn't match", tablix));
            }
            Length headerWidthMin = GetHeaderHeight(tablix.TablixRowHierarchy.TablixMembers);
            var bodyWidth = tablix.TablixBody.TablixColumns.Aggregate(headerWidthMin, (cp, b) => cp + b.Width);
            if (bodyWidth != tablix.Width)
            {
                result.Add(new ValidationEntry(Severity.Warning, "Calculated width doesn't match", tablix));
            }
            return result;
        }

        /// <summary>
        /// A first pass over all top-level members fills one shared set through CollectDistances. A
        /// second pass measures each member against that set and keeps the largest result. No
        /// members gives zero.
        /// </summary>
        private static Length GetHeaderHeight(TablixItems<TablixMember> a)
		{
			Length length = Length.Zero;
			HashSet<Length> set = new HashSet<Length>();
			foreach (var tablixMember in a)
			{
				TxViewModel.CollectDistances(tablixMember, Length.Zero, Length.Zero, set);
			}
			foreach (var tablixMember in a)
			{
				Length length2 = TxViewModel.CollectDistances(tablixMember, Length.Zero, Length.Zero, set);
				if (length2 > length)
				{
					length = length2;
				}
			}
			return length;
		}

        /// <summary>
        /// Adds each top-level member's entries and those of its direct children.
        /// </summary>
        private static IEnumerable<ValidationEntry> ValidateMembers(TablixMember a, ValidationContext b)
        {
            List<ValidationEntry> array = new List<ValidationEntry>();
            array.AddRange(a.Validate(b));
            foreach (var member in a.TablixMembers)
            {
                array.AddRange(member.Validate(b));
            }
            return array;
        }

        #endregion
    }
}

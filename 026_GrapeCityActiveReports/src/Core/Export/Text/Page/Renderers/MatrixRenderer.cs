/*
 * Exports a matrix as nested XML: a matrix element, then the corner item, then the row members
 * walked recursively. Each leaf row member walks the column member tree and, for every leaf
 * column, writes the cell at that row and column. Sibling group members are wrapped once in a
 * DataCollectionName element, and total members are deferred until after that element closes. A
 * hidden member loses its own element unless OutputHiddenMatrixMembers is set, but its children
 * and cells are still walked. The cancellation token is checked in every loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class MatrixRenderer
      : ReportItemRendererBase
    {
        /// <summary>
        /// Incremented before the loop over deferred total column members in RenderCellRange and
        /// decremented after it.
        /// </summary>
        private int _recursionDepth;

        public override DataElementOutputResults Render(XmlExportContext context, Extensibility.Rendering.Components.IReportItem reportItem)
        {
            // Direct cast: an item that is not an IMatrix throws here rather than yielding
            // NoContent.
            var matrix = (IMatrix)reportItem;

			DataElementOutputResults result = DataElementOutputResults.NoContent;

			if (matrix.DataElementOutput == DataElementOutput.NoOutput)
				return result; // return if the element should not be output into XML.

			// XmlElement is reported as soon as the matrix element opens, even if the corner and
			// rows add nothing.
			result |= DataElementOutputResults.XmlElement;
			context.Writer.WriteStartElement(matrix.DataElementName);

			// cell(0,0)
			if (matrix.Corner != null)
			{
				// The corner is rendered through the context's dispatcher before any member, so
				// its output comes first inside the matrix element.
				result |= context.RenderReportItem(matrix.Corner);
			}

            // Only row members are walked from here; column members are reached for each leaf row
            // through RenderCellRange.
            result |= RenderChildren(context, matrix.RowMemberCollection, matrix);

            context.Writer.WriteEndElement();
			return result;
		}

        /// <summary>
        /// Walks one level of row members, skipping any without a report item or with an empty
        /// DataCollectionName. The first non-static outputable member opens a collection element,
        /// named after that member's DataCollectionName, which wraps all later siblings. For
        /// members [Total, A, B] the output is
        /// &lt;Coll&gt;&lt;A/&gt;&lt;B/&gt;&lt;/Coll&gt;&lt;Total/&gt;.
        /// </summary>
        private DataElementOutputResults RenderChildren(XmlExportContext context, IItemCollection<IMatrixMember> members, IMatrix matrix)
        {
            var result = DataElementOutputResults.NoContent;

            bool needsElement = true;
            bool groupElementOutput = false;
            var totalMembers = new List<IMatrixMember>();
            foreach (var member in members.Where(m => m.ReportItem != null && !string.IsNullOrEmpty(m.DataCollectionName)))
            {
                context.Cancel.ThrowIfCancellationRequested();

                // A member gets its own element only if it is visible (or hidden members are
                // requested) and its DataElementOutput is neither NoOutput nor ContentsOnly;
                // otherwise it is rendered with isMemberOutOfRange true, so its content is written
                // without its wrapper.
                bool memberOutput = (!member.Hidden || context.XmlExportSettings.OutputHiddenMatrixMembers) && member.DataElementOutput != DataElementOutput.NoOutput && member.DataElementOutput != DataElementOutput.ContentsOnly;
                            	
                // Totals are collected rather than rendered so they land after the group element
                // closes; a total whose output is anything but Output is dropped.
                if (member.IsTotal)
				{
					if (member.DataElementOutput == DataElementOutput.Output)
					{
						totalMembers.Add(member);
					}
					continue;
				}

                if (needsElement && !member.IsStatic && memberOutput)
                {
                    result |= DataElementOutputResults.XmlElement;
                    context.Writer.WriteStartElement(member.DataCollectionName);
                    groupElementOutput = true;
                    needsElement = false;
                }

                result |= RenderMember(context, matrix, member, !memberOutput);
            }

            if (groupElementOutput)
            {
                context.Writer.WriteEndElement();
            }

			if (totalMembers.Count > 0)
			{
                foreach (var member in totalMembers)
                {
                    context.Cancel.ThrowIfCancellationRequested();

                    if (member.DataElementOutput == DataElementOutput.Output)
                    {
                        result |= RenderMember(context, matrix, member, false);
                    }
                }
			}

            return result;
		}

        // Renders member and its underlying collection of child members
        private DataElementOutputResults RenderMember(XmlExportContext context, IMatrix matrix, IMatrixMember member, bool isMemberOutOfRange)
        {
            var result = DataElementOutputResults.NoContent;

            // A static member whose descendants reach no cell that would produce an element is
            // skipped with no output. With isColumn true, the leaf check scans every cell across
            // CellColumns in the row at the member's MemberCellIndex.
            if (member.IsStatic && !HasOutputableChild(context, member, true, matrix))
            {
                return result;
            }

            if (isMemberOutOfRange == false)
            {
                context.Writer.WriteStartElement(member.DataElementName);
                result |= DataElementOutputResults.Default;
            }

			if (member.IsStatic == false && isMemberOutOfRange == false)
			{
				// Static members contribute no report item of their own, only their children or
				// cells.
				result |= context.RenderReportItem(member.ReportItem);
			}

            var hasChildren = member.Children != null && member.Children.Count > 0;
            if (hasChildren && context.XmlExportSettings.OutputHiddenMatrixMembers == false)
            {
                // When hidden members are not exported, children count only if some descendant is
                // visible or static; a member whose children are all hidden is treated as a leaf
                // and its cells are written instead.
                hasChildren = HasOutputableChild(member, context.Cancel);
            }
            if (hasChildren)
            {
                result |= RenderChildren(context, member.Children, matrix);
            }
			else
			{
				// A leaf row passes its MemberCellIndex as both start and end, so each leaf column
				// writes exactly one cell from this row.
				RenderCellRange(context, matrix.ColumnMemberCollection, member.MemberCellIndex, member.MemberCellIndex, matrix);
            }

            if (isMemberOutOfRange == false)
            {
                context.Writer.WriteEndElement();
            }

			return result;
        }

        /// <summary>
        /// Applies the same skipping, grouping and total-deferral rules as RenderChildren to column
        /// members, carrying the row cell range down to the leaf columns.
        /// </summary>
        private DataElementOutputResults RenderCellRange(XmlExportContext context, IItemCollection<IMatrixMember> members, int start, int end, IMatrix matrix)
        {
            var result = DataElementOutputResults.NoContent;

            bool needsElement = true;
            bool groupElementOutput = false;
            var totalMembers = new List<IMatrixMember>();
            foreach (var member in members.Where(m => m.ReportItem != null && !string.IsNullOrEmpty(m.DataCollectionName)))
            {
                context.Cancel.ThrowIfCancellationRequested();

	            bool memberOutput = (!member.Hidden || context.XmlExportSettings.OutputHiddenMatrixMembers) && member.DataElementOutput != DataElementOutput.NoOutput && member.DataElementOutput != DataElementOutput.ContentsOnly;
                            	
                if (member.IsTotal)
				{
					if (member.DataElementOutput == DataElementOutput.Output)
					{
						totalMembers.Add(member);
					}
					continue;
				}

                if (needsElement && !member.IsStatic && memberOutput)
                {
                    result |= DataElementOutputResults.XmlElement;
                    context.Writer.WriteStartElement(member.DataCollectionName);
                    groupElementOutput = true;
                    needsElement = false;
                }

                result |= RenderRange(context, matrix, member, !memberOutput, start, end);
            }

            if (groupElementOutput)
            {
                context.Writer.WriteEndElement();
            }

			if (totalMembers.Count > 0)
			{
				_recursionDepth++;

                foreach (var member in totalMembers)
                {
                    context.Cancel.ThrowIfCancellationRequested();

                    if (member.DataElementOutput == DataElementOutput.Output)
                    {
                        result |= RenderRange(context, matrix, member, false, start, end);
                    }
                }

				_recursionDepth--;
			}

            return result;
        }

        private DataElementOutputResults RenderRange(XmlExportContext context, IMatrix matrix, IMatrixMember member, bool memberOutOfRange, int start, int end)
        {
            var result = DataElementOutputResults.NoContent;

            if (memberOutOfRange == false)
            {
                context.Writer.WriteStartElement(member.DataElementName);
                result |= DataElementOutputResults.XmlElement;
            }

            if (member.IsStatic == false && memberOutOfRange == false)
            {
                result |= context.RenderReportItem(member.ReportItem);
            }

            var hasChildren = member.Children != null && member.Children.Count > 0;
            if (hasChildren && context.XmlExportSettings.OutputHiddenMatrixMembers == false)
            {
                hasChildren = HasOutputableChild(member, context.Cancel);
            }
            if (hasChildren)
            {
                result |= RenderCellRange(context, member.Children, start, end, matrix);
            }
            else
            {
                // ii walks the row cell indexes and the leaf column's MemberCellIndex picks the
                // column; a row index of 2 and a column index of 3 write CellCollection[2, 3].
                for (int ii = start; ii <= end; ii++)
                {
                    context.Cancel.ThrowIfCancellationRequested();

                    var matrixCell = matrix.CellCollection[ii, member.MemberCellIndex];
                    GetValue(context, matrixCell);
                }
            }

            if (memberOutOfRange == false)
            {
                context.Writer.WriteEndElement();
            }

            return result;
        }

        /// <summary>
        /// Recursively asks whether a member leads to any cell that would write an element. An
        /// inner member answers for its children. A leaf with a negative MemberCellIndex has no
        /// cells and returns false; otherwise each cell in its line is tried, NoOutput cells are
        /// skipped, and the context's hint for the cell's item decides.
        /// </summary>
        private static bool HasOutputableChild(XmlExportContext context, IMatrixMember parent, bool isColumn, IMatrix matrix)
        {
            if (parent.Children != null && parent.Children.Count > 0)
            {
                for (int ii = 0; ii < parent.Children.Count; ii++)
                {
                    context.Cancel.ThrowIfCancellationRequested();

                    var child = parent.Children[ii];
                    if (HasOutputableChild(context, child, isColumn, matrix))
                    {
                        return true;
                    }
                }
                return false;
            }

            var lastMemberCellIndex = parent.MemberCellIndex;
            if (lastMemberCellIndex < 0)
            {
                return false;
            }

            var cellMax = isColumn ? matrix.CellColumns : matrix.CellRows;
            for (int ii = 0; ii < cellMax; ii++)
            {
                context.Cancel.ThrowIfCancellationRequested();

                var cell = isColumn ? matrix.CellCollection[lastMemberCellIndex, ii] : matrix.CellCollection[ii, lastMemberCellIndex];
                if (cell.DataElementOutput != DataElementOutput.NoOutput)
                {
                    // The hint does not write to the real output; renderers that keep the base
                    // hint render into a discarded writer instead.
                    var res = context.GetRenderResultHint(cell.ReportItem);
                    if ((res & DataElementOutputResults.XmlElement) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any child is visible, static, or has such a descendant; unlike the overload
        /// above, this one ignores cells and looks only at the Hidden and IsStatic flags.
        /// </summary>
        private static bool HasOutputableChild(IMatrixMember parent, System.Threading.CancellationToken token)
        {
            if (parent.Children == null)
            {
                return false;
            }

            if (parent.Children.Count <= 0)
            {
                return false;
            }

            for (int ii = 0; ii < parent.Children.Count; ii++)
            {
                token.ThrowIfCancellationRequested();

                var child = parent.Children[ii];

                if (child.Hidden == false || child.IsStatic || HasOutputableChild(child, token))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes one cell inside an element named by its DataElementName; NoOutput cells produce
        /// nothing, and the rendered item's result flags are not returned.
        /// </summary>
        private static void GetValue(XmlExportContext context, IMatrixCell cell)
        {
		    if (cell.DataElementOutput == DataElementOutput.NoOutput)
		    {
			    return; // skip !
		    }
		    context.Writer.WriteStartElement(cell.DataElementName);
		    context.RenderReportItem(cell.ReportItem);
		    context.Writer.WriteEndElement();			
	    }

		public static readonly MatrixRenderer Instance = new MatrixRenderer();
    }
}

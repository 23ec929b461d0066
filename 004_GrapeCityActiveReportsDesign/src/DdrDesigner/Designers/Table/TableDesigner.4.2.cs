/*
 * Keeps the table designer's cached column widths and row heights (_columnWidths, _rowHeights)
 * matched to the component's on-screen size, and writes them back into the report model when
 * needed. UpdateGridAdapter gathers every row through PatchAllRows, scales each column and row,
 * and then nudges them in small steps until their sums meet the target size. SetTableGroup
 * replaces a group definition and rebuilds the grid when a group header or footer appears or
 * disappears. The remaining helpers measure row collections, find designer row and column wrappers
 * by reference, and insert or remove a column together with its cells across every row section.
 * PatchAllRows fixes the top-to-bottom order in which row sections are visited.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentTray.Builder;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentTray.Builder.Uffp;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentTray.Builder.Uffp.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.GridUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Model.Sections;
using GrapeCity.ActiveReports.Design.DdrDesigner.PInvoke;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Rtl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UndoProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UndoProvider.Commands;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DragDrop;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.WinFormControlExtender;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Dashboard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extentions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyGridUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.FormatPainter;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	[ToolboxItem(false)]
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter,
		IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
	{
		/// <summary>
		/// Recomputes _columnWidths and _rowHeights from the displayed size and sets
		/// ActualComponentSize to their sum; withPadding measures against the current cached sums
		/// rather than the model's stored width and height.
		/// </summary>
		private void UpdateGridAdapter(bool withPadding)
		{
			Length zeroLength = DesignerCultureService.ZeroLength;
			Length backupTotalWidth = zeroLength;
			Length backupTotalHeight = zeroLength;
			// With padding, the previous totals come from the cached layout; otherwise they stay
			// zero and fall back to the model size below.
			if (withPadding)
			{
				backupTotalWidth = _columnWidths.Aggregate(zeroLength, (t, b) => t + b );
				backupTotalHeight = _rowHeights.Aggregate(zeroLength, (t, b) => t + b );
			}
			if (backupTotalWidth == zeroLength)
			{
				backupTotalWidth = ReportItem.Width;
			}
			if (backupTotalHeight == zeroLength)
			{
				backupTotalHeight = ReportItem.Height;
			}
			Length inUseCellWidth = zeroLength;
			Length inUseCellHeight = zeroLength;
			// Inside a parent grid the available cell size, not the component's own size, bounds
			// each column and row.
			if (IsParentGrid)
			{
				GetParentCellSize(out inUseCellWidth, out inUseCellHeight);
			}
			var allRows = new List<TableRow>();
			// Collects rows in PatchAllRows order, so allRows indexes match the visual row order;
			// null section collections are skipped.
			PatchAllRows((rc, b) =>
				{
					if (rc != null)
					{
						allRows.AddRange(rc.Cast<TableRow>());
					}
				}, 0);
			int numCols = ReportItem.TableColumns.Count;
			int numRows = allRows.Count;
			// Work is skipped only when neither padding nor a parent grid applies and the stored
			// design size already shows at the current display size.
			if ((IsParentGrid || withPadding) ||
				(ConversionService.ToDisplayWidth(backupTotalWidth) != ActualComponentSize.Width ||
				 ConversionService.ToDisplayHeight(backupTotalHeight) != ActualComponentSize.Height))
			{
				// The displayed size is converted back to design units in the unit of the previous
				// total, then capped by the parent's maximal size when that size is positive.
				Length returnableTotalWidth =
					ConversionService.DisplayXToDesignX(ActualComponentSize.Width, backupTotalWidth.OriginalUnit);
				if (Parent != null)
				{
					if (Parent.MaximalSize.Width.ToTwips() > 0)
					{
						if (returnableTotalWidth > Parent.MaximalSize.Width)
						{
							returnableTotalWidth = Parent.MaximalSize.Width;
						}
					}
				}
				// A zero result under padding would collapse the table, so the previous total is
				// kept instead.
				if (returnableTotalWidth.ToTwips() == 0 && withPadding)
				{
					returnableTotalWidth = backupTotalWidth;
				}
				Length returnableTotalHeight =
					ConversionService.DisplayYToDesignY(ActualComponentSize.Height, backupTotalHeight.OriginalUnit);
				if (Parent != null)
				{
					if (Parent.MaximalSize.Height.ToTwips() > 0)
					{
						if (returnableTotalHeight > Parent.MaximalSize.Height)
						{
							returnableTotalHeight = Parent.MaximalSize.Height;
						}
					}
				}
				if (returnableTotalHeight.ToTwips() == 0 && withPadding)
				{
					returnableTotalHeight = backupTotalHeight;
				}
				// Without padding, the model's own width and height remain the target that the
				// columns and rows must fill.
				Length backupTotalDesignWidth = withPadding ? returnableTotalWidth : ReportItem.Width;
				Length backupTotalDesignHeight = withPadding ? returnableTotalHeight : ReportItem.Height;
				// Step size for the balancing loops below: 20 twips per pass, shared across all
				// columns or rows.
				var pixel = Length.FromTwips(20, Length.Unit.Inch);
				Length[] cellWidths = new Length[numCols];
				Length[] rowWidths = new Length[numRows];
				// Minimum sizes come from the designer's wrapper arrays, by the same index as the
				// model columns and allRows.
				for (int i = 0; i < cellWidths.Length; i++)
				{
					cellWidths[i] = tableColumns[i].GetMinWidth();
				}
				for (int i = 0; i < rowWidths.Length; i++)
				{
					rowWidths[i] = tableRows[i].GetMinHeight();
				}

				_columnWidths = new List<Length>();
				Length totalWidth = zeroLength;
				for (int i = 0; i < numCols; i++)
				{
					// Scales the stored column width against either the parent cell width or the
					// displayed width.
					Length colMaxSize = ConversionService.CalculateWidth(ReportItem.Width,
						IsParentGrid ? ConversionService.ToDisplayWidth(inUseCellWidth) : ActualComponentSize.Width,
						ReportItem.TableColumns[i].Width, withPadding);
					// A column that scales to zero gets an equal share of the target, for example
					// 3 inches over 3 columns gives 1 inch each.
					if (DesignerHelper.ApproxEquals(colMaxSize, Length.Zero))
					{
						colMaxSize = Length.Multiply(backupTotalDesignWidth, 1f / numCols);
					}

					// A column is never narrower than its minimum width.
					colMaxSize = colMaxSize < cellWidths[i] ? cellWidths[i] : colMaxSize;
					_columnWidths.Add(colMaxSize);
					totalWidth += colMaxSize;
				}

				_rowHeights = new List<Length>();
				Length totalHeight = zeroLength;
				for (int i = 0; i < numRows; i++)
				{
					Length rowMaxSize = ConversionService.CalculateHeight(ReportItem.Height,
						IsParentGrid ? ConversionService.ToDisplayHeight(inUseCellHeight) : ActualComponentSize.Height,
						allRows[i].Height, withPadding);
					if (DesignerHelper.ApproxEquals(rowMaxSize, Length.Zero))
					{
						rowMaxSize = Length.Multiply(backupTotalDesignHeight, 1f / numRows);
					}
					rowMaxSize = rowMaxSize < rowWidths[i] ? rowWidths[i] : rowMaxSize;
					_rowHeights.Add(rowMaxSize);
					totalHeight += rowMaxSize;
				}

				// Skipped when there are no columns, which also avoids dividing by zero below.
				if (numCols > 0)
				{
					Length widthDiff = backupTotalDesignWidth - totalWidth;
					// Pass count is the difference in whole 20-twip steps, rounded up; for example
					// a 60-twip excess gives 3.
					int commonDivider = (int)System.Math.Ceiling(System.Math.Abs(widthDiff.ToTwips()) / pixel.ToTwips());
					if (DesignerHelper.ApproxLess(widthDiff, Length.Zero))
					{
						// Shrinks columns while the sum exceeds the target; the excess is measured
						// again on each pass because clamping to minimums can leave part of it.
						for (int t = 0; t <= commonDivider; t++)
						{
							widthDiff = _columnWidths.Aggregate(zeroLength, (sb, b) => sb + b) -
									backupTotalDesignWidth;
							if (DesignerHelper.ApproxLessOrEquals(widthDiff, Length.Zero))
								break;
							// Each pass removes at most 20 twips in total, split evenly; with 3
							// columns and a 60-twip excess each column loses about 6.67 twips per
							// pass, and the fourth pass ends on the check above.
							widthDiff = Length.FromTwips(
								((widthDiff > pixel ? pixel.ToTwips() : widthDiff.ToTwips()) / numCols),
								widthDiff.OriginalUnit);
							for (int i = 0; i < numCols; i++)
							{
								var newWidth = _columnWidths[i] - widthDiff;
								// Clamping means columns already at their minimum absorb nothing,
								// so the sum can stay above the target once the passes run out.
								newWidth = newWidth < cellWidths[i] ? cellWidths[i] : newWidth;
								_columnWidths[i] = newWidth;
							}
						}
					}
					else if (DesignerHelper.ApproxGreater(widthDiff, Length.Zero))
					{
						// Grows columns in the same 20-twip passes when their sum falls short of
						// the target; growth has no upper clamp.
						for (int t = 0; t <= commonDivider; t++)
						{
							widthDiff = backupTotalDesignWidth -
									_columnWidths.Aggregate(zeroLength, (sb, b) => sb + b);
							if (DesignerHelper.ApproxLessOrEquals(widthDiff, Length.Zero))
								break;
							widthDiff = Length.FromTwips(
								((widthDiff > pixel ? pixel.ToTwips() : widthDiff.ToTwips()) / numCols),
								widthDiff.OriginalUnit);
							for (int i = 0; i < numCols; i++)
							{
								_columnWidths[i] = _columnWidths[i] + widthDiff;
							}
						}
					}
				}

				if (numRows > 0)
				{
					Length heightDiff = backupTotalDesignHeight - totalHeight;
					// Here the pass count stays fractional, and t < commonDivider runs
					// ceil(commonDivider) passes; for example 2.5 gives 3.
					var commonDivider = (float)(System.Math.Abs(heightDiff.ToTwips()) / pixel.ToTwips());
					if (DesignerHelper.ApproxLess(heightDiff, Length.Zero))
					{
						// Shrinks rows toward the target in the same way as columns, never going
						// below each row's minimum height.
						for (int t = 0; t < commonDivider; t++)
						{
							heightDiff = _rowHeights.Aggregate(zeroLength, (sf, b) => sf + b) -
											backupTotalDesignHeight;
							if (DesignerHelper.ApproxLessOrEquals(heightDiff, Length.Zero))
								break;
							heightDiff = Length.FromTwips(
								((heightDiff > pixel ? pixel.ToTwips() : heightDiff.ToTwips()) / numRows),
								heightDiff.OriginalUnit);
							for (int i = 0; i < numRows; i++)
							{
								var newHeight = _rowHeights[i] - heightDiff;
								newHeight = newHeight < rowWidths[i] ? rowWidths[i] : newHeight;
								_rowHeights[i] = newHeight;
							}
						}
					}
					else if (DesignerHelper.ApproxGreater(heightDiff, Length.Zero))
					{
						// Grows rows toward the target when their sum falls short of it.
						for (int t = 0; t < commonDivider; t++)
						{
							heightDiff = backupTotalDesignHeight - _rowHeights.Aggregate(zeroLength, (sf, b) => sf + b);
							if (DesignerHelper.ApproxLessOrEquals(heightDiff, Length.Zero))
								break;
							heightDiff = Length.FromTwips(
								((heightDiff > pixel ? pixel.ToTwips() : heightDiff.ToTwips()) / numRows),
								heightDiff.OriginalUnit);
							for (int i = 0; i < numRows; i++)
							{
								_rowHeights[i] = _rowHeights[i] + heightDiff;
							}
						}
					}
				}
			}
			// The computed sizes are written back to the model unless padding is applied to a
			// table that can still be moved freely; inside a parent grid, or when the glyph cannot
			// move, they are always committed.
			var glyph = GetControlGlyph();
			if (!withPadding || IsParentGrid ||
				(glyph != null && glyph.Behavior != null && !glyph.Behavior.CanMoveGlyph(glyph)))
			{
				for (int c = 0; c < numCols; c++)
				{
					ReportItem.TableColumns[c].Width = _columnWidths[c];
				}

				for (int r = 0; r < numRows; r++)
				{
					allRows[r].Height = _rowHeights[r];
				}

				// A nested table reports the change outside of loading so that the containing
				// designer sees the new sizes.
				if (IsParentGrid && !Host.Loading)
				{
					NotificationService.ForceOnComponentsChanged(this, NotificationService.EmptyComponentChangedEventArgs);
				}
			}

			// The cached sums become the new component size, though the setter only stores them
			// while an undo is running.
			var totalLayoutWidth = _columnWidths.Aggregate(zeroLength, (t, b) => t + b);
			var totalLayoutHeight = _rowHeights.Aggregate(zeroLength, (t, b) => t + b);
			ActualComponentSize =
				new Size(ConversionService.ToDisplayWidth(totalLayoutWidth),
					ConversionService.ToDisplayHeight(totalLayoutHeight));
		}

		/// <summary>
		/// Gets or sets the actual component size, that will be used for the calculating logic in
		/// the table autosizing method
		/// </summary>
		private Size ActualComponentSize
		{
			get
			{
				// Outside of undo, the live control Size is always used; during undo, a stored
				// size is used if one was captured.
				if (!UndoService.UndoInProgress || _actualComponentSize.IsEmpty)
					return Size;
				else
					return _actualComponentSize;
			}

			// Only an undo in progress keeps the given value; any other assignment captures the
			// current Size.
			set { _actualComponentSize = UndoService.UndoInProgress ? value : Size; }
		}

		/// <summary>
		/// Replaces the group at groupNumber, rebuilding the grid only if a header or footer
		/// appears or disappears.
		/// </summary>
		internal void SetTableGroup(int groupNumber, TableGroup groupDefinition)
		{
			if (groupDefinition == null)
			{
				throw new ArgumentNullException("groupDefinition");
			}
			if (groupNumber < 0 || groupNumber >= ReportItem.TableGroups.Count)
			{
				throw new ArgumentOutOfRangeException("groupNumber");
			}

			bool regenerateRequired = false;
			Length deltaGroupHeight = DesignerCultureService.ZeroLength;
			// True when the header goes from having rows to none, or from none to some; replacing
			// one non-empty header with another leaves regeneration off.
			if (ReportItem.TableGroups[groupNumber].Header.TableRows.Count > 0 &&
				groupDefinition.Header.TableRows.Count == 0 ||
				(ReportItem.TableGroups[groupNumber].Header.TableRows.Count == 0 &&
				 groupDefinition.Header.TableRows.Count > 0))
			{
				// A removed header is measured from the rows being replaced, an added one from the
				// incoming definition.
				Length groupHeaderRowHeight =
					GetRowCollectionHeight(groupDefinition.Header.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Header.TableRows : groupDefinition.Header.TableRows);
				// For example, removing a header of two 0.25-inch rows makes the delta -0.5
				// inches, and adding them makes it +0.5 inches.
				if (groupDefinition.Header.TableRows.Count == 0)
				{
					deltaGroupHeight -= groupHeaderRowHeight;
				}
				else
				{
					deltaGroupHeight += groupHeaderRowHeight;
				}

				regenerateRequired = true;
			}

			if (ReportItem.TableGroups[groupNumber].Footer.TableRows.Count > 0 &&
				groupDefinition.Footer.TableRows.Count == 0 ||
				(ReportItem.TableGroups[groupNumber].Footer.TableRows.Count == 0 &&
				 groupDefinition.Footer.TableRows.Count > 0))
			{
				// The footer follows the same rule, and its delta adds to the header's.
				Length groupFooterRowHeight =
					GetRowCollectionHeight(groupDefinition.Footer.TableRows.Count == 0 ? ReportItem.TableGroups[groupNumber].Footer.TableRows : groupDefinition.Footer.TableRows);
				if (groupDefinition.Footer.TableRows.Count == 0)
				{
					deltaGroupHeight -= groupFooterRowHeight;
				}
				else
				{
					deltaGroupHeight += groupFooterRowHeight;
				}

				regenerateRequired = true;
			}

			// The definition is stored before regeneration, so InitializeColumnsAndRows rebuilds
			// from the new rows.
			ReportItem.TableGroups[groupNumber] = groupDefinition;
			if (regenerateRequired)
			{
				// The grid is reset and then grown or shrunk by the net height of the added or
				// removed sections.
				InitializeColumnsAndRows(false, false);
				gridUI.Reset(false);
				gridUI.AdjustHeight(deltaGroupHeight);
			}
		}

		/// <summary>
		/// Sums the row heights of a collection; null or empty gives zero.
		/// </summary>
		private Length GetRowCollectionHeight(TableRowCollection rowCollection)
		{
			Length height = DesignerCultureService.ZeroLength;
			if (rowCollection == null || rowCollection.Count == 0)
			{
				return height;
			}

			foreach (TableRow row in rowCollection)
			{
				height += row.Height;
			}

			return height;
		}

		/// <summary>
		/// Combined height of a group's header and footer rows; a null group gives zero.
		/// </summary>
		private Length GetGroupHeight(TableGroup group)
		{
			Length height = DesignerCultureService.ZeroLength;
			if (group == null)
			{
				return height;
			}

			height += CalculateRowsHeight(group.Header.TableRows);
			height += CalculateRowsHeight(group.Footer.TableRows);
			return height;
		}

		/// <summary>
		/// Same summation as GetRowCollectionHeight: null or empty gives zero.
		/// </summary>
		private Length CalculateRowsHeight(TableRowCollection rowCollection)
		{
			Length height = DesignerCultureService.ZeroLength;
			if (rowCollection == null || rowCollection.Count == 0)
			{
				return height;
			}

			foreach (TableRow row in rowCollection)
			{
				height += row.Height;
			}

			return height;
		}

		/// <summary>
		/// Returns the index of the designer row wrapper whose Row is this exact instance, or -1 if
		/// the row or the array is null, or the row is absent.
		/// </summary>
		private int FindRow(TableRow row)
		{
			if (row == null || tableRows == null)
			{
				return -1;
			}

			for (int i = 0; i < tableRows.Length; i++)
			{
				if (tableRows[i] != null)
				{
					// Matching is by reference, so an equal but distinct row object is not found.
					if (ReferenceEquals(tableRows[i].Row, row))
					{
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Column counterpart of FindRow: reference match on the wrapper's Column, otherwise -1.
		/// </summary>
		private int FindColumn(TableColumn column)
		{
			if (column == null || tableColumns == null)
			{
				return -1;
			}

			for (int i = 0; i < tableColumns.Length; i++)
			{
				if (tableColumns[i] != null)
				{
					if (ReferenceEquals(tableColumns[i].Column, column))
					{
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// The model column is inserted first, then every row section gets a cell at the same
		/// index, and only then are listeners told, so they see a consistent table.
		/// </summary>
		private void InsertColumn(int colIndex, TableColumn column)
		{
			ReportItem.TableColumns.Insert(colIndex, column);
			PatchAllRows(AddCellToRows, colIndex);
			ColumnInserted?.Invoke(colIndex);
		}

		/// <summary>
		/// Mirror of InsertColumn: removes the column, then its cell from each row, then raises
		/// ColumnRemoved.
		/// </summary>
		private void RemoveColumn(int colIndex)
		{
			ReportItem.TableColumns.RemoveAt(colIndex);
			PatchAllRows(RemoveCellFromRows, colIndex);
			ColumnRemoved?.Invoke(colIndex);
		}

		/// <summary>
		/// Visits the table header, group headers from first to last, details if present, group
		/// footers in reverse, and then the table footer, which is the top-to-bottom order of the
		/// rendered rows.
		/// </summary>
		private void PatchAllRows(RowPatchAction patchAction, int colIndex)
		{
			patchAction(ReportItem.Header.TableRows, colIndex);
			foreach (TableGroup group in ReportItem.TableGroups)
			{
				// A group without a header passes null, so every patch action must accept a null
				// collection.
				patchAction(group.Header?.TableRows, colIndex);
			}

			if (ReportItem.Details != null)
			{
				patchAction(ReportItem.Details.TableRows, colIndex);
			}

			// Footers are visited in reverse so that the innermost group's footer comes first,
			// closing the nesting opened by the headers.
			foreach (TableGroup group in Enumerable.Reverse(ReportItem.TableGroups))
			{
				patchAction(group.Footer?.TableRows, colIndex);
			}

			patchAction(ReportItem.Footer.TableRows, colIndex);
		}
	}
}

/*
 * Builds and sizes the designer's view of a table report item. The table is walked in one fixed
 * order: table header, group headers from outer to inner, details, group footers from inner to
 * outer, then table footer. That order fills the tableRows array and the _rowHeights list, and
 * UpdateGridAdapter indexes both in parallel with the model rows it collects. UpdateGridAdapter
 * fits column widths and row heights to a target size using per-column and per-row minimums, then
 * may write them back to the model and refresh ActualComponentSize. InitializeRowsAndCells
 * discards the previous row components and cell set before rebuilding them.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.DesignerHost;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.WizardForms;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.Design.Win;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
	{
		/// <summary>
		/// Rebuilds row designers and cells from the model. Each section is passed to
		/// InitRowsAndCells with its grouping and a level: 0 for table-level sections and details,
		/// i + 1 for the group at index i.
		/// </summary>
		private void InitializeRowsAndCells(bool preserveHeight = false)
		{
			_rowHeights = new List<Length>();
			cells = new TableCells(this);
			// Must run before tableRows is reassigned below, because it walks the old array to
			// destroy the previous row components.
			DestroyRows();

			tableRows = new TableRow[GetNumberOfRows()]; // Additional array for simple data manipulation
			//set component to its actual height depending on existed rows.
			if (preserveHeight)
				ResizeRows();
			InitRowsAndCells(((HeaderFooter)ReportItem.Header).TableRows, TableSection.Header, null, 0);
			for (int i = 0; i < ReportItem.TableGroups.Count; i++)
			{
				InitRowsAndCells(((HeaderFooter)ReportItem.TableGroups[i].Header)?.TableRows, TableSection.Header, ReportItem.TableGroups[i].Grouping, i + 1);
			}

			if (ReportItem.Details != null)
			{
				InitRowsAndCells(ReportItem.Details.TableRows, TableSection.Details, ReportItem.Details.Grouping, 0);
			}

			// Footers walk the groups in reverse, so the innermost group's footer comes first and
			// the footers mirror the headers around the details.
			for (int i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
			{
				InitRowsAndCells(((HeaderFooter)ReportItem.TableGroups[i].Footer)?.TableRows, TableSection.Footer, ReportItem.TableGroups[i].Grouping, i + 1);
			}
			InitRowsAndCells(((HeaderFooter)ReportItem.Footer).TableRows, TableSection.Footer, null, 0);
		}

		/// <summary>
		/// Scales each row by its share of the summed row height so the rows together match
		/// ComponentHeight. Each row keeps its original unit.
		/// </summary>
		private void ResizeRows()
		{
			var rows = CollectRows();
			var totalRows = rows.Sum(r => r.Height.ToTwips());
			foreach (var row in rows)
			{
				row.Height = Length.FromTwips((row.Height.ToTwips() / totalRows) * ComponentHeight.ToTwips(), row.Height.OriginalUnit);
			}
		}

		/// <summary>
		/// Column counterpart of ResizeRows: each width becomes its share of the summed widths
		/// times ComponentWidth.
		/// </summary>
		private void ResizeColumns()
		{
			var columns = ReportItem.TableColumns.OfType<PageReportModel.TableColumn>().ToArray();
			var totalColumns = columns.Sum(c => c.Width.ToTwips());
			foreach (var column in columns)
			{
				column.Width = Length.FromTwips((column.Width.ToTwips() / totalColumns) * ComponentWidth.ToTwips(), column.Width.OriginalUnit);
			}
		}

		/// <summary>
		/// Returns the model rows in the same section order InitializeRowsAndCells uses. Missing
		/// group headers or footers are skipped, while the table header and footer are always read.
		/// </summary>
		private List<PageReportModel.TableRow> CollectRows()
		{
			List<PageReportModel.TableRow> rows = new();
			// Add rows from Header
			rows.AddRange(((HeaderFooter)ReportItem.Header).TableRows);
			// Add rows from TableGroup Header
			for (int i = 0; i < ReportItem.TableGroups.Count; i++)
			{
				if (ReportItem.TableGroups[i].Header != null)
					rows.AddRange(((HeaderFooter)ReportItem.TableGroups[i].Header).TableRows);
			}
			// Add rows from Details
			if (ReportItem.Details != null)
			{
				rows.AddRange(ReportItem.Details.TableRows);
			}
			// Add rows from TableGroup Footer
			for (int i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
			{
				if (ReportItem.TableGroups[i].Footer != null)
					rows.AddRange(((HeaderFooter)ReportItem.TableGroups[i].Footer).TableRows);
			}
			// Add rows from Footer
			rows.AddRange(((HeaderFooter)ReportItem.Footer).TableRows);
			return rows;
		}

		/// <summary>
		/// Destroys every component in tableRows through the designer host but leaves the array
		/// itself in place. Callers replace it afterwards.
		/// </summary>
		private void DestroyRows()
		{
			if (tableRows != null)
			{
				foreach (var row in tableRows)
				{
					GetDesignerHost().DestroyComponent(row);
				}
			}
		}

		/// <summary>
		/// Destroys the report item behind each cell that has a designer, recursively, passing the
		/// FPL designer and the negation of LockResources. Nothing happens when there are no cells
		/// or no host.
		/// </summary>
		private void DestroyCells()
		{
			if (cells != null)
			{
				var host = GetDesignerHost();
				if (host != null)
				{
					var FplDesigner = DesignerUtilities.GetFplDesigner(this);
					foreach (ReportCellRange cell in cells)
					{
						if (cell.Designer != null)
						{
							DesignerUtilities.DestroyRecursively(host, cell.Designer.Component as ReportItem, FplDesigner, !LockResources);
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts rows across all sections, skipping missing group headers and footers. The result
		/// sizes tableRows, so it must equal the number of rows InitRowsAndCells fills.
		/// </summary>
		private int GetNumberOfRows()
		{
			int count = ((HeaderFooter)ReportItem.Header).TableRows.Count;
			if (ReportItem.Details != null)
			{
				count += ReportItem.Details.TableRows.Count;
			}

			count += ((HeaderFooter)ReportItem.Footer).TableRows.Count;

			foreach (var tableGroup in ReportItem.TableGroups)
			{
				count += tableGroup.Header != null ? ((HeaderFooter)tableGroup.Header).TableRows.Count : 0;
				count += tableGroup.Footer != null ? ((HeaderFooter)tableGroup.Footer).TableRows.Count : 0;
			}

			return count;
		}

		/// <summary>
		/// Computes _columnWidths and _rowHeights for a target size. Each entry starts from
		/// ConversionService's per-item size, is raised to its minimum, and is then nudged in small
		/// steps until the totals meet the target. With fromDesigner the target comes from
		/// ActualComponentSize, otherwise from the model's Width and Height.
		/// </summary>
		private void UpdateGridAdapter(bool fromDesigner)
		{
			var zeroLength = DesignerCultureService.ZeroLength;
			var columnsWidth = zeroLength;
			var rowsHeight = zeroLength;
			if (fromDesigner)
			{
				columnsWidth = _columnWidths.Aggregate(zeroLength, (current, width) => current + width);
				rowsHeight = _rowHeights.Aggregate(zeroLength, (current, height) => current + height);
			}

			// A zero total, either because the lists are empty or because fromDesigner is false,
			// falls back to the model's size.
			if (columnsWidth == zeroLength)
			{
				columnsWidth = ReportItem.Width;
			}

			if (rowsHeight == zeroLength)
			{
				rowsHeight = ReportItem.Height;
			}

			var cellWidth = zeroLength;
			var cellHeight = zeroLength;
			if (IsParentGrid)
			{
				GetParentCellSize(out cellWidth, out cellHeight);
			}

			var allRows = new List<PageReportModel.TableRow> { };
			PatchAllRows(delegate (TableRowCollection rows, int ignore)
			{
				if (rows != null)
				{
					allRows.AddRange(rows.Cast<PageReportModel.TableRow>());
				}
			}, 0);
			var columnsCount = ReportItem.TableColumns.Count;
			var rowsCount = allRows.Count;
			// Recalculation is skipped only for a table outside a grid, when called from the model
			// side, and when the model totals already render at the current size.
			var sizeUnchanged = !IsParentGrid && !fromDesigner && ConversionService.ToDisplayWidth(columnsWidth) == ActualComponentSize.Width && ConversionService.ToDisplayHeight(rowsHeight) == ActualComponentSize.Height;
			if (!sizeUnchanged)
			{
				// Converts the display size into design units using the unit of the summed widths.
				// It is capped by the parent's maximal width only when that cap is positive.
				Length computedWidth = ConversionService.DisplayXToDesignX(ActualComponentSize.Width, columnsWidth.OriginalUnit);
				if (Parent != null)
				{
					if (Parent.MaximalSize.Width.ToTwips() > 0)
					{
						if (computedWidth > Parent.MaximalSize.Width)
						{
							computedWidth = Parent.MaximalSize.Width;
						}
					}
				}

				// A zero result during a designer-driven update keeps the previous summed width
				// rather than collapsing the table.
				if (computedWidth.ToTwips() == 0 && fromDesigner)
				{
					computedWidth = columnsWidth;
				}

				Length computedHeight = ConversionService.DisplayYToDesignY(ActualComponentSize.Height, rowsHeight.OriginalUnit);
				if (Parent != null)
				{
					if (Parent.MaximalSize.Height.ToTwips() > 0)
					{
						if (computedHeight > Parent.MaximalSize.Height)
						{
							computedHeight = Parent.MaximalSize.Height;
						}
					}
				}

				if (computedHeight.ToTwips() == 0 && fromDesigner)
				{
					computedHeight = rowsHeight;
				}

				var finalWidth = fromDesigner ? computedWidth : ReportItem.Width;
				var finalHeight = fromDesigner ? computedHeight : ReportItem.Height;

				// The step used by the shift passes below: at most 20 twips of difference is
				// spread over the columns or rows in each pass.
				var averageCellWidth = Length.FromTwips(20, Length.Unit.Point);
				//INIT GRID COLUMNS AND ROWS LIMITS
				var minColumnsWidths = new Length[columnsCount];
				var minRowsHeights = new Length[rowsCount];
				for (var i = 0; i < minColumnsWidths.Length; i++)
				{
					minColumnsWidths[i] = tableColumns[i].GetMinWidth();
				}
				for (var i = 0; i < minRowsHeights.Length; i++)
				{
					// tableRows and allRows must list rows in the same order, because index i
					// picks both the minimum and the model row.
					minRowsHeights[i] = tableRows[i].GetMinHeight();
				}
				//GENERATE NEW GRID WIDTH WITH LIMITS AND COLLECT RESIZED COLUMNS WIDTH
				_columnWidths = new List<Length> { };
				var currentWidth = zeroLength;
				for (var i = 0; i < columnsCount; i++)
				{
					// Inside a parent grid the cell's size is used as the display size instead of
					// the component's own size.
					var currentColumnDesignerWidth = ConversionService.CalculateWidth(ReportItem.Width, IsParentGrid ? ConversionService.ToDisplayWidth(cellWidth) : ActualComponentSize.Width, ReportItem.TableColumns[i].Width, fromDesigner);
					// A column that comes out roughly zero gets an equal share of the final width,
					// for example 3000 twips over 3 columns gives 1000 each.
					if (DesignerUtilities.ApproxEquals(currentColumnDesignerWidth, Length.Zero))
					{
						currentColumnDesignerWidth = Length.Multiply(finalWidth, 1f / columnsCount);
					}

					currentColumnDesignerWidth = currentColumnDesignerWidth < minColumnsWidths[i] ? minColumnsWidths[i] : currentColumnDesignerWidth;
					_columnWidths.Add(currentColumnDesignerWidth);
					currentWidth += currentColumnDesignerWidth;
				}
				//GENERATE NEW GRID HEIGHT WITH LIMITS AND COLLECT RESIZED ROWS HEIGHT
				_rowHeights = new List<Length> { };
				var currentHeight = zeroLength;
				for (var i = 0; i < rowsCount; i++)
				{
					var currentRowDesignerHeight = ConversionService.CalculateHeight(ReportItem.Height, IsParentGrid ? ConversionService.ToDisplayHeight(cellHeight) : ActualComponentSize.Height, allRows[i].Height, fromDesigner);
					if (DesignerUtilities.ApproxEquals(currentRowDesignerHeight, Length.Zero))
					{
						currentRowDesignerHeight = Length.Multiply(finalHeight, 1f / rowsCount);
					}

					currentRowDesignerHeight = currentRowDesignerHeight < minRowsHeights[i] ? minRowsHeights[i] : currentRowDesignerHeight;
					_rowHeights.Add(currentRowDesignerHeight);
					currentHeight += currentRowDesignerHeight;
				}
				//CALCULATE COLUMNS WIDTH SHIFT
				if (columnsCount > 0)
				{
					// Example: a target of 2000 twips and columns totalling 2060 gives -60, so
					// passes is 3. Each pass removes 20/3 twips from each column (2040, 2020,
					// 2000), and the next pass sees no excess and stops.
					var averageWidth = finalWidth - currentWidth;
					var passes = (int)Math.Ceiling(Math.Abs(averageWidth.ToTwips() / averageCellWidth.ToTwips()));
					if (DesignerUtilities.ApproxLess(averageWidth, Length.Zero))
					{
						for (var p = 0; p <= passes; p++) //sum width is larger component width, must resize 
						{
							averageWidth = _columnWidths.Aggregate(zeroLength, (c, w) => c + w) - finalWidth;
							if (DesignerUtilities.ApproxLessOrEquals(averageWidth, Length.Zero))
							{
								break;
							}

							// The excess is recomputed from the current widths each pass, because
							// the minimum clamp can stop some columns from shrinking by the full
							// step.
							averageWidth = Length.FromTwips((averageWidth > averageCellWidth ? averageCellWidth : averageWidth).ToTwips() / columnsCount, averageWidth.OriginalUnit);
							for (var i = 0; i < columnsCount; i++)
							{
								var newColumnWidth = _columnWidths[i] - averageWidth;
								// Clamped columns stop shrinking, so the total may stay above the
								// target once the pass limit runs out.
								newColumnWidth = newColumnWidth < minColumnsWidths[i] ? minColumnsWidths[i] : newColumnWidth;
								_columnWidths[i] = newColumnWidth;
							}
						}
					}
					else if (DesignerUtilities.ApproxGreater(averageWidth, Length.Zero))
					{
						for (var p = 0; p <= passes; p++) //sum width is smaller than component width, must grow 
						{
							averageWidth = finalWidth - _columnWidths.Aggregate(zeroLength, (c, w) => c + w);
							if (DesignerUtilities.ApproxLessOrEquals(averageWidth, Length.Zero))
							{
								break;
							}

							averageWidth = Length.FromTwips((averageWidth > averageCellWidth ? averageCellWidth : averageWidth).ToTwips() / columnsCount, averageWidth.OriginalUnit);
							for (var i = 0; i < columnsCount; i++)
							{
								_columnWidths[i] += averageWidth;
							}
						}
					}
				}

				//CALCULATE ROWS HEIGHT SHIFT
				if (rowsCount > 0)
				{
					var averageHeight = finalHeight - currentHeight;
					// The row pass count uses the same quotient as the column count, but without
					// ceiling, and the loops below run while p is less than it.
					var passes = (Math.Abs(averageHeight.ToTwips()) / averageCellWidth.ToTwips());
					if (DesignerUtilities.ApproxLess(averageHeight, Length.Zero))
					{
						for (var p = 0; p < passes; p++)
						{
							averageHeight = _rowHeights.Aggregate(zeroLength, (r, h) => r + h) - finalHeight;
							if (DesignerUtilities.ApproxLessOrEquals(averageHeight, Length.Zero))
							{
								break;
							}

							averageHeight = Length.FromTwips((averageHeight > averageCellWidth ? averageCellWidth : averageHeight).ToTwips() / rowsCount, averageHeight.OriginalUnit);
							for (var i = 0; i < rowsCount; i++)
							{
								var newRowHeight = _rowHeights[i] - averageHeight;
								newRowHeight = newRowHeight < minRowsHeights[i] ? minRowsHeights[i] : newRowHeight;
								_rowHeights[i] = newRowHeight;
							}
						}
					}
					else if (DesignerUtilities.ApproxGreater(averageHeight, Length.Zero))
					{
						for (var p = 0; p < passes; p++)
						{
							averageHeight = finalHeight - _rowHeights.Aggregate(zeroLength, (r, h) => r + h);
							if (DesignerUtilities.ApproxLessOrEquals(averageHeight, Length.Zero))
							{
								break;
							}

							averageHeight = Length.FromTwips((averageHeight > averageCellWidth ? averageCellWidth : averageHeight).ToTwips() / rowsCount, averageHeight.OriginalUnit);
							for (var i = 0; i < rowsCount; i++)
							{
								_rowHeights[i] += averageHeight;
							}
						}
					}
				}
			}

			var controlGlyph = GetControlGlyph();
			// The model is updated when the change did not come from the designer, when the table
			// sits in a parent grid, or when the glyph's behavior says it cannot move. Otherwise
			// the new sizes stay only in the designer lists.
			if (!fromDesigner || IsParentGrid || (controlGlyph != null && controlGlyph.Behavior != null && !controlGlyph.Behavior.CanMoveGlyph(controlGlyph)))
			{
				//REGENERATE GRID WIDTH AND HEIGHT
				for (var i = 0; i < columnsCount; i++)
				{
					ReportItem.TableColumns[i].Width = _columnWidths[i];
				}

				for (var i = 0; i < rowsCount; i++)
				{
					allRows[i].Height = _rowHeights[i];
				}

				// Grid-hosted tables raise a components-changed notification with empty arguments,
				// except while the host is still loading.
				if (IsParentGrid && !Host.Loading)
				{
					NotificationService.ForceOnComponentsChanged(this, NotificationService.EmptyComponentChangedEventArgs);
				}
			}

			// The displayed size always comes from the computed lists, even when recalculation was
			// skipped.
			var sumWidth = _columnWidths.Aggregate(zeroLength, (current, width) => current + width);
			var sumHeight = _rowHeights.Aggregate(zeroLength, (current, height) => current + height);
			ActualComponentSize = new Size(ConversionService.ToDisplayWidth(sumWidth), ConversionService.ToDisplayHeight(sumHeight));
		}

		/// <summary>
		/// The cached size is returned only during an undo and only when it is not empty. At all
		/// other times the component's Size is returned.
		/// </summary>
		private Size ActualComponentSize {
			get {
				return UndoService.UndoInProgress && !_actualComponentSize.IsEmpty ? _actualComponentSize : Size;
			}
			set {
				// Outside an undo, the assigned value is ignored and the cache takes the
				// component's current Size instead.
				_actualComponentSize = UndoService.UndoInProgress ? value : Size;
			}
		}
	}
}

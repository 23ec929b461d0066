using System;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners
{
	/// <summary>
	/// Class represents the decoration adorner for the Tablix.
	/// </summary>
	internal class TxDecorationAdorner
	{
		/// <summary>
		/// The decoration adorner.
		/// </summary>
		public Adorner Adorner { get; private set; }

		/// <summary>
		/// Gets the Tablix view model.
		/// </summary>
		public TxViewModel ViewModel { get; private set; }

		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="viewModel">The Tablix view model.</param>
		public TxDecorationAdorner(TxViewModel viewModel)
		{
			// The view model must already own a designer with a BehaviorService; the adorner is
			// built against it here.
			ViewModel = viewModel;
			Adorner = new Adorner(viewModel.Designer.BehaviorService);
			// This adorner holds one glyph, which covers the whole designer surface.
			Adorner.Glyphs.Add(new TxDecorationGlyph(this));
		}

		/// <summary>
		/// Represtents a glyph object for the decoration adorner of the Tablix.
		/// </summary>
		public class TxDecorationGlyph : Glyph
		{
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			/// <param name="adorner">An adorner for the glyph.</param>
			public TxDecorationGlyph(TxDecorationAdorner adorner) : base(adorner.ViewModel.Behavior)
			{
				// The glyph reaches the designer and view model only through this owner, so both
				// always match the adorner's.
				Adorner = adorner;
			}

			/// <summary>
			/// Gets the area(rectangle) occupied by the glyph.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					// With no designer yet, an empty rectangle keeps hit testing and painting
					// inert.
					if (Designer == null)
					{
						return new Rectangle();
					}
					Rectangle bounds = new Rectangle(0, 0, Designer.Width, Designer.Height);
					// The size is the control's own, but the location is moved into adorner-window
					// coordinates, where painting and hit testing happen.
					bounds.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					return bounds;
				}
			}

			/// <summary>
			/// Gets the component associated with the glyph.
			/// </summary>
			public override System.ComponentModel.IComponent Component
			{
				get { return Designer.Component; }
			}

			/// <summary>
			/// Gets designer associated with the glyph component.
			/// </summary>
			public override System.Windows.Forms.Control ComponentDesigner
			{
				get { return Designer; }
			}

			/// <summary>
			/// Gets the decoration adorner.
			/// </summary>
			private TxDecorationAdorner Adorner { get; set; }

			/// <summary>
			/// Gets the Tablix designer.
			/// </summary>
			private TablixDesigner Designer { get { return Adorner.ViewModel.Designer; } }

			/// <summary>
			/// Gets the Tablix view model.
			/// </summary>
			private TxViewModel ViewModel { get { return Adorner.ViewModel; } }

			/// <summary>
			/// Gets a cursor for a given coordinates.
			/// </summary>
			/// <param name="location">The mouse location.</param>
			/// <returns>The cursor.</returns>
			public override System.Windows.Forms.Cursor GetHitTest(System.Drawing.Point location)
			{
				// Once the mouse is over the body, any insert marker shown from a header is
				// hidden.
				if (Bounds.Contains(location))
				{
					ViewModel.HideInsertAdorners();
				}
				// Returning null means this glyph never supplies a cursor, so glyphs beneath it
				// still get the hit.
				return null;
			}

			/// <summary>
			/// Draws the selection for the active cell.
			/// </summary>
			/// <param name="g">A canvas on which to draw.</param>
			public void DrawSelection(Graphics g)
			{
				// Only the first selected range is highlighted; with no selection nothing is
				// drawn.
				var context = ViewModel.SelectionHelper.Selection;
				if (context.SelectedCells.Count == 0)
					return;

				using (var frameStroke = new Pen(TxColors.AccentColor, 3.0f))
				using (var fogFill = new SolidBrush(TxColors.SelectionHighlightColor))
				{
					// Null matrix entries mark positions with no cell to draw; they are skipped
					// and count as "outside" for the border test.
					var cells = ViewModel.SelectionHelper.Matrix;
					var activeCell = context.SelectedCells[0];
					for (int r = 0; r < ViewModel.Rows.Count; r++)
					{
						for (int c = 0; c < ViewModel.Columns.Count; c++)
						{
							var cell = cells[r, c];
							if (cell == null)
								continue;
							var cellRect = new Rectangle(cell.Left, cell.Top, cell.Width, cell.Height);
							// Cell coordinates are relative to the control, so they are shifted by
							// the glyph origin into adorner-window space.
							cellRect.Offset(Bounds.Left, Bounds.Top);

							// draw a fog over non-active cells
							if (r < activeCell.StartRowIndex ||
								r > activeCell.EndRowIndex ||
								c < activeCell.StartColumnIndex ||
								c > activeCell.EndColumnIndex)
							{
								// Cells whose row or column falls outside the first range are
								// dimmed, leaving that range clear.
								g.FillRectangle(fogFill, cellRect);
							}

							// drawing border, only left, top, right, bottom
							bool drawLeft = (c - 1 < 0) || cells[r, c - 1] == null;
							bool drawTop = (r - 1 < 0) || cells[r - 1, c] == null;
							bool drawRight = (c + 1 >= ViewModel.Columns.Count) || cells[r, c + 1] == null;
							bool drawBottom = (r + 1 >= ViewModel.Rows.Count) || cells[r + 1, c] == null;
							if (drawLeft)
								g.DrawLine(frameStroke, cellRect.Left, cellRect.Top, cellRect.Left, cellRect.Top + cellRect.Height);
							if (drawTop)
								g.DrawLine(frameStroke, cellRect.Left - 1, cellRect.Top, cellRect.Left + cellRect.Width + 2, cellRect.Top);
							if (drawRight)
								g.DrawLine(frameStroke, cellRect.Left + cellRect.Width, cellRect.Top, cellRect.Left + cellRect.Width, cellRect.Top + cellRect.Height);
							if (drawBottom)
								g.DrawLine(frameStroke, cellRect.Left - 1, cellRect.Top + cellRect.Height, cellRect.Left + cellRect.Width + 2, cellRect.Top + cellRect.Height);
						}
					}
				}
			}

			/// <summary>
			/// Draws the group.
			/// </summary>
			/// <param name="g">A canvas on which to draw.</param>
			/// <param name="group">The group to draw.</param>
			/// <param name="operation">The operation.</param>
			/// <param name="isColumnsGroup">If set to <c>true</c> draws the columns group, otherwise draws the rows group.</param>
			private void DrawGroup(Graphics g, TxGroup group, TablixOperationContext operation, bool isColumnsGroup)
			{
				// A group counts as active if it is either the active column group or the active
				// row group, and is then stroked in the accent color.
				bool isActive = (operation.ActiveColumnGroup == group) || (operation.ActiveRowGroup == group);
				var bounds = Bounds;

				using (var groupBorderStroke = new Pen(isActive ? TxColors.SupAccentColor : TxColors.HeaderBordersColor, 3.0f))
				{
					if (isColumnsGroup)
					{
						// The left offset is the width of all columns before group.Start; the top
						// offset is the height of all rows above the group's level.
						var colStart = bounds.Left + ViewModel.GetColumnIntervalWidth(0, group.Start - 1);
						var rowStart = bounds.Top + ViewModel.GetRowIntervalHeight(0, group.Level - 1);
						var colWidth = ViewModel.GetColumnIntervalWidth(group.Start, group.End);

						// start point, end point
						g.DrawLine(groupBorderStroke, colStart + 1, rowStart + 2, colStart + colWidth, rowStart + 2);
						g.DrawLine(groupBorderStroke, colStart + 2, rowStart + 1, colStart + 2, rowStart + 12);
						g.DrawLine(groupBorderStroke, colStart + colWidth - 2, rowStart + 1, colStart + colWidth - 2, rowStart + 12);
					}
					else
					{
						// For row groups the axes swap: level picks the column offset and
						// Start/End give the vertical span.
						var colStart = bounds.Left + ViewModel.GetColumnIntervalWidth(0, group.Level - 1);
						var rowStart = bounds.Top + ViewModel.GetRowIntervalHeight(0, group.Start - 1);
						var rowHeight = ViewModel.GetRowIntervalHeight(group.Start, group.End);

						g.DrawLine(groupBorderStroke, colStart + 2, rowStart + 1, colStart + 2, rowStart + rowHeight);
						g.DrawLine(groupBorderStroke, colStart + 1, rowStart + 2, colStart + 12, rowStart + 2);
						g.DrawLine(groupBorderStroke, colStart + 1, rowStart + rowHeight - 2, colStart + 12, rowStart + rowHeight - 2);
					}
				}
			}

			/// <summary>
			/// Draws the area separator.
			/// </summary>
			/// <param name="g">A canvas on which to draw.</param>
			/// <param name="index">The index of the row or column where to draw a separator.</param>
			/// <param name="isColumnSeparator">If set to <c>true</c> draws the column separator, otherwise draws the row separator.</param>
			private void DrawAreaSeparator(Graphics g, int index, bool isColumnSeparator)
			{
				var bounds = Bounds;

				// the Y or X relative to control origin
				int pos = isColumnSeparator ? bounds.Left + ViewModel.GetColumnIntervalWidth(0, index - 1) : bounds.Top + ViewModel.GetRowIntervalHeight(0, index - 1);
				var p1 = isColumnSeparator ? new Point(pos, bounds.Top) : new Point(bounds.Left, pos);
				var p2 = isColumnSeparator ? new Point(pos, bounds.Bottom) : new Point(bounds.Right, pos);
				// Two dashed lines are drawn 2px either side of the boundary, giving a double line
				// centred on it.
				var offset = isColumnSeparator ? new Size(2, 0) : new Size(0, 2);

				using (var stroke = new Pen(TxColors.AreaSeparatorsColor, 1.0f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
				{
					g.DrawLine(stroke, p1 + offset, p2 + offset);
					g.DrawLine(stroke, p1 - offset, p2 - offset);
				}
			}

			/// <summary>
			/// Paints the glyph.
			/// </summary>
			/// <param name="e">An event associated with paint operation.</param>
			public override void Paint(System.Windows.Forms.PaintEventArgs e)
			{
				// A null event leaves the glyph unpainted and throws no exception.
				if (e == null)
				{
					return;
				}

				// drawing body and headers separators
				if (ViewModel.BodyRange.StartRow > 0)
				{
					DrawAreaSeparator(e.Graphics, ViewModel.BodyRange.StartRow, false);
				}

				if (ViewModel.BodyRange.StartColumn > 0)
				{
					DrawAreaSeparator(e.Graphics, ViewModel.BodyRange.StartColumn, true);
				}

				// drawing selection
				DrawSelection(e.Graphics);

				var context = ViewModel.SelectionHelper.Selection;

				// Ordering by a bool puts false first, so the active group is drawn last and its
				// accent bracket lies over overlapping inactive ones.
				var sorted = from g in ViewModel.ColGroups orderby (g == context.ActiveColumnGroup) select g;
				foreach (var group in sorted)
				{
					DrawGroup(e.Graphics, group, context, true);
				}

				sorted = from g in ViewModel.RowGroups orderby (g == context.ActiveRowGroup) select g;
				foreach (var group in sorted)
				{
					DrawGroup(e.Graphics, group, context, false);
				}
			}
		}

	}
}

/*
 * Draws and hit-tests the header strips around a grid in the report designer. GridHeaderAdorner
 * creates one Adorner on the designer's BehaviorService and adds three glyphs to it: a column
 * strip above the grid, a row strip to its left and a corner square where they meet. Each glyph
 * works out its Bounds from the designer's location in the adorner window, offset by
 * SectionDesigner.EmptySpaceLength. The strips walk the view model's columns or rows, adding up
 * display-unit sizes, to find which one a point falls on. The result picks a cursor, a selectable
 * descriptor or a highlight colour. HeaderHitTestResult carries the hit kind and index, with Empty
 * and -1 when nothing is hit.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Adorners
{
	internal class GridHeaderAdorner
	{
		#region Properties

		public Behavior.Adorner Adorner { get; private set; }

		public GridViewModel ViewModel { get; private set; }

		public GridHeaderColumnsGlyph ColumnsGlyph { get; }

		public GridHeaderRowsGlyph RowsGlyph { get; }

		public GridHeaderCornerGlyph CornerGlyph { get; }

		#endregion

		#region Public methods

		public void HideColumnHeaderGlyph()
		{
			// Only the corner and column glyphs are removed, so the row strip stays on the
			// adorner.
			Adorner.Glyphs.Remove(CornerGlyph);
			Adorner.Glyphs.Remove(ColumnsGlyph);
		}
		#endregion

		#region Constructors

		public GridHeaderAdorner(GridViewModel a)
		{
			this.ViewModel = a;
			// All three glyphs share this adorner and reach the designer and view model through
			// it.
			this.Adorner = new Behavior.Adorner(a.Designer.BehaviorService);
			this.ColumnsGlyph = new GridHeaderColumnsGlyph(this);
			this.RowsGlyph = new GridHeaderRowsGlyph(this);
			this.CornerGlyph = new GridHeaderCornerGlyph(this);

			this.Adorner.Glyphs.Add(this.ColumnsGlyph);
			this.Adorner.Glyphs.Add(this.RowsGlyph);
			this.Adorner.Glyphs.Add(this.CornerGlyph);
		}
		#endregion

		#region GridHeaderGlyph
		public abstract class GridHeaderGlyph : Behavior.Glyph
		{
			#region protected

			protected GridHeaderAdorner Adorner { get; private set; }

			/// <summary>
			/// Both helpers go through the owning adorner's view model, so they always reflect its
			/// current designer.
			/// </summary>
			protected ListDesigner Designer { get { return Adorner.ViewModel.Designer; } }

			protected GridViewModel ViewModel { get { return Adorner.ViewModel; } }

			protected GridHeaderGlyph(GridHeaderAdorner a)
				: base(a.ViewModel.Behavior)
			{
				this.Adorner = a;
			}

			#endregion

			#region Glyph overrides

			public override IComponent Component
			{
				get { return this.Designer.Component; }
			}

			public override Control ComponentDesigner
			{
				get { return this.Designer; }
			}

			#endregion

			public abstract HeaderHitTestResult GetHitTestResult(Point a);

		}
		#endregion

		#region GridHeaderColumnsGlyph

		public class GridHeaderColumnsGlyph : GridHeaderGlyph
		{
			public GridHeaderColumnsGlyph(GridHeaderAdorner a)
				: base(a)
			{
			}


			public override Rectangle Bounds
			{
				get
				{
					// An empty rectangle is returned when there is no designer, so nothing can be
					// hit or painted.
					if (Designer == null) return new Rectangle();

					int emptyWidth = SectionDesigner.EmptySpaceLength;
					Rectangle ret = new Rectangle(0, 0, Designer.Width, emptyWidth);
					ret.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					// The strip is as wide as the grid and EmptySpaceLength tall, sitting just
					// above the grid's top edge.
					ret.Y -= emptyWidth;
					return ret;
				}
			}

			public override Guid UIContext
			{
				get
				{
					return this.Designer.GetUIContext();
				}
			}

			public override HeaderHitTestResult GetHitTestResult(Point a)
			{
				// Checks run in this order for each column: resize band, insert band, then the
				// whole column. The first match wins. Example: Left 100 and column 0 is 40 wide,
				// so x is 140. A point near 140 means Resize, 120–144 means InsertColumn, and
				// 100–139 means Normal.
				int x = Bounds.Left;
				for (int i = 0; i < ViewModel.Columns.Count; ++i)
				{
					int width = ViewModel.Designer.ConversionService.HorizontalLengthToDisplayUnits(ViewModel.Columns[i].Width);
					x += width;
					Rectangle rect = new Rectangle(x - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2, Bounds.Top, ControlBodyGlyph.ThinSelectionFrameSize.Width, Bounds.Height);
					// The resize band is centred on the column's right edge. It is never reported
					// when the designer is a parent grid.
					if (rect.Contains(a) && !Designer.IsParentGrid)
					{
						return new HeaderHitTestResult(HeaderHitStates.Resize, i);
					}
					// The right half of the column plus 5 extra pixels, which reach into the next
					// column.
					rect = new Rectangle(x - width / 2, Bounds.Top, width / 2 + 5, Bounds.Height);
					if (rect.Contains(a))
					{
						return new HeaderHitTestResult(HeaderHitStates.InsertColumn, i);
					}
					rect = new Rectangle(x - width, Bounds.Top, width, Bounds.Height);
					if (rect.Contains(a))
					{
						return new HeaderHitTestResult(HeaderHitStates.Normal, i);
					}
				}
				return new HeaderHitTestResult();
			}

			public bool HasSelectedColumns { get; private set; }

			public override Cursor GetHitTest(Point a)
			{
				// Returning null outside the strip lets other glyphs handle the point.
				if (!Bounds.Contains(a)) return null;

				var res = GetHitTestResult(a);
				if (res.HitState == HeaderHitStates.Empty)
				{
					return Behavior.Cursor;
				}
				if (res.HitState == HeaderHitStates.Resize)
				{
                    // For a parent grid the last column gets no resize cursor. The index, the view
                    // model's CanSizeColumn and this check must all allow it.
                    bool isTheLastCell = res.Index == ViewModel.Columns.Count - 1 && Designer.IsParentGrid;
                    if (res.Index >= 0 && ViewModel.CanSizeColumn(ViewModel.Columns[res.Index]) && !isTheLastCell)
                    {
                        return Cursors.SizeWE;
                    }
                    return Behavior.Cursor;
                }
				if (res.HitState == HeaderHitStates.InsertColumn || res.HitState == HeaderHitStates.Normal)
				{
					return Cursors.PanSouth;
				}
				return Behavior.Cursor;
			}

			internal override object GetObjectAtPoint(Point a)
			{
				Column hittedColumn = null;
				int x = Bounds.Left;
				foreach (var c in ViewModel.Columns)
				{
					int width = ViewModel.Designer.ConversionService.HorizontalLengthToDisplayUnits(c.Width);
					x += width;
					// Each column's span is widened by half the selection frame width on each
					// side, so a click on a border still selects the nearer column, found left to
					// right.
					Rectangle rect = new Rectangle(x - width - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2, Bounds.Top, width + ControlBodyGlyph.ThinSelectionFrameSize.Width, Bounds.Height);
					if (rect.Contains(a))
					{
						hittedColumn = c;
						break;
					}
				}
				if (hittedColumn != null)
					return ViewModel.ColumnDescriptors[hittedColumn.Index];
				return Component;
			}

			public override void Paint(PaintEventArgs a)
			{
				// Reset on each paint, so HasSelectedColumns only reflects columns drawn selected
				// in the latest pass.
				HasSelectedColumns = false;
				int x = Bounds.Left;
				foreach (var column in ViewModel.Columns)
				{
					int width = 0;
					// Columns with zero display width are not drawn, and x still advances by their
					// width.
					if ((width = ViewModel.Designer.ConversionService.HorizontalLengthToDisplayUnits(column.Width)) > 0)
					{
						var rect = new Rectangle(x, Bounds.Top, width, Bounds.Height);
						if (ViewModel.SelectedColumns.Contains(column))
						{
							HasSelectedColumns = true;
							a.Graphics.FillRectangle(new SolidBrush(TxColors.HeaderSelectedBackgroundColor), rect);
						}
						else
						{
							// A column not selected itself but covered by any selected cell's
							// column range gets the active colour. All others get the plain header
							// colour.
							Color color = ViewModel.SelectedCells.Any(cell => cell.StartColumnIndex <= column.Index && cell.EndColumnIndex >= column.Index) ? TxColors.HeaderActiveBackgroundColor : TxColors.HeaderBackgroundColor;
							a.Graphics.FillRectangle(new SolidBrush(color), rect);
						}

						a.Graphics.DrawRectangle(new Pen(TxColors.HeaderBordersColor, 1), rect);
					}

					x += width;
				}
			}


		}
		#endregion

		#region GridHeaderRowsGlyph

		public class GridHeaderRowsGlyph : GridHeaderGlyph
		{
			public GridHeaderRowsGlyph(GridHeaderAdorner a)
				: base(a)
			{
			}


			public override Rectangle Bounds
			{
				get
				{
					if (Designer == null) return new Rectangle();

					int emptyHeight = SectionDesigner.EmptySpaceLength;
					Rectangle ret = new Rectangle(0, 0, emptyHeight, Designer.Height);
					ret.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					// The strip is EmptySpaceLength wide and as tall as the grid, sitting just
					// left of the grid's left edge.
					ret.X -= emptyHeight;
					return ret;
				}
			}

			public override Guid UIContext
			{
				get
				{
					return this.Designer.GetUIContext();
				}
			}

			public override HeaderHitTestResult GetHitTestResult(Point a)
			{
				// Mirrors the column test vertically: resize band at each row's bottom edge, then
				// the lower half plus 5 pixels for InsertRow, then the whole row. Unlike columns,
				// the resize band here is not turned off for a parent grid.
				int y = Bounds.Top;
				for (int i = 0; i < ViewModel.Rows.Count; ++i)
				{
					int height = ViewModel.Designer.ConversionService.VerticalLengthToDisplayUnits(ViewModel.Rows[i].Height);
					y += height;
					Rectangle rect = new Rectangle(Bounds.Left, y - ControlBodyGlyph.ThinSelectionFrameSize.Height / 2, Bounds.Width, ControlBodyGlyph.ThinSelectionFrameSize.Height);
					if (rect.Contains(a))
					{
						return new HeaderHitTestResult(HeaderHitStates.Resize, i);
					}
					rect = new Rectangle(Bounds.Left, y - height / 2, Bounds.Width, height / 2 + 5);
					if (rect.Contains(a))
					{
						return new HeaderHitTestResult(HeaderHitStates.InsertRow, i);
					}
					rect = new Rectangle(Bounds.Left, y - height, Bounds.Width, height);
					if (rect.Contains(a))
					{
						return new HeaderHitTestResult(HeaderHitStates.Normal, i);
					}
				}
				return new HeaderHitTestResult();
			}

			public bool HasSelectedRows { get; private set; }

			public override Cursor GetHitTest(Point a)
			{
				if (!Bounds.Contains(a)) return null;

				var res = GetHitTestResult(a);
				if (res.HitState == HeaderHitStates.Empty)
				{
					return Behavior.Cursor;
				}
				if (res.HitState == HeaderHitStates.Resize)
				{
					// In a parent grid the last row gets no resize cursor, even when CanSizeRow
					// allows it.
					bool isTheLastCell = res.Index == ViewModel.Rows.Count - 1 && Designer.IsParentGrid;
					if (res.Index >= 0 && ViewModel.CanSizeRow(ViewModel.Rows[res.Index]) && !isTheLastCell)
					{
						return Cursors.SizeNS;
					}
					return Behavior.Cursor;
				}
				if (res.HitState == HeaderHitStates.InsertRow || res.HitState == HeaderHitStates.Normal)
				{
					return Cursors.PanEast;
				}
				return Behavior.Cursor;
			}

			internal override object GetObjectAtPoint(Point a)
			{
				Row hittedRow = null;
				int y = Bounds.Top;
				foreach (var c in ViewModel.Rows)
				{
					int height = ViewModel.Designer.ConversionService.VerticalLengthToDisplayUnits(c.Height);
					y += height;
					// Widened by half the frame height above and below, so border clicks select a
					// row descriptor.
					Rectangle rect = new Rectangle(Bounds.Left, y - height - ControlBodyGlyph.ThinSelectionFrameSize.Height / 2, Bounds.Width, height + ControlBodyGlyph.ThinSelectionFrameSize.Height);
					if (rect.Contains(a))
					{
						hittedRow = c;
						break;
					}
				}
				if (hittedRow != null)
					return ViewModel.RowDescriptors[hittedRow.Index];
				return Component;
			}

			public override void Paint(PaintEventArgs a)
			{
				HasSelectedRows = false;
				int y = Bounds.Top;
				foreach (var row in ViewModel.Rows)
				{
					int height = 0;
					if ((height = ViewModel.Designer.ConversionService.HorizontalLengthToDisplayUnits(row.Height)) > 0)
					{
						var rect = new Rectangle(Bounds.Left, y, Bounds.Width, height);
						if (ViewModel.SelectedRows.Contains(row))
						{
							HasSelectedRows = true;
							a.Graphics.FillRectangle(new SolidBrush(TxColors.HeaderSelectedBackgroundColor), rect);
						}
						else
						{
							// Rows covered by any selected cell's row range get the active colour.
							Color color = ViewModel.SelectedCells.Any(x => x.StartRowIndex <= row.Index && x.EndRowIndex >= row.Index) ? TxColors.HeaderActiveBackgroundColor : TxColors.HeaderBackgroundColor;
							a.Graphics.FillRectangle(new SolidBrush(color), rect);
						}
						a.Graphics.DrawRectangle(new Pen(TxColors.HeaderBordersColor, 1), rect);
					}
					y += height;
				}
			}
		}
		#endregion

		#region GridHeaderCornerGlyph
		public class GridHeaderCornerGlyph : GridHeaderGlyph
		{
			public GridHeaderCornerGlyph(GridHeaderAdorner a)
				: base(a)
			{
			}

			public override Rectangle Bounds
			{
				get
				{
					if (Designer == null) return new Rectangle();

					int emptyWidth = SectionDesigner.EmptySpaceLength;
					int emptyHeight = SectionDesigner.EmptySpaceLength;
					// A square of EmptySpaceLength on each side, placed diagonally above-left of
					// the grid's origin.
					Rectangle ret = new Rectangle(0, 0, emptyHeight, emptyWidth);
					ret.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					ret.X -= emptyHeight;
					ret.Y -= emptyWidth;
					return ret;
				}
			}

			public override Control ComponentDesigner
			{
				get { return this.Adorner.ViewModel.Designer; }
			}

			public override IComponent Component
			{
				get { return this.Adorner.ViewModel.Designer.Component; }
			}



			public override HeaderHitTestResult GetHitTestResult(Point a)
			{
				Rectangle rectBounds = this.Bounds;
				// Splits the square into quarters: top-right gives InsertColumn and bottom-left
				// gives InsertRow, both with index -1 because no column or row is involved. With a
				// 20-pixel square at (0,0), right is (10,0,10,10) and bottom is (0,10,10,10).
				Rectangle right = new Rectangle(rectBounds.Left + rectBounds.Width / 2, rectBounds.Top, rectBounds.Width / 2, rectBounds.Height / 2);
				Rectangle bottom = new Rectangle(rectBounds.Left, rectBounds.Top + rectBounds.Width / 2, rectBounds.Width / 2, rectBounds.Height / 2);
				if (right.Contains(a)) return new HeaderHitTestResult(HeaderHitStates.InsertColumn, -1);
				if (bottom.Contains(a)) return new HeaderHitTestResult(HeaderHitStates.InsertRow, -1);

				return new HeaderHitTestResult();
			}

			public override Cursor GetHitTest(Point a)
			{
				if (!Bounds.Contains(a)) return null;

				// Inside the corner the default behaviour cursor is always shown.
				return Behavior.Cursor;
			}

			public override void Paint(PaintEventArgs a)
			{
				a.Graphics.FillRectangle(new SolidBrush(TxColors.HeaderBackgroundColor), Bounds);
				a.Graphics.DrawRectangle(new Pen(TxColors.HeaderBordersColor, 1), Bounds);
			}

		}
		#endregion
	}

	/// <summary>
	/// The parameterless constructor gives the "nothing hit" result that callers test through
	/// HitState Empty.
	/// </summary>
	internal sealed class HeaderHitTestResult
	{
		public HeaderHitStates HitState { get; set; }

		public int Index { get; set; }

		public HeaderHitTestResult()
		{
			this.HitState = HeaderHitStates.Empty;
			this.Index = -1;
		}

		public HeaderHitTestResult(HeaderHitStates state, int index)
		{
			this.HitState = state;
			this.Index = index;
		}
	}
}

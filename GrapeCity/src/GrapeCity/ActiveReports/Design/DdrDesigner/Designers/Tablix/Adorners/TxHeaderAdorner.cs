using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners
{
	/// <summary>
	/// Represents the hit result data.
	/// </summary>
	internal sealed class HeaderHitTestResult
	{
		/// <summary>
		/// Gets or sets the hit state.
		/// </summary>
		public HeaderHitStates HitState { get; set; }
		/// <summary>
		/// Gets or sets the item index.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderHitTestResult" /> class.
		/// </summary>
		public HeaderHitTestResult()
		{
			// The default result means "no hit": Empty state and index -1.
			HitState = HeaderHitStates.Empty;
			Index = -1;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HeaderHitTestResult" /> class.
		/// </summary>
		/// <param name="state">An initial hit state.</param>
		/// <param name="index">An initial index value.</param>
		public HeaderHitTestResult(HeaderHitStates state, int index)
		{
			HitState = state;
			Index = index;
		}
	}

	/// <summary>
	/// Class represents the header adorner for the Tablix.
	/// </summary>
	internal class TxHeaderAdorner
	{
		/// <summary>
		/// The header adorner.
		/// </summary>
		public Adorner Adorner { get; private set; }
		
		/// <summary>
		/// Gets the Tablix view model.
		/// </summary>
		public TxViewModel ViewModel { get; private set; }

		/// <summary>
		/// Gets the columns glyph.
		/// </summary>
		public TxHeaderColumnsGlyph ColumnsGlyph { get { return Adorner.Glyphs[0] as TxHeaderColumnsGlyph; } }
		/// <summary>
		/// Gets the rows glyph.
		/// </summary>
		public TxHeaderRowsGlyph RowsGlyph { get { return Adorner.Glyphs[1] as TxHeaderRowsGlyph; } }
		/// <summary>
		/// Gets the corner glyph.
		/// </summary>
		public TxHeaderCornerGlyph CornerGlyph { get { return Adorner.Glyphs[2] as TxHeaderCornerGlyph; } }

		/// <summary>
		/// An empty space length in pixels for the row or column that can receive focus.
		/// </summary>
		public static readonly int MinHeaderHeight = SectionDesigner.EmptySpaceLength;
		/// <summary>
		/// An empty space length in pixels for the row or column that can receive focus.
		/// </summary>
		public static readonly int MinHeaderWidth = SectionDesigner.EmptySpaceLength;

		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="viewModel">The Tablix view model.</param>
		public TxHeaderAdorner(TxViewModel viewModel)
		{
			ViewModel = viewModel;
			// The view model must already own a designer with a BehaviorService; all three glyphs
			// share this one adorner.
			Adorner = new Adorner(viewModel.Designer.BehaviorService);
			Adorner.Glyphs.Add(new TxHeaderColumnsGlyph(this));
			Adorner.Glyphs.Add(new TxHeaderRowsGlyph(this));
			Adorner.Glyphs.Add(new TxHeaderCornerGlyph(this));
		}

		/// <summary>
		/// Represents the header glyph for the header adorner of the Tablix.
		/// </summary>
		public abstract class TxHeaderGlyph : Glyph
		{
			/// <summary>
			/// The header adorner.
			/// </summary>
			protected TxHeaderAdorner Adorner { get; private set; }

			/// <summary>
			/// Gets the Tablix designer.
			/// </summary>
			protected TablixDesigner Designer { get { return Adorner.ViewModel.Designer; } }
			/// <summary>
			/// Gets the Tablix view model.
			/// </summary>
			protected TxViewModel ViewModel { get { return Adorner.ViewModel; } }

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			/// <param name="owner">A related adorner.</param>
			protected TxHeaderGlyph(TxHeaderAdorner owner)
				: base(owner.ViewModel.Behavior)
			{
				// Derived glyphs reach the designer and view model only through this owner.
				Adorner = owner;
			}

			/// <summary>
			/// Gets the component associated with the glyph.
			/// </summary>
			public override System.ComponentModel.IComponent Component
			{
				get { return Designer.Component; }
			}

			/// <summary>
			/// Gets the designer associated with the glyph component.
			/// </summary>
			public override System.Windows.Forms.Control ComponentDesigner
			{
				get { return Designer; }
			}

			/// <summary>
			/// Gets a result can be received upon hit test using the specified location.
			/// </summary>
			/// <param name="location">A location to check.</param>
			/// <returns>A hit test result.</returns>
			public abstract HeaderHitTestResult GetHitTestResult(Point location);

			/// <summary>
			/// Draws the group.
			/// </summary>
			/// <param name="graphics">A canvas on which to draw.</param>
			/// <param name="group">The group to draw.</param>
			/// <param name="columnHeader">If set to <c>true</c> draws the top (columns) header.</param>
			protected void DrawGroup(Graphics graphics, TxGroup group, bool columnHeader)
			{
				var bounds = Bounds;
				Color defaultColor = TxColors.HeaderGroupColor;
				// Each nesting depth moves the group line 3px further from the header edge, so
				// nested groups do not overlap. For example, depth 2 gives a 6px offset.
				int depthVerticalOffset = group.Depth * 3;

				using (var pen = new Pen(defaultColor, 1))
				{
					if (columnHeader)
					{
						var x = bounds.Left + ViewModel.GetColumnIntervalWidth(0, group.Start - 1);
						var y = bounds.Top + ViewModel.GetHeaderGroupsTop() + depthVerticalOffset;
						// The line is inset 4px (1 + 3) at the start and shortened by the same
						// amount, so brackets of adjacent groups do not touch.
						var width = ViewModel.GetColumnIntervalWidth(group.Start, group.End) - (1 + 3);
						graphics.DrawLine(pen, x + 1 + 3, y, x + width, y);
						graphics.DrawLine(pen, x + 1 + 3, y, x + 1 + 3, y + 1);
						graphics.DrawLine(pen, x + width, y, x + width, y + 1);
					}
					else
					{
						var x = bounds.Left + ViewModel.GetHeaderGroupsLeft() + depthVerticalOffset;
						var y = bounds.Top + ViewModel.GetRowIntervalHeight(0, group.Start - 1);
						var height = ViewModel.GetRowIntervalHeight(group.Start, group.End) - (1 + 3);
						graphics.DrawLine(pen, x, y + 1 + 3, x, y + height);
						graphics.DrawLine(pen, x, y + 1 + 3, x + 1, y + 1 + 3);
						graphics.DrawLine(pen, x, y + height, x + 1, y + height);
					}
				}
			}
		}

		/// <summary>
		/// Represents the header glyph for the rows section.
		/// </summary>
		public class TxHeaderRowsGlyph : TxHeaderGlyph
		{
			/// <summary>
			/// Gets a value indicating if there are selected rows.
			/// </summary>
			public bool HasSelectedRows { get; private set; }

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			/// <param name="adorner">An adorner for the glyph.</param>
			public TxHeaderRowsGlyph(TxHeaderAdorner adorner) : base(adorner) { }

			/// <summary>
			/// Gets the area(rectangle) occupied by the glyph.
			/// </summary>
			public override System.Drawing.Rectangle Bounds
			{
				get
				{
					if (Designer == null)
					{
						return new Rectangle();
					}
					var width = ViewModel.GetHeaderWidth();
					Rectangle bounds;
					// The row strip has the designer's height and the header width, and sits just
					// left of the control, hence the X shift by the full width.
					bounds = new Rectangle(0, 0, width, Designer.Height);
					bounds.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					bounds.X -= width;
					return bounds;
				}
			}

			/// <summary>
			/// Gets a unique identifier for the Visual Studio editor, such as a Report Designer, used to determine when the Properties window updates its contents.
			/// </summary>
			public override Guid UIContext
			{
				get { return Designer.GetUIContext(); }
			}

			/// <summary>
			/// Gets a hit test result using the specified location.
			/// </summary>
			/// <param name="location">A location to check.</param>
			/// <returns>A hit test result.</returns>
			public override HeaderHitTestResult GetHitTestResult(System.Drawing.Point location)
			{
				// The insert marker flag is reset on every hit test, so it stays set only while
				// the mouse is on a resize line or near a boundary.
				Adorner.ViewModel.IsInsertAdornerActive = false;
				int top = Bounds.Top;
				// Zones are tested in priority order per row: the resize line, then the lower half
				// plus 5px into the next row (insert below), then the whole row. The first match
				// wins.
				for (int index = 0; index < ViewModel.Rows.Count; index++)
				{
					int rowHeight = ViewModel.ConversionService.VerticalLengthToDisplayUnits(ViewModel.Rows[index].Height);
					top += rowHeight;
					// The resize zone is a band the thin-frame height wide, centred on the bottom
					// edge of the row.
					Rectangle resizeMask = new Rectangle(Bounds.Left, top - ControlBodyGlyph.ThinSelectionFrameSize.Height / 2, Bounds.Width, ControlBodyGlyph.ThinSelectionFrameSize.Height);
					if (resizeMask.Contains(location))
					{
						Adorner.ViewModel.IsInsertAdornerActive = true;
						return new HeaderHitTestResult(HeaderHitStates.Resize, index);
					}
					// With a row height of 20 and the bottom edge at 100, the insert zone spans y
					// 90 to 104, and the arrow zone below spans 91 to 108.
					Rectangle insertBelowMask = new Rectangle(Bounds.Left, top - rowHeight / 2, Bounds.Width, rowHeight / 2 + 5);
					if (insertBelowMask.Contains(location))
					{
						// Only within 9px of the boundary does the insert marker become active;
						// farther up in the half, the hit still reports InsertRow.
						Rectangle arrowMask = new Rectangle(Bounds.Left, top - 18 / 2, Bounds.Width, 18);
						Adorner.ViewModel.IsInsertAdornerActive = arrowMask.Contains(location);
						return new HeaderHitTestResult(HeaderHitStates.InsertRow, index);
					}
					Rectangle hitPlace = new Rectangle(Bounds.Left, top - rowHeight, Bounds.Width, rowHeight);
					if (hitPlace.Contains(location))
					{
						return new HeaderHitTestResult(HeaderHitStates.Normal, index);
					}
				}
				// Points below the last row or with no rows return the Empty result.
				return new HeaderHitTestResult();
			}

			/// <summary>
			/// Gets a cursor for a given coordinates.
			/// </summary>
			/// <param name="location">The mouse position.</param>
			/// <returns>The cursor.</returns>
			public override System.Windows.Forms.Cursor GetHitTest(System.Drawing.Point location)
			{
				if (!Bounds.Contains(location))
				{
					return null;
				}

				var hitResult = GetHitTestResult(location);

				if (hitResult.HitState == HeaderHitStates.Empty)
				{
					// An empty hit keeps the behavior's default cursor, not null, so this glyph
					// still claims the point inside its bounds.
					return this.Behavior.Cursor;
				}

				if (hitResult.HitState == HeaderHitStates.Resize)
				{
					// The insert marker is shown for the boundary even when resizing turns out to
					// be disallowed.
					ViewModel.ShowInsertRowAdorner(hitResult.Index);
					// When the parent is a grid, the last row cannot be resized from here.
					bool isBandLastRow = hitResult.Index == ViewModel.Rows.Count - 1 && this.Designer.IsParentGrid;
					if (hitResult.Index >= 0 && ViewModel.CanSizeRow(ViewModel.Rows[hitResult.Index]) && !isBandLastRow)
						return System.Windows.Forms.Cursors.SizeNS;
					return this.Behavior.Cursor;
				}

				if (hitResult.HitState == HeaderHitStates.InsertRow)
				{
					ViewModel.ShowInsertRowAdorner(hitResult.Index);
					return System.Windows.Forms.Cursors.PanEast;
				}

				if (hitResult.HitState == HeaderHitStates.Normal)
				{
					return System.Windows.Forms.Cursors.PanEast;
				}

				return this.Behavior.Cursor;
			}

			/// <summary>
			/// Gets a row desciptor using the specified location.
			/// </summary>
			/// <param name="location">A location to check.</param>
			/// <returns>A row object.</returns>
			internal override object GetObjectAtPoint(Point location)
			{
				// The hit band is widened by half the frame size on both sides; because rows are
				// scanned top-down, a point on a shared boundary goes to the upper row.
				TxRow hitRow = null;
				int top = Bounds.Top;
				foreach (TxRow row in ViewModel.Rows)
				{
					int rowHeight = ViewModel.ConversionService.VerticalLengthToDisplayUnits(row.Height);
					top += rowHeight;
					Rectangle placeMask = new Rectangle(Bounds.Left, top - rowHeight - ControlBodyGlyph.ThinSelectionFrameSize.Height / 2, Bounds.Width, rowHeight + ControlBodyGlyph.ThinSelectionFrameSize.Height);
					if (placeMask.Contains(location))
					{
						hitRow = row;
						break;
					}
				}
				if (hitRow != null)
					return ViewModel.RowDescriptors[hitRow.Index];
				// With no row hit, the tablix component itself is returned.
				return this.Component;
			}

			/// <summary>
			/// Paints the glyph.
			/// </summary>
			/// <param name="pe">An event associated with paint operation.</param>
			public override void Paint(System.Windows.Forms.PaintEventArgs pe)
			{
				// The flag is recomputed on every paint, so it reflects only the last painted
				// selection.
				HasSelectedRows = false;
				int top = Bounds.Top;
				foreach (TxRow row in ViewModel.Rows)
				{

					int height;
					// Rows that convert to zero pixels are not drawn and do not advance the
					// running top.
					if ((height = ViewModel.ConversionService.HorizontalLengthToDisplayUnits(row.Height)) > 0)
					{
						var cellRect = new Rectangle(Bounds.Left, top, Bounds.Width, height);
						if (ViewModel.SelectedRows.Contains(row))
						{
							HasSelectedRows = true;
							pe.Graphics.FillRectangle(new SolidBrush(TxColors.HeaderSelectedBackgroundColor), cellRect);
						}
						else
						{
							// draw a light highlight over row gutter stripe corresponding a table selection
							Color fillColor = ViewModel.SelectedCells.Cells.Any(c => c.StartRowIndex <= row.Index && !(c.EndRowIndex < row.Index)) ?
								TxColors.HeaderActiveBackgroundColor : TxColors.HeaderBackgroundColor;
							pe.Graphics.FillRectangle(new SolidBrush(fillColor), cellRect);
						}

						pe.Graphics.DrawRectangle(new Pen(TxColors.HeaderBordersColor, 1), cellRect);
					}
					top += height;
				}

				//draw row groups
				foreach (var group in ViewModel.RowGroups)
				{
					DrawGroup(pe.Graphics, group, false);
				}
			}
		}

		/// <summary>
		/// Represents the header glyph for the columns section.
		/// </summary>
		public class TxHeaderColumnsGlyph : TxHeaderGlyph
		{
			/// <summary>
			/// Gets a value indicating if there are selected columns.
			/// </summary>
			public bool HasSelectedColumns { get; private set; }

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			/// <param name="adorner">An adorner for the glyph.</param>
			public TxHeaderColumnsGlyph(TxHeaderAdorner adorner) : base(adorner) { }
			/// <summary>
			/// Gets the area(rectangle) occupied by the glyph.
			/// </summary>
			public override System.Drawing.Rectangle Bounds
			{
				get
				{
					if (Designer == null)
					{
						return new Rectangle();
					}
					var height = ViewModel.GetHeaderHeight();
					// The column strip has the designer's width and the header height, and sits
					// just above the control, hence the Y shift by the full height.
					Rectangle bounds = new Rectangle(0, 0, Designer.Width, height);
					bounds.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					bounds.Y -= height;
					return bounds;
				}
			}

			/// <summary>
			/// Gets a unique identifier for the Visual Studio editor, such as a Report Designer, used to determine when the Properties window updates its contents.
			/// </summary>
			public override Guid UIContext
			{
				get { return Designer.GetUIContext(); }
			}

			/// <summary>
			/// Gets a hit test result using the specified location.
			/// </summary>
			/// <param name="location">A location to check.</param>
			/// <returns>A hit test result.</returns>
			public override HeaderHitTestResult GetHitTestResult(System.Drawing.Point location)
			{
				// The insert marker flag is reset on every hit test, so it stays set only while
				// the mouse is on a resize line or near a boundary.
				Adorner.ViewModel.IsInsertAdornerActive = false;
				int left = Bounds.Left;
				// Zones are tested in priority order per column: the resize line, then the right
				// half plus 5px into the next column (insert right), then the whole column.
				for (int index = 0; index < ViewModel.Columns.Count; index++)
				{
					int columnWidth = ViewModel.ConversionService.HorizontalLengthToDisplayUnits(ViewModel.Columns[index].Width);
					left += columnWidth;
					Rectangle resizeMask = new Rectangle(left - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2, Bounds.Top, ControlBodyGlyph.ThinSelectionFrameSize.Width, Bounds.Height);
					if (resizeMask.Contains(location))
					{
						Adorner.ViewModel.IsInsertAdornerActive = true;
						return new HeaderHitTestResult(HeaderHitStates.Resize, index);
					}
					// With a column width of 40 and the right edge at 200, the insert zone spans x
					// 180 to 204, and the arrow zone spans 191 to 208.
					Rectangle insertRightMask = new Rectangle(left - columnWidth / 2, Bounds.Top, columnWidth / 2 + 5, Bounds.Height);
					if (insertRightMask.Contains(location))
					{
						Rectangle arrowMask = new Rectangle(left - 18 / 2, Bounds.Top, 18, Bounds.Height);
						Adorner.ViewModel.IsInsertAdornerActive = arrowMask.Contains(location);
						return new HeaderHitTestResult(HeaderHitStates.InsertColumn, index);
					}
					Rectangle hitPlace = new Rectangle(left - columnWidth, Bounds.Top, columnWidth, Bounds.Height);
					if (hitPlace.Contains(location))
					{
						return new HeaderHitTestResult(HeaderHitStates.Normal, index);
					}
				}
				return new HeaderHitTestResult();
			}

			/// <summary>
			/// Gets a cursor for a given coordinates.
			/// </summary>
			/// <param name="location">The mouse position.</param>
			/// <returns>The cursor.</returns>
			public override System.Windows.Forms.Cursor GetHitTest(System.Drawing.Point location)
			{
				if (!Bounds.Contains(location))
				{
					return null;
				}

				var hitResult = GetHitTestResult(location);

				if (hitResult.HitState == HeaderHitStates.Empty)
				{
					return this.Behavior.Cursor;
				}

				if (hitResult.HitState == HeaderHitStates.Resize)
				{
					ViewModel.ShowInsertColumnAdorner(hitResult.Index);
					// When the parent is a grid, the last column cannot be resized from here.
					bool isBandLastColumn = hitResult.Index == ViewModel.Columns.Count - 1 && this.Designer.IsParentGrid;
					if (hitResult.Index >= 0 && ViewModel.CanSizeColumn(ViewModel.Columns[hitResult.Index]) && !isBandLastColumn)
						return System.Windows.Forms.Cursors.SizeWE;
					return this.Behavior.Cursor;
				}

				if (hitResult.HitState == HeaderHitStates.InsertColumn)
				{
					ViewModel.ShowInsertColumnAdorner(hitResult.Index);
					return System.Windows.Forms.Cursors.PanSouth;
				}

				if (hitResult.HitState == HeaderHitStates.Normal)
				{
					return System.Windows.Forms.Cursors.PanSouth;
				}

				return this.Behavior.Cursor;
			}

			/// <summary>
			/// Gets a column desciptor using the specified location.
			/// </summary>
			/// <param name="location">A location to check.</param>
			/// <returns>A column object.</returns>
			internal override object GetObjectAtPoint(Point location)
			{
				TxColumn hitColumn = null;
				int left = Bounds.Left;
				foreach (TxColumn column in ViewModel.Columns)
				{
					int columnWidth = ViewModel.ConversionService.HorizontalLengthToDisplayUnits(column.Width);
					left += columnWidth;
					// The hit band is widened by half the frame size on both sides; a point on a
					// shared boundary goes to the left column, which is scanned first.
					Rectangle placeMask = new Rectangle(left - columnWidth - ControlBodyGlyph.ThinSelectionFrameSize.Width / 2, Bounds.Top, columnWidth + ControlBodyGlyph.ThinSelectionFrameSize.Width, Bounds.Height);
					if (placeMask.Contains(location))
					{
						hitColumn = column;
						break;
					}
				}
				if (hitColumn != null)
					return ViewModel.ColumnDescriptors[hitColumn.Index];
				return this.Component;
			}

			/// <summary>
			/// Paints the glyph.
			/// </summary>
			/// <param name="pe">An event associated with paint operation.</param>
			public override void Paint(System.Windows.Forms.PaintEventArgs pe)
			{
				HasSelectedColumns = false;
				int left = Bounds.Left;
				foreach (TxColumn column in ViewModel.Columns)
				{

					int width;
					// Columns that convert to zero pixels are not drawn and do not advance the
					// running left.
					if ((width = ViewModel.ConversionService.HorizontalLengthToDisplayUnits(column.Width)) > 0)
					{
						var cellRect = new Rectangle(left, Bounds.Top, width, Bounds.Height);
						if (ViewModel.SelectedColumns.Contains(column))
						{
							HasSelectedColumns = true;
							pe.Graphics.FillRectangle(new SolidBrush(TxColors.HeaderSelectedBackgroundColor), cellRect);
						}
						else
						{
							// draw a light highlight over column gutter stripe corresponding a table selection
							Color fillColor = ViewModel.SelectedCells.Cells.Any(c => c.StartColumnIndex <= column.Index && !(c.EndColumnIndex < column.Index)) ?
								TxColors.HeaderActiveBackgroundColor : TxColors.HeaderBackgroundColor;
							pe.Graphics.FillRectangle(new SolidBrush(fillColor), cellRect);
						}

						pe.Graphics.DrawRectangle(new Pen(TxColors.HeaderBordersColor, 1), cellRect);
					}
					left += width;
				}

				//draw col groups
				foreach (var group in ViewModel.ColGroups)
				{
					DrawGroup(pe.Graphics, group, true);
				}
			}
		}

		/// <summary>
		/// Represents the header glyph for the corner part of the header adorner of the Tablix.
		/// </summary>
		public class TxHeaderCornerGlyph : TxHeaderGlyph
		{
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			/// <param name="adorner">An adorner for the glyph.</param>
			public TxHeaderCornerGlyph(TxHeaderAdorner adorner) : base(adorner) { }

			/// <summary>
			/// Gets the area(rectangle) occupied by the glyph.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (Designer == null)
					{
						return new Rectangle();
					}
					var width = ViewModel.GetHeaderWidth();
					var height = ViewModel.GetHeaderHeight();
					Rectangle bounds;
					bounds = new Rectangle(0, 0, width, height);
					bounds.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					// The corner sits up and to the left of the control, where the row and column
					// strips meet.
					bounds.X -= width;
					bounds.Y -= height;
					return bounds;
				}
			}

			/// <summary>
			/// Gets the designer associated with the glyph component.
			/// </summary>
			public override System.Windows.Forms.Control ComponentDesigner
			{
				get { return Adorner.ViewModel.Designer; }
			}

			/// <summary>
			/// Gets the component associated with the glyph.
			/// </summary>
			public override System.ComponentModel.IComponent Component
			{
				get { return Adorner.ViewModel.Designer.Component; }
			}

			/// <summary>
			/// Gets a hit test result using the specified location.
			/// </summary>
			/// <param name="location">A location to check.</param>
			/// <returns>A hit test result.</returns>
			public override HeaderHitTestResult GetHitTestResult(Point location)
			{
				var bounds = Bounds;
				// The top-right quarter inserts a column and the bottom-left quarter inserts a
				// row. The other two quarters give Empty.
				var headerHalfRight = new Rectangle(bounds.Left + bounds.Width / 2, bounds.Top, bounds.Width / 2, bounds.Height / 2);
				var headerHalfBottom = new Rectangle(bounds.Left, bounds.Top + bounds.Height / 2, bounds.Width / 2, bounds.Height / 2);
				Adorner.ViewModel.IsInsertAdornerActive = false;
				if (headerHalfRight.Contains(location))
				{
					Adorner.ViewModel.IsInsertAdornerActive = true;
					// Index -1 denotes the position before the first column or row.
					return new HeaderHitTestResult(HeaderHitStates.InsertColumn, -1);
				}
				if (headerHalfBottom.Contains(location))
				{
					Adorner.ViewModel.IsInsertAdornerActive = true;
					return new HeaderHitTestResult(HeaderHitStates.InsertRow, -1);
				}
				return new HeaderHitTestResult();
			}

			/// <summary>
			/// Gets a cursor for a given coordinates.
			/// </summary>
			/// <param name="location">The mouse position.</param>
			/// <returns>The cursor.</returns>
			public override System.Windows.Forms.Cursor GetHitTest(System.Drawing.Point location)
			{
				if (!Bounds.Contains(location))
				{
					return null;
				}

				var hitResult = GetHitTestResult(location);

				if (hitResult.HitState == HeaderHitStates.Empty)
				{
					return this.Behavior.Cursor;
				}

				// Corner hits only show the insert marker; the cursor never changes here.
				if (hitResult.HitState == HeaderHitStates.InsertColumn)
				{
					ViewModel.ShowInsertColumnAdorner(hitResult.Index);
				}

				if (hitResult.HitState == HeaderHitStates.InsertRow)
				{
					ViewModel.ShowInsertRowAdorner(hitResult.Index);
				}

				return this.Behavior.Cursor;
			}

			/// <summary>
			/// Paints the glyph.
			/// </summary>
			/// <param name="pe">An event associated with paint operation.</param>
			public override void Paint(System.Windows.Forms.PaintEventArgs pe)
			{
				pe.Graphics.FillRectangle(new SolidBrush(TxColors.HeaderBackgroundColor), Bounds);
				pe.Graphics.DrawRectangle(new Pen(TxColors.HeaderBordersColor, 1), Bounds);
			}
		}
	}
}

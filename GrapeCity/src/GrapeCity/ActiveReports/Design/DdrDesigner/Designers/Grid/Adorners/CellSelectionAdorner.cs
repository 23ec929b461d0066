using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Adorners
{
	/// <summary>
	/// Adorner implementing the visual cues for selected grid cells
	/// </summary>
	internal class CellSelectionAdorner
	{
		/// <summary>
		/// Adorner being drawn on the surface of the Grid control.
		/// </summary>
		public Adorner Adorner { get; private set; }

		/// <summary>
		/// View Model used for driving the UI interaction and presentation
		/// </summary>
		public GridViewModel ViewModel { get; private set; }

		/// <summary>
		/// Constructor to initialize CellSelectionAdorner object.
		/// </summary>
		public CellSelectionAdorner(GridViewModel viewModel)
		{
			ViewModel = viewModel;
			Adorner = new Adorner(viewModel.Designer.BehaviorService);
			// A single glyph covers the whole grid and draws every selected cell itself.
			Adorner.Glyphs.Add(new CellDecorationGlyph(this));
		}

		/// <summary>
		/// This object is the "marker" object we will use to provide design time visual cues for "selected cells"
		/// </summary>
		private class CellDecorationGlyph : Behavior.Glyph
		{
			private CellSelectionAdorner Adorner { get; set; }

			private ListDesigner Designer
			{
				get { return Adorner.ViewModel.Designer; }
			}

			private GridViewModel ViewModel
			{
				get { return Adorner.ViewModel; }
			}

			/// <summary>
			/// CellDecorationGlyph constructor
			/// </summary>
			public CellDecorationGlyph(CellSelectionAdorner adorner) :
				base(adorner.ViewModel.Behavior)
			{
				Adorner = adorner;
			}

			/// <summary>
			/// Bounding area for the glyph.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (Designer == null)
					{
						return default(Rectangle);
					}

					// The glyph spans the full designer control, moved into adorner-window
					// coordinates so its drawing lines up with the grid.
					var glyphBounds = new Rectangle(0, 0, Designer.Width, Designer.Height);
					glyphBounds.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
					return glyphBounds;
				}
			}

			/// <summary>
			/// Gets the component.
			/// </summary>
			public override System.ComponentModel.IComponent Component
			{
				get { return Designer.Component; }
			}

			/// <summary>
			/// Gets the component designer.
			/// </summary>
			public override Control ComponentDesigner
			{
				get { return Designer; }
			}

			/// <summary>
			/// Determine the cursor to display when the passed location is within the glyph or its bounds depending upon implementation.
			/// </summary>
			/// <param name="p">Passed point</param>
			/// <returns>null to indicate that no custom cursor is needed</returns>
			public override Cursor GetHitTest(Point p)
			{
				// Returning null means the glyph never claims the cursor, so mouse handling passes
				// through to the grid underneath.
				return null;
			}

			/// <summary>
			/// Draw the visual cues for "selected items"
			/// </summary>
			private void DrawSelection(Graphics graphics)
			{
				// A cell can be selected directly and also through its row or column; Distinct
				// keeps each cell once.
				var cellsToHighlight = ViewModel.SelectedCells
						.Concat(ViewModel.GetCellsForColumns(ViewModel.SelectedColumns))
						.Concat(ViewModel.GetCellsForRows(ViewModel.SelectedRows))
						.Distinct()
						.ToList();

				// The dimensions array is indexed [row, column] over the whole grid, with null for
				// cells that are not highlighted.
				var cellDimensions = ViewModel.GetGridCellDimensions(cellsToHighlight);
				using (Pen redPen = new Pen(Color.FromArgb(53, 116, 216), 3))
				{
					if (!cellsToHighlight.Any())
						return;

					// Only outer edges are drawn: an edge is drawn where the neighbouring cell is
					// not highlighted or lies outside the grid, so a block of cells gets one
					// outline.
					for (int rowIndex = 0; rowIndex < ViewModel.Rows.Count; rowIndex++)
					{
						for (int columnIndex = 0; columnIndex < ViewModel.Columns.Count; columnIndex++)
						{
							var dimensions = cellDimensions[rowIndex, columnIndex];
							if (dimensions != null)
							{
								var rectangle = new Rectangle(dimensions.Left, dimensions.Top, dimensions.Width, dimensions.Height);
								rectangle.Offset(Bounds.Left, Bounds.Top);

								// left edge
								if (columnIndex - 1 < 0 || cellDimensions[rowIndex, columnIndex - 1] == null)
								{
									// draw left
									graphics.DrawLine(redPen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Top + rectangle.Height);
								}

								// top edge
								if (rowIndex - 1 < 0 || cellDimensions[rowIndex - 1, columnIndex] == null)
								{
									// draw top
									graphics.DrawLine(redPen, rectangle.Left - 1, rectangle.Top, rectangle.Left + rectangle.Width + 2, rectangle.Top);
								}

								// right edge
								if (columnIndex + 1 >= ViewModel.Columns.Count || cellDimensions[rowIndex, columnIndex + 1] == null)
								{
									// draw right
									graphics.DrawLine(redPen, rectangle.Left + rectangle.Width, rectangle.Top, rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height);
								}

								// Bottom edge
								if (rowIndex + 1 >= ViewModel.Rows.Count || cellDimensions[rowIndex + 1, columnIndex] == null)
								{
									// draw bottom
									graphics.DrawLine(redPen, rectangle.Left - 1, rectangle.Top + rectangle.Height, rectangle.Left + rectangle.Width + 2, rectangle.Top + rectangle.Height);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Paint the current UI onto the passed graphics surface
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (pe == null)
					return;

				DrawSelection(pe.Graphics);
			}
		}
	}
}

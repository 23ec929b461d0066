using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	/// <summary>
	/// The page grid of the multipage button (written for the build: declared nowhere in the tree; members from
	/// MultipageSelectorButton, which takes it as its template part): the cells up to the one under the mouse are
	/// marked, and a click selects that many rows and columns of pages, as the WinForms viewer's GridSizeEditor.
	/// </summary>
	[DesignTimeVisible(false)]
	public class GridSizeEditor : Control
	{
		private const int Rows = 4;
		private const int Columns = 5;
		private const double CellSize = 16;
		private const double CellSpacing = 2;
		private int _markedRows;
		private int _markedColumns;

		public GridSizeEditor()
		{
			Width = CellSpacing + Columns * (CellSize + CellSpacing);
			Height = CellSpacing + Rows * (CellSize + CellSpacing);
			Background = Brushes.Transparent;
		}

		/// <summary>Raised when a click selects a grid; its size is in SelectedRowCount and SelectedColumnCount.</summary>
		public event EventHandler Selected;

		public int SelectedRowCount { get; private set; }

		public int SelectedColumnCount { get; private set; }

		private int CellsAt(double position, int count) =>
			Math.Min(Math.Max((int)((position - CellSpacing) / (CellSize + CellSpacing)) + 1, 1), count);

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var point = e.GetPosition(this);
			_markedRows = CellsAt(point.Y, Rows);
			_markedColumns = CellsAt(point.X, Columns);
			InvalidateVisual();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			_markedRows = _markedColumns = 0;
			InvalidateVisual();
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			var point = e.GetPosition(this);
			SelectedRowCount = CellsAt(point.Y, Rows);
			SelectedColumnCount = CellsAt(point.X, Columns);
			Selected?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			drawingContext.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
			var border = new Pen(Foreground ?? SystemColors.ControlTextBrush, 1);
			for (var row = 0; row < Rows; row++)
			{
				for (var column = 0; column < Columns; column++)
				{
					var cell = new Rect(CellSpacing + column * (CellSize + CellSpacing), CellSpacing + row * (CellSize + CellSpacing), CellSize, CellSize);
					var marked = row < _markedRows && column < _markedColumns;
					drawingContext.DrawRectangle(marked ? SystemColors.HighlightBrush : null, border, cell);
				}
			}
		}
	}
}

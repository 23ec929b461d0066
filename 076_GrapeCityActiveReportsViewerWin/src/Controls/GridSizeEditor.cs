using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// The grid the multi-page view mode is picked from: VisibleRange cells of CellSize pixels, CellSpacing apart; the
	/// cells up to the one under the mouse are marked, a click selects that many columns and rows (GridSizeSelected),
	/// Escape or leaving with no pick cancels (GridSizeSelectionCancelled).
	/// </summary>
	[ToolboxItem(false)]
	internal class GridSizeEditor : Control
	{
		private Size _visibleRange = new Size(5, 4);
		private Size _selectedSize;
		private int _cellSize = 30;
		private int _cellSpacing = 6;
		private readonly Color _markColor;

		public GridSizeEditor() : this(SystemColors.Highlight)
		{
		}

		public GridSizeEditor(Color markColor)
		{
			_markColor = markColor;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			UpdateSize();
		}

		public event EventHandler<GridSizeEventArgs> GridSizeSelected;

		public event EventHandler<EventArgs> GridSizeSelectionCancelled;

		public int CellSize
		{
			get => _cellSize;
			set { _cellSize = value; UpdateSize(); }
		}

		public int CellSpacing
		{
			get => _cellSpacing;
			set { _cellSpacing = value; UpdateSize(); }
		}

		public Size VisibleRange
		{
			get => _visibleRange;
			set { _visibleRange = value; UpdateSize(); }
		}

		public Size MaximumRange { get; set; } = new Size(5, 4);

		public Size MinimumRange { get; set; }

		/// <summary>The marked columns (Width) and rows (Height).</summary>
		public Size SelectedSize
		{
			get => _selectedSize;
			set { _selectedSize = value; Invalidate(); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		private void UpdateSize()
		{
			Size = new Size(_cellSpacing + _visibleRange.Width * (_cellSize + _cellSpacing), _cellSpacing + _visibleRange.Height * (_cellSize + _cellSpacing));
			Invalidate();
		}

		private Size CellsAt(Point point)
		{
			int step = _cellSize + _cellSpacing;
			int cols = Math.Min(Math.Max((point.X - _cellSpacing) / step + 1, MinimumRange.Width), Math.Min(_visibleRange.Width, MaximumRange.Width));
			int rows = Math.Min(Math.Max((point.Y - _cellSpacing) / step + 1, MinimumRange.Height), Math.Min(_visibleRange.Height, MaximumRange.Height));
			return new Size(cols, rows);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (var mark = new SolidBrush(_markColor))
			using (var border = new Pen(ForeColor))
				for (int row = 0; row < _visibleRange.Height; row++)
					for (int col = 0; col < _visibleRange.Width; col++)
					{
						var cell = new Rectangle(_cellSpacing + col * (_cellSize + _cellSpacing), _cellSpacing + row * (_cellSize + _cellSpacing), _cellSize, _cellSize);
						if (col < _selectedSize.Width && row < _selectedSize.Height)
							e.Graphics.FillRectangle(mark, cell);
						e.Graphics.DrawRectangle(border, cell);
					}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			SelectedSize = CellsAt(e.Location);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			SelectedSize = Size.Empty;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Left)
				return;
			var size = CellsAt(e.Location);
			if (size.Width > 0 && size.Height > 0)
				GridSizeSelected?.Invoke(this, new GridSizeEventArgs(size));
			else
				GridSizeSelectionCancelled?.Invoke(this, EventArgs.Empty);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				GridSizeSelectionCancelled?.Invoke(this, EventArgs.Empty);
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}

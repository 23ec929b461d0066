using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Text;
using GrapeCity.ActiveReports.Core.Drawing.Gc.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// The TXT export's page: a grid of character cells of the given size in twips. Strings are put
	/// into the cells their layout rectangle covers (wrapped at its width, aligned in it); lines,
	/// shapes, fills and images leave no mark. <see cref="Write"/> writes the grid's rows with the
	/// trailing blanks trimmed, each ended by the line ending.
	/// </summary>
	internal sealed class TextCanvas : IDrawingCanvas
	{
		private readonly Size _charSize;
		private readonly string _lineEnding;
		private readonly SortedDictionary<int, SortedDictionary<int, char>> _cells = new SortedDictionary<int, SortedDictionary<int, char>>();
		private readonly Stack<Matrix3x2> _states = new Stack<Matrix3x2>();

		public TextCanvas(Size charSize, string lineEnding)
		{
			_charSize = charSize;
			_lineEnding = lineEnding ?? Environment.NewLine;
			Transform = Matrix3x2.Identity;
		}

		public TextRenderingHintEx TextRenderingHint { get; set; }

		public SmoothingModeEx SmoothingMode { get; set; }

		public Matrix3x2 Transform { get; set; }

		public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
		{
			if (string.IsNullOrEmpty(value))
				return;
			var x = layoutRectangle.X + Transform.M31;
			var y = layoutRectangle.Y + Transform.M32;
			var column = (int)Math.Round(x / _charSize.Width);
			var row = (int)Math.Round(y / _charSize.Height);
			var columns = Math.Max(1, (int)Math.Round(layoutRectangle.Width / _charSize.Width));
			var wrap = format == null || format.WrapMode != WrapMode.NoWrap;
			var lines = TextMetricsProvider.SplitLines(value, wrap ? columns : int.MaxValue);
			var alignment = format?.Alignment ?? StringAlignmentEx.Near;
			if (format != null && format.IsRightToLeft)
				alignment = alignment == StringAlignmentEx.Near ? StringAlignmentEx.Far : alignment == StringAlignmentEx.Far ? StringAlignmentEx.Near : alignment;
			foreach (var line in lines)
			{
				var start = column;
				if (line.Length < columns && alignment == StringAlignmentEx.Far)
					start += columns - line.Length;
				else if (line.Length < columns && alignment == StringAlignmentEx.Center)
					start += (columns - line.Length) / 2;
				Put(row++, start, line);
			}
		}

		private void Put(int row, int column, string text)
		{
			if (!_cells.TryGetValue(row, out var cells))
				_cells[row] = cells = new SortedDictionary<int, char>();
			for (var i = 0; i < text.Length; i++)
				cells[Math.Max(0, column + i)] = text[i];
		}

		/// <summary>
		/// Writes the rows from the first to the last that holds text; rows with none in between are
		/// written empty.
		/// </summary>
		public void Write(TextWriter writer)
		{
			if (_cells.Count == 0)
				return;
			var first = -1;
			foreach (var row in _cells)
			{
				if (first < 0)
					first = row.Key;
				var line = new StringBuilder();
				foreach (var cell in row.Value)
				{
					if (line.Length < cell.Key)
						line.Append(' ', cell.Key - line.Length);
					line.Append(cell.Value);
				}
				while (first < row.Key)
				{
					writer.Write(_lineEnding);
					first++;
				}
				writer.Write(line.ToString().TrimEnd());
				writer.Write(_lineEnding);
				first++;
			}
		}

		public void PushState()
		{
			_states.Push(Transform);
		}

		public void PopState()
		{
			if (_states.Count > 0)
				Transform = _states.Pop();
		}

		public BrushEx CreateSolidBrush(Color color) => new SolidBrushSpec(color);

		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null) => new SolidBrushSpec(color1);

		public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor) => new SolidBrushSpec(centerColor);

		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops) => new SolidBrushSpec(color1);

		public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform) => new SolidBrushSpec(centerColor);

		public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor) => new SolidBrushSpec(foreColor);

		public PenEx CreatePen(Color color, float width) => new ConfigurablePen { Color = color, Width = width };

		public PenEx CreatePen(Color color) => new ConfigurablePen { Color = color, Width = 15 };

		public ImageEx CreateImage(ImageInfo image) => null;

		public ImageEx CreateImage(ImageInfo image, string cacheID) => null;

		public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f) { }

		public void DrawLine(PenEx pen, PointF from, PointF to) { }

		public void DrawRectangle(PenEx pen, RectangleF rect) { }

		public void FillRectangle(BrushEx brush, RectangleF rect) { }

		public void IntersectClip(RectangleF rect) { }

		public void IntersectClip(PathEx path) { }

		public void DrawEllipse(PenEx pen, RectangleF rect) { }

		public void FillEllipse(BrushEx brush, RectangleF rect) { }

		public void DrawPolygon(PenEx pen, PointF[] polygon) { }

		public void FillPolygon(BrushEx brush, PointF[] polygon) { }

		public void DrawLines(PenEx pen, PointF[] polyLine) { }

		public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path) { }
	}
}

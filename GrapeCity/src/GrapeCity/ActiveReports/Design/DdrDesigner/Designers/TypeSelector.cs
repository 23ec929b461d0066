/*
 * Lays out a title and a grid of uniform cells, each an image over a caption, inside a designer
 * area, and finds which cell a point falls in. TypeSelectorInfo.Layout measures the title and
 * derives one cell size from the first TypeInfo. It asks GetLayoutAreas for a row and column count
 * that fits, then hands each rectangle to that TypeInfo's own Layout. HitTest and HasTypesToRender
 * reflect only the most recent Layout call, which TypeSelectorGlyph repeats whenever its bounds
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using Res = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class TypeSelectorInfo
	{
		/// <summary>
		/// Spacing values in graphics units, shared with TypeInfo so that cell size and cell
		/// contents agree.
		/// </summary>
		internal static readonly float SpaceBetweenImageAndText = 5;
		internal static readonly float RightAndLeftImageMargin = 10;
		internal static readonly float TopAndBottomMargin = 5;

		readonly string _text;
		RectangleF _textArea;
		readonly ReportComponentDesigner _designer;
		/// <summary>
		/// The constructor replaces this initial list with the caller's list reference.
		/// </summary>
		readonly List<TypeInfo> _typeInfos = new List<TypeInfo>();

		/// <summary>
		/// Created lazily on first access and shared by all instances.
		/// </summary>
		private static Font _titleFont;
		private static Font _chartTypeFont;

		public TypeSelectorInfo(ReportComponentDesigner designer, List<TypeInfo> typeInfos)
		{
			_designer = designer;
			_text = Res.ChartSelectorTitle;
			_typeInfos = typeInfos;
		}

		/// <summary>
		/// The list must hold at least one entry, because the cell size is taken from element 0 and
		/// the grid shape from the count.
		/// </summary>
		public void Layout(RectangleF editArea)
		{
			using (Graphics g = _designer.CreateGraphics())
			{
				_textArea = editArea;
				// The title is measured within the area's width, and its height is then cut from
				// the top of the area left for the grid.
				SizeF titleSize = g.MeasureString(_text, TitleFont, editArea.Size);
				_textArea.Height = titleSize.Height;
				editArea.Height -= titleSize.Height;
				editArea.Y += titleSize.Height;

				// Example: a 48x48 image with a 13-high caption gives a cell 48+2*10=68 wide and
				// 48+13+2*5+5=76 high.
				SizeF elementContainerSize = new SizeF(_typeInfos[0].Image.Width, _typeInfos[0].Image.Height);
				elementContainerSize.Height += g.MeasureString(_typeInfos[0].Text, ChartTypeFont, editArea.Size).Height;
				elementContainerSize.Width += RightAndLeftImageMargin * 2;
				elementContainerSize.Height += TopAndBottomMargin * 2 + SpaceBetweenImageAndText;

				RectangleF[] layoutAreas = GetLayoutAreas(editArea, elementContainerSize, _typeInfos.Count);
				// False when no grid of these cells fits; painting and hit-testing then skip the
				// types.
				HasTypesToRender = layoutAreas.Length != 0;
				for (int i = 0; i < layoutAreas.Length; i++)
				{
					_typeInfos[i].Layout(layoutAreas[i], g);
				}

				if (layoutAreas.Length != 0)
				{
					// Moves the title to sit just above the first cell, so it follows the centred
					// grid. If nothing fits, the title stays at the top of the edit area.
					_textArea.Y = layoutAreas[0].Top - (_textArea.Height + SpaceBetweenImageAndText);
				}
			}
		}

		/// <summary>
		/// метод получает параметры размещения области отображения изображеия, текста и область отображения каждого элемента
		/// </summary>
		/// <param name="area">размер тела компонента</param>
		/// <param name="elementContainerSize">размер области отображения элемента включая пробелы и отступы</param>
		/// <param name="count">количество элементов для размещения</param>
		private static RectangleF[] GetLayoutAreas(RectangleF area, SizeF elementContainerSize, int count)
		{
			// Starts from a near-square grid, where sum is the number of columns. For 7 items: 2
			// rows and 3 columns, and remainder 1 adds a row, giving 3x3.
			int rowCount = (int)Math.Sqrt(count);
			int sum = Math.DivRem(count, rowCount, out int rem);
			if (rem > 0)
			{
				rowCount++;
			}

			if (area.Width >= (elementContainerSize.Width * sum) && area.Height >= (elementContainerSize.Height * rowCount))
			{
				return CalculateLayoutAreas(count, rowCount, sum, area, elementContainerSize);
			}
			// When the first grid does not fit, it first tries fewer rows; a remainder then adds a
			// column, making the grid wider.
			int oldRowCount = rowCount;
			while (--rowCount > 0)
			{
				sum = Math.DivRem(count, rowCount, out rem);
				if (rem > 0)
				{
					sum++;
				}

				if (area.Width >= elementContainerSize.Width * sum && area.Height >= elementContainerSize.Height * rowCount)
				{
					return CalculateLayoutAreas(count, rowCount, sum, area, elementContainerSize);
				}
			}
			// Next it tries more rows than the first guess, up to one item per row.
			rowCount = oldRowCount;
			while (++rowCount <= count)
			{
				sum = Math.DivRem(count, rowCount, out rem);
				if (rem > 0)
				{
					sum++;
				}
				if (area.Width >= elementContainerSize.Width * sum && area.Height >= elementContainerSize.Height * rowCount)
				{
					return CalculateLayoutAreas(count, rowCount, sum, area, elementContainerSize);
				}
			}
			// An empty array means no row count fits; Layout treats this as nothing to render.
			return new RectangleF[] { };
		}

		/// <summary>
		/// рассчитывает размещение области отображения каждого элемента coдержащих текст и рисунок
		/// </summary>
		/// <param name="cellCount">количество элементов нужно разместить</param>
		/// <param name="rowCount">количество строк</param>
		/// <param name="cellInRowCount">количество элементов в каждой строке</param>
		/// <param name="area">размер тела компонента</param>
		/// <param name="elementContainerSize">размер области отображения элемента включая пробелы и отступы</param>
		private static RectangleF[] CalculateLayoutAreas(int cellCount, int rowCount, int cellInRowCount, RectangleF area, SizeF elementContainerSize)
		{
			// endCellCount is the size of the partial row, which goes at the top, centred. Full
			// rows follow below it.
			Math.DivRem(cellCount, cellInRowCount, out int endCellCount);
			// The whole grid is centred in the area. The offsets are not negative, because callers
			// check the fit first.
			float startX = area.Left + ((area.Width - (elementContainerSize.Width * cellInRowCount)) / 2);
			float pointY = area.Top + ((area.Height - (elementContainerSize.Height * rowCount)) / 2);

			int itemIndex = 0;
			var result = new RectangleF[cellCount];

			// Half-cell shift for the partial row. With 3 columns and 1 leftover item, start is 1
			// and the item takes the middle column.
			float start = (cellInRowCount - endCellCount) / 2.0f;

			for (int endCellIndex = 0; endCellIndex < endCellCount; endCellIndex++)
			{
				result[itemIndex++] = new RectangleF(
					startX + ((endCellIndex + start) * elementContainerSize.Width), pointY,
					elementContainerSize.Width, elementContainerSize.Height);
			}

			// Row 0 is already used when there is a partial row.
			int startRow = endCellCount == 0 ? 0 : 1;
			// For 7 items in 3x3, rows 1 and 2 take 3 each after the single top item, and the
			// itemIndex checks stop at 7.
			for (int rowIndex = startRow; rowIndex < rowCount && itemIndex < cellCount; rowIndex++)
			{
				for (int cellIndex = 0; cellIndex < cellInRowCount; cellIndex++)
				{
					result[itemIndex++] = new RectangleF(
						startX + (cellIndex * elementContainerSize.Width), pointY + (rowIndex * elementContainerSize.Height),
						elementContainerSize.Width, elementContainerSize.Height);
					if (itemIndex >= cellCount)
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first type whose image or caption rectangle from the last Layout contains
		/// the point. Returns null on a miss or when nothing fits.
		/// </summary>
		public TypeInfo HitTest(PointF point)
		{
			if (HasTypesToRender)
			{
				foreach (var typeInfo in _typeInfos)
				{
					if (typeInfo.ImageArea.Contains(point) || typeInfo.TextArea.Contains(point))
					{
						return typeInfo;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Exposed as a non-generic sequence, so callers cast each element to TypeInfo.
		/// </summary>
		public IEnumerable TypeInfos => _typeInfos;

		public string Text => _text;

		public RectangleF TextArea => _textArea;

		public bool HasTypesToRender { get; private set; }

		public static Font TitleFont
		{
			get { return _titleFont ?? (_titleFont = new Font(Res.TypeSelectorLabelsFont, 12f, FontStyle.Bold)); }
		}

		public static Font ChartTypeFont
		{
			get { return _chartTypeFont ?? (_chartTypeFont = new Font(Res.TypeSelectorLabelsFont, 8f)); }
		}

		/// <summary>
		/// Stock system brushes, which callers must not dispose.
		/// </summary>
		public static Brush BackgroundColorBrush
		{
			get
			{
				return Brushes.AliceBlue;
			}
		}

		public static Brush ForeColorBrush
		{
			get
			{
				return Brushes.Black;
			}
		}
	}

	/// <summary>
	/// Класс служит для инкапсуляции одного типа для отображения на поверхности дизайнера
	/// </summary>
	internal sealed class TypeInfo
	{
		/// <summary>
		/// Sizes are set in the constructor; positions are only set when Layout runs.
		/// </summary>
		RectangleF _textArea;
		RectangleF _imageArea;

		/// <summary>
		/// The caption width is the image width plus both side margins. This equals the cell width
		/// whenever the image is as wide as the first entry's image. The caption height stays zero
		/// until Layout measures it.
		/// </summary>
		public TypeInfo(string text, Image image, Enum type, Enum subtype)
		{
			_imageArea.Height = image.Height;
			_imageArea.Width = image.Width;
			_textArea.Width = image.Width + TypeSelectorInfo.RightAndLeftImageMargin * 2;

			Image = image;
			Text = text;
			Type = type;
			Subtype = subtype;
		}

		public string Text { get; }

		public RectangleF TextArea => _textArea;

		public Image Image { get; }

		public RectangleF ImageArea => _imageArea;

		public Enum Type { get; }

		public Enum Subtype { get; }

		/// <summary>
		/// Centres the image horizontally in the cell below the top margin. Example: a cell at
		/// X=100 that is 68 wide, with a 48-wide image, puts the image at X=110. The caption's top
		/// is the cell's top plus the image height plus the spacing.
		/// </summary>
		public void Layout(RectangleF editArea, Graphics g)
		{
			_imageArea = new RectangleF(
				new PointF(
					editArea.X + ((editArea.Width - Image.Width) / 2),
					editArea.Y + TypeSelectorInfo.TopAndBottomMargin),
				_imageArea.Size);

			_textArea = new RectangleF(
				new PointF(editArea.X, editArea.Y + Image.Height + TypeSelectorInfo.SpaceBetweenImageAndText),
				_textArea.Size);

			// The caption height is measured for this entry's own text, bounded by the cell size.
			_textArea = new RectangleF(_textArea.Left, _textArea.Top, _textArea.Width, g.MeasureString(Text, TypeSelectorInfo.ChartTypeFont, editArea.Size).Height);
		}
	}
}

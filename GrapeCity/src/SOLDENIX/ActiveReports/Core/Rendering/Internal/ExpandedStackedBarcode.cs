/*
 * Lays out and draws a barcode whose element widths in aogd are split into segments of 21
 * elements, each 49 modules wide, stacked over several rows. CalculateSymbolWidth picks the
 * segments per row and reduces RowCount; AdjustModuleSize and MeasureSize then use its module
 * width to set InnerModuleSize, row height and overall size. DrawSymbol reuses RowCount, MinHeight
 * and aogf as those methods left them, and recomputes the row split itself without clamping. A
 * zero width sends all three overrides to the base class.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ExpandedStackedBarcode : FieldSplitter
	{
		/// <summary>
		/// Public and mutable, and CalculateSymbolWidth may lower it on each call.
		/// </summary>
		public int RowCount = 2;
		/// <summary>
		/// Returns the symbol width in modules, or 0 when the composite case falls back to the base
		/// rendering.
		/// </summary>
		private double CalculateSymbolWidth()
		{
			int elementsPerSegment = 21;
			int segmentCount = aogd.Length / elementsPerSegment;
			if (GS1CompositeType == GS1CompositeType.None)
			{
				if (RowCount > segmentCount)
				{
					RowCount = segmentCount;
				}
			}
			// Ceiling division: 7 segments over 4 rows gives 2 per row.
			int segmentsPerRow = segmentCount / RowCount;
			segmentsPerRow += segmentCount % RowCount != 0 ? 1 : 0;
			if (GS1CompositeType != GS1CompositeType.None)
			{
				if (RowCount == 1 || segmentCount <= 2)
				{
					return 0d;
				}
				segmentsPerRow = segmentsPerRow > 2 ? segmentsPerRow : 2;
				if (RowCount > segmentCount)
				{
					RowCount = segmentCount;
				}
			}
			// Drops rows that would get no segments: with 5 segments, 4 rows and 2 per row, 8-5=3
			// ≥ 2 leaves 3 rows (2, 2, 1).
			while (segmentsPerRow * RowCount - segmentCount >= segmentsPerRow)
			{
				RowCount--;
			}
			// Four extra modules cover the guard patterns at the row ends, so 2 segments per row
			// gives 102 modules.
			return segmentsPerRow * 49 + 4;
		}

		protected override void AdjustModuleSize()
		{
			double symbolWidth = CalculateSymbolWidth();
			if (symbolWidth == 0d)
			{
				base.AdjustModuleSize();
				return;
			}
			// 250 is the floor for the module size chosen below.
			InnerModuleSize = 250d;
			if (DpiX != -1)
			{
				__n258cf5fc0db750e348b7ab62();
			}
			double moduleSize;
			double clipWidth = ClipSize.Width;
			if (clipWidth < 0d)
			{
				clipWidth = 0d;
			}
			double clipHeight = ClipSize.Height;
			if (clipHeight < 0d)
			{
				clipHeight = 0d;
			}
			// A ClipSize side of -1 means unset; other negative values were clamped to 0 above and
			// end at the floor. Width 51000 over 102 modules gives 500.
			moduleSize = ClipSize.Width != -1f ? clipWidth * 10d / symbolWidth / 10d : InnerModuleSize;
			if (ClipSize.Height != -1f)
			{
				// Each row is 10 modules high with 3 separator modules between rows, so 2 rows
				// need 23 modules.
				double heightModule = clipHeight * 10d / ((RowCount - 1) * 3 + 10 * RowCount) / 10d;
				if (heightModule < moduleSize)
				{
					moduleSize = heightModule;
				}
			}
			// The smaller of the width and height fits is raised to the floor set above.
			if (moduleSize < InnerModuleSize)
			{
				moduleSize = InnerModuleSize;
			}
			InnerModuleSize = moduleSize;
		}

		protected override SizeF MeasureSize()
		{
			double height;
			int separatorRows = GS1CompositeType != GS1CompositeType.None ? 1 : 0;
			double symbolWidth = CalculateSymbolWidth();
			if (symbolWidth == 0d)
			{
				return base.MeasureSize();
			}
			barcodeWidth = symbolWidth * InnerModuleSize;
			double width = barcodeWidth;
			aogf = InnerModuleSize;
			if (DpiX != -1)
			{
				// aogf is the module height, scaled by the DPI ratio and kept at least 1.
				aogf = aogf * DpiY / DpiX;
			}
			if (aogf < 1d)
			{
				aogf = 1d;
			}
			double defaultHeight = aogf * 34d;
			// MinHeight of -1 means unset and becomes 34 modules; it is then raised to 10 modules,
			// or 34 with a composite.
			double minimumHeight = aogf * (GS1CompositeType == GS1CompositeType.None ? 10
					: 34);
			if (MinHeight == -1d)
			{
				MinHeight = defaultHeight;
			}
			if (MinHeight < minimumHeight)
			{
				MinHeight = minimumHeight;
			}
			// Matches DrawSymbol: each gap between rows is three aogf-high lines, plus one extra
			// line with a composite. Casting to int truncates.
			height = MinHeight * RowCount + (RowCount - 1) * 3 * aogf + aogf * separatorRows;
			return new SizeF((int)width, (int)height);
		}

		protected override void DrawSymbol(IDrawingDevice device)
		{
			double originX = 0d;
			double rowTop = 0d;
			int elementsPerSegment = 21;
			int segmentCount = aogd.Length / elementsPerSegment;
			int segmentsPerRow = segmentCount / RowCount;
			segmentsPerRow += segmentCount % RowCount != 0 ? 1 : 0;
			double separatorOffset = GS1CompositeType == GS1CompositeType.None ? 0d : aogt(InnerModuleSize);
			if (GS1CompositeType != GS1CompositeType.None)
			{
				if (RowCount == 1 || segmentCount <= 2)
				{
					base.DrawSymbol(device);
					return;
				}
				segmentsPerRow = segmentsPerRow > 2 ? segmentsPerRow : 2;
			}
			bool isBar = false;
			int row = 0;
			while (row < RowCount)
			{
				// Every row but the last gets segmentsPerRow segments; the last takes the
				// remainder.
				int rowSegments = row + 1 < RowCount ? segmentsPerRow : segmentCount - row * segmentsPerRow;
				// Odd rows with an even segment count are drawn right to left from the right edge,
				// using a negative step.
				bool reversed = row % 2 == 1 && rowSegments % 2 == 0;
				int index = row * elementsPerSegment * segmentsPerRow;
				int end = index + rowSegments * elementsPerSegment;
				double step = reversed ? -InnerModuleSize : InnerModuleSize;
				double x = reversed ? (rowSegments * 49 + 4) * InnerModuleSize : 0d;
				double guardEnd = InnerModuleSize * 4d;
				double rowEnd = InnerModuleSize * (rowSegments * 49);
				// isBar carries over between rows, so a row's starting color depends on how many
				// elements came before it.
				if (isBar)
				{
					aogv(device, originX + x, rowTop + separatorOffset, originX + x + aogt(step), rowTop + MinHeight + separatorOffset);
				}
				isBar = !isBar;
				x += step;
				if (isBar)
				{
					aogv(device, originX + x, rowTop + separatorOffset, originX + x + aogt(step), rowTop + MinHeight + separatorOffset);
				}
				isBar = !isBar;
				x += step;
				for (; index < end; index++)
				{
					int elementWidth = aogd[index];
					if (isBar)
					{
						aogv(device, originX + x, rowTop + separatorOffset, originX + x + aogt(step * elementWidth), rowTop + MinHeight + separatorOffset);
					}
					else
					{
						int position = index % elementsPerSegment;
						double spanStart = 0d;
						double spanEnd = 0d;
						// Elements 8 to 12 of a segment get an alternating one-module pattern in
						// the adjacent separator lines instead of a solid span.
						if (position >= 8 && position < 13)
						{
							double patternX = x;
							for (int module = 0; module < elementWidth; module += 2)
							{
								if (row + 1 < RowCount)
								{
									aogv(device, originX + patternX, rowTop + MinHeight + separatorOffset, originX + patternX + step, rowTop + MinHeight + aogf + separatorOffset);
									if (GS1CompositeType != GS1CompositeType.None)
									{
										aogv(device, originX + patternX, rowTop + separatorOffset - aogt(InnerModuleSize), originX + patternX + step, rowTop + separatorOffset);
									}
								}
								if (row > 0)
								{
									aogv(device, originX + patternX, rowTop - aogf + separatorOffset, originX + patternX + step, rowTop + separatorOffset);
								}
								patternX += step * 2d;
							}
						}
						else
						{
							spanStart = x;
							spanEnd = x + step * elementWidth;
							if (spanEnd < spanStart)
							{
								double swap = spanStart;
								spanStart = spanEnd;
								spanEnd = swap;
							}
						}
						// A zero start means no span was computed above. Spans are clipped to lie
						// between the left guard and the last segment.
						if (spanStart != 0d)
						{
							if (spanStart < guardEnd)
							{
								spanStart = guardEnd;
							}
							if (spanEnd > rowEnd)
							{
								spanEnd = rowEnd;
							}
							if (spanEnd > spanStart)
							{
								if (row + 1 < RowCount)
								{
									aogv(device, originX + spanStart, rowTop + MinHeight + separatorOffset, originX + spanEnd, rowTop + MinHeight + aogf + separatorOffset);
									if (GS1CompositeType != GS1CompositeType.None)
									{
										aogv(device, originX + spanStart, rowTop - aogt(InnerModuleSize) + separatorOffset, originX + spanEnd, rowTop + separatorOffset);
									}
								}
								if (row > 0)
								{
									aogv(device, originX + spanStart, rowTop - aogf + separatorOffset, originX + spanEnd, rowTop + separatorOffset);
								}
							}
						}
					}
					x += step * elementWidth;
					isBar = !isBar;
				}
				// Closes the row with a one-module bar after a one-module space when needed.
				if (!isBar)
				{
					x += step;
				}
				aogv(device, originX + x, rowTop + separatorOffset, originX + x + aogt(step), rowTop + MinHeight + separatorOffset);
				// Moves past the row and the first separator line; the middle line below
				// alternates modules.
				rowTop += MinHeight + aogf;
				if (row + 1 < RowCount)
				{
					x = guardEnd + InnerModuleSize;
					// Rounding to three decimals keeps floating-point drift from adding one extra
					// module at the end.
					while (Math.Round(x, 3) < Math.Round(rowEnd, 3))
					{
						aogv(device, originX + x, rowTop + separatorOffset, originX + x + InnerModuleSize, rowTop + aogf + separatorOffset);
						x += InnerModuleSize * 2d;
					}
				}
				// Skips the middle and third lines; the next row draws its own part of the third
				// line above itself.
				rowTop += 2d * aogf;
				row++;
			}
		}
	}
}

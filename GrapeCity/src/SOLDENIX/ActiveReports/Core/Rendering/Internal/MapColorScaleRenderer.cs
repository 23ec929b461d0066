/*
 * Lays out and draws a map color-scale legend: a title on top, then a horizontal bar split into
 * equal-width colored bands, with tick marks and text labels above it, below it, or on alternating
 * sides. Measure works out a preferred size from the title, the measured label text and the band
 * count, and clamps it to the space offered. Render draws the shadow, backdrop, title, bar and
 * border inside the bounds it is given. Both paths first call MeasureLabels, which stores the
 * label metrics in fields that DrawColorBar and DrawLabels read later. GetElements and GetLabels
 * rebuild the band list and the label text from the color scale on every call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Converters = GrapeCity.ActiveReports.Rendering.Tools.Converters;
	internal sealed class MapColorScaleRenderer : IMapMeasurableElement
	{
		/// <summary>
		/// Extra room added to the widest label when Measure works out the smallest width a band
		/// may have.
		/// </summary>
		private const float DefaultLabelPadding = 100;
		/// <summary>
		/// Inset applied on every side between the outer bounds and the content, so Measure adds it
		/// twice to both width and height and Render removes it twice.
		/// </summary>
		private const float ColorScalePadding = 200;

		private readonly IMapColorScale colorScale;
		private CultureInfo culture;

		/// <summary>
		/// Half the width of the wider of the first and last labels; the bar is inset by this on
		/// both sides so the end labels, centered on the bar edges, stay inside.
		/// </summary>
		private float edgeLabelOffset;
		private float labelHeight;
		private float maxLabelWidth;

		public MapColorScaleRenderer(IMapColorScale colorScale, CultureInfo culture)
		{
			if (colorScale == null)
			{
				throw new ArgumentNullException("colorScale");
			}
			this.colorScale = colorScale;
			this.culture = culture;
		}

		private float EdgeLabelOffset
		{
			get
			{
				return edgeLabelOffset;
			}
			set
			{
				edgeLabelOffset = value;
			}
		}

		private float LabelHeight
		{
			get
			{
				return labelHeight;
			}
			set
			{
				labelHeight = value;
			}
		}

		private float MaxLabelWidth
		{
			get
			{
				return maxLabelWidth;
			}
			set
			{
				maxLabelWidth = value;
			}
		}

		/// <summary>
		/// Stores metrics measured with the scale's own style. For example, if the first label is
		/// 300 wide and the last is 500, EdgeLabelOffset becomes 250. With no labels, all three
		/// values are reset to zero.
		/// </summary>
		private void MeasureLabels(ITextMetricsProvider tm, IEnumerable<string> labels)
		{
			SizeF[] itemSizes = labels.Select((string text) => StyleTextExtensions.MeasureString(colorScale.Style, tm, text)).ToArray();
			if (itemSizes.Length == 0)
			{
				EdgeLabelOffset = 0;
				LabelHeight = 0;
				MaxLabelWidth = 0;
				return;
			}
			EdgeLabelOffset = Math.Max(itemSizes.First().Width, itemSizes.Last().Width) / 2;
			LabelHeight = itemSizes.Max((SizeF size) => size.Height);
			MaxLabelWidth = itemSizes.Max((SizeF size) => size.Width);
		}

		/// <summary>
		/// The bar is sized by bands: each band is at least three label heights wide, or the widest
		/// label plus DefaultLabelPadding if that is larger. For example, with LabelHeight 200 and
		/// MaxLabelWidth 700, the band step is max(600, 800) = 800. Five bands with an edge offset
		/// of 250 then give 4000 + 500 = 4500, plus 400 of padding.
		/// </summary>
		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF availableSize)
		{
			if (tm == null)
			{
				throw new ArgumentNullException("tm");
			}
			SizeF titleSize = MeasureTitle(tm, availableSize);
			string[] labels = GetLabels();
			SizeF result = titleSize;
			// When there are no labels, because there are no elements or every value is null, only
			// the title size is returned, without padding.
			if (labels.Length == 0)
			{
				return result;
			}
			MeasureLabels(tm, labels);
			float scaleStep = 3 * LabelHeight;
			float labelFieldSize = LabelHeight;
			float labelMinimalSize = MaxLabelWidth + DefaultLabelPadding;
			if (scaleStep < labelMinimalSize)
			{
				scaleStep = labelMinimalSize;
			}
			if (TopLabelsVisible)
			{
				result.Height = result.Height + (LabelHeight + colorScale.TickMarkLength.ToTwips());
			}
			// The bar itself is given one label height in the preferred size.
			result.Height += labelFieldSize;
			if (BottomLabelsVisible)
			{
				result.Height = result.Height + (LabelHeight + colorScale.TickMarkLength.ToTwips());
			}
			// The count includes any gap bands that GetElements inserts, so it matches the number
			// of bands DrawColorBar draws.
			result.Width = Math.Max(result.Width, GetElements().Count() * scaleStep + EdgeLabelOffset * 2);
			result.Width += ColorScalePadding * 2;
			result.Height += ColorScalePadding * 2;
			float width = Math.Min(result.Width, availableSize.Width);
			float height = Math.Min(result.Height, availableSize.Height);
			return new SizeF(width, height);
		}

		/// <summary>
		/// Nothing is drawn, not even the title, when there are no elements. The labels are
		/// measured again with the device's text metrics, so the fields that DrawColorBar reads
		/// match this device. The border is drawn last so it lies over the content.
		/// </summary>
		public void Render(IMapRenderDevice device, RectangleF fullBounds)
		{
			IItemCollection<IMapColorScaleElement> intervals = GetElements();
			if (intervals.Count == 0)
			{
				return;
			}
			MeasureLabels(device.TextMetricsProvider, GetLabels());
			IDrawingCanvas canvas = device.Canvas;
			IMapColorScale scale = colorScale;
			bool actionEmpty = ReportItemExtensions.IsActionEmpty(GrapeCity.ActiveReports.Rendering.Components.Map.Map.ResolveElementAction(colorScale));
			using (device.TrackInteractiveArea(colorScale, actionEmpty, fullBounds))
			{
				canvas.RenderShadow(scale.Style, fullBounds, scale.ShadowIntensity);
				canvas.RenderBackdrop(scale.Style, fullBounds);
				RectangleF scaleBounds = new RectangleF(fullBounds.X, fullBounds.Y, fullBounds.Width, fullBounds.Height);
				scaleBounds.X += ColorScalePadding;
				scaleBounds.Y += ColorScalePadding;
				scaleBounds.Width = Math.Max(0f, scaleBounds.Width - ColorScalePadding * 2);
				scaleBounds.Height = Math.Max(0f, scaleBounds.Height - ColorScalePadding * 2);
				RectangleF titleRectangle = new RectangleF(scaleBounds.X, scaleBounds.Y, scaleBounds.Width, scaleBounds.Height);
				// The title keeps its measured height, capped at the padded bounds, and the bar
				// gets whatever height remains below it.
				titleRectangle.Height = MeasureTitle(device.TextMetricsProvider, new SizeF(titleRectangle.Width, titleRectangle.Height)).Height;
				DrawTitle(canvas, titleRectangle);
				RectangleF innerBounds = new RectangleF(scaleBounds.X, scaleBounds.Y + titleRectangle.Height, scaleBounds.Width, Math.Max(0f, scaleBounds.Height - titleRectangle.Height));
				DrawColorBar(canvas, scale, innerBounds, intervals);
				canvas.RenderBorder(scale.Style, fullBounds);
			}
		}

		/// <summary>
		/// Alternate counts as both top and bottom, so space for a label row is set aside on each
		/// side of the bar.
		/// </summary>
		public bool TopLabelsVisible
		{
			get
			{
				return colorScale.LabelPlacement == MapLabelPlacement.Alternate || colorScale.LabelPlacement == MapLabelPlacement.Top;
			}
		}

		public bool BottomLabelsVisible
		{
			get
			{
				return colorScale.LabelPlacement == MapLabelPlacement.Alternate || colorScale.LabelPlacement == MapLabelPlacement.Bottom;
			}
		}

		public bool MiddleTicks
		{
			get
			{
				return colorScale.LabelBehavior == MapLabelBehavior.ShowMiddleValue;
			}
		}

		/// <summary>
		/// Labels are the middle values when MiddleTicks is set and the band boundaries otherwise.
		/// HideEndLabels trims the ends before any stepping by LabelInterval, and DrawColorBar
		/// relies on that order when it places the first label.
		/// </summary>
		private string[] GetLabels()
		{
			IItemCollection<IMapColorScaleElement> intervals = GetElements();
			if (intervals.Count == 0)
			{
				return new string[0];
			}
			// In ShowMiddleValue mode GetElements adds no gap bands, so there is one middle value
			// per band.
			IEnumerable<object> labelItems = (MiddleTicks ? intervals.Select((IMapColorScaleElement element) => element.Middle) : GetBoundaries(intervals));
			if (colorScale.HideEndLabels)
			{
				labelItems = TrimEnds(labelItems);
			}
			if (colorScale.LabelInterval > 1)
			{
				labelItems = ExtremeFinder.Step(labelItems.Where((object item) => item != null), colorScale.LabelInterval);
			}
			// Null values are dropped before any stepping, so they take up no slot in the
			// interval count.
			return (from item in labelItems.Where((object item) => item != null)
				select FormatLabel(item)).ToArray();
		}

		/// <summary>
		/// Callers filter out nulls, so value is never null here. Formattable values use
		/// LabelFormat and the stored culture, and GeoShape values are written out through WkCoder.
		/// </summary>
		private string FormatValue(object value)
		{
			if (value is IFormattable)
			{
				return ((IFormattable)value).ToString(colorScale.LabelFormat, culture);
			}
			if (value is GeoShape)
			{
				GeoShape shape = (GeoShape)value;
				return WkCoder.ToString(shape);
			}
			return value.ToString();
		}

		/// <summary>
		/// The sequence is materialized first so its last index is known. For example, [a, b, c, d]
		/// yields b and c, and fewer than three items yield nothing.
		/// </summary>
		private IEnumerable<object> TrimEnds(IEnumerable<object> items)
		{
			object[] array = items.ToArray();
			for (int i = 1; i < array.Length - 1; i++)
			{
				yield return array[i];
			}
		}

		/// <summary>
		/// Yields the Start of each element, plus its End whenever the next element's Start is
		/// null, and finally the End of the last element. For example, bands 0–10 and 10–20 give 0,
		/// 10, 20: one more label than there are bands. The collection must not be empty, which
		/// GetLabels ensures.
		/// </summary>
		private IEnumerable<object> GetBoundaries(IItemCollection<IMapColorScaleElement> elements)
		{
			int index = 0;
			IMapColorScaleElement current;
			while (index < elements.Count)
			{
				current = elements[index];
				yield return current.Start;
				IMapColorScaleElement next = ((index < elements.Count - 1) ? elements[index + 1] : null);
				if (next == null || next.Start != null || MiddleTicks)
				{
					index++;
					current = null;
					continue;
				}
				yield return current.End;
				index++;
				current = null;
			}
			yield return elements[elements.Count - 1].End;
		}

		/// <summary>
		/// Between two neighboring scalar elements whose End and Start differ, a band in
		/// RangeGapColor is inserted. For example, 0–10 and 15–20 become three bands. Measure,
		/// Render and GetLabels each rebuild this list, so they see the same bands.
		/// </summary>
		private IItemCollection<IMapColorScaleElement> GetElements()
		{
			IItemCollection<IMapColorScaleElement> elements = colorScale.Elements.ToItemCollection();
			if (colorScale.LabelBehavior == MapLabelBehavior.ShowMiddleValue || elements.Count <= 1)
			{
				return elements;
			}
			List<IMapColorScaleElement> result = new List<IMapColorScaleElement>();
			for (int i = 0; i < elements.Count - 1; i++)
			{
				IMapColorScaleElement current = elements[i];
				IMapColorScaleElement next = elements[i + 1];
				result.Add(current);
				if (current.IsScalar && next.IsScalar && !current.End.Equals(next.Start))
				{
					result.Add(new MapColorScaleElement(colorScale.RangeGapColor, null));
				}
			}
			result.Add(elements[elements.Count - 1]);
			return result.ToItemCollection();
		}

		/// <summary>
		/// The title size is clamped to the available size, so a long caption never reports more
		/// than the space offered.
		/// </summary>
		private SizeF MeasureTitle(ITextMetricsProvider tm, SizeF availableSize)
		{
			SizeF size = StyleTextExtensions.MeasureString(colorScale.Title.Style, tm, colorScale.Title.Caption);
			float width = Math.Min(size.Width, availableSize.Width);
			float height = Math.Min(size.Height, availableSize.Height);
			return new SizeF(width, height);
		}

		private void DrawTitle(IDrawingCanvas canvas, RectangleF bounds)
		{
			string caption = colorScale.Title.Caption;
			IStyle style = colorScale.Title.Style;
			using (BrushEx brush = canvas.CreateSolidBrush(style.Color.ToColor()))
			{
				StringFormatEx stringFormat = new StringFormatEx
				{
					Alignment = GetAlignment(style.TextAlign),
					LineAlignment = StringLineAlignmentEx.Center,
					WrapMode = Converters.WrapModeFromString(style.WrapMode)
				};
				FontInfo font = StyleTextExtensions.CreateFontInfo(style);
				canvas.DrawString(caption, font, brush, bounds, stringFormat);
			}
		}

		/// <summary>
		/// The match ignores case; null or any value other than left or right gives centered text.
		/// </summary>
		private static StringAlignmentEx GetAlignment(string textAlign)
		{
			string text = (textAlign ?? "").ToLowerInvariant();
			if (text == "left")
			{
				return StringAlignmentEx.Near;
			}
			if (text == "right")
			{
				return StringAlignmentEx.Far;
			}
			return StringAlignmentEx.Center;
		}

		/// <summary>
		/// The band area is inset horizontally by EdgeLabelOffset and vertically by one label row
		/// plus one tick length for each visible side. For example, width 4500 with an offset of
		/// 250 leaves 4000, which gives 800 per band for five bands.
		/// </summary>
		private void DrawColorBar(IDrawingCanvas canvas, IMapColorScale scale, RectangleF bounds, IItemCollection<IMapColorScaleElement> elements)
		{
			float gradientPad = scale.TickMarkLength.ToTwips();
			RectangleF gradientBounds = new RectangleF(bounds.X + EdgeLabelOffset, bounds.Y + (TopLabelsVisible ? (LabelHeight + gradientPad) : 0), Math.Max(0, bounds.Width - EdgeLabelOffset * 2), Math.Max(0, bounds.Height - (TopLabelsVisible ? (LabelHeight + gradientPad) : 0) - (BottomLabelsVisible ? (LabelHeight + gradientPad) : 0)));
			using (PenEx pen = canvas.CreatePen(scale.ColorBarBorderColor))
			{
				float step = gradientBounds.Width / (float)elements.Count;
				float left = gradientBounds.Left;
				foreach (IMapColorScaleElement element in elements)
				{
					RectangleF elementBounds = new RectangleF(left, gradientBounds.Top, step, gradientBounds.Height);
					using (BrushEx brush = canvas.CreateBrush(element.Style, elementBounds))
					{
						canvas.FillRectangle(brush, elementBounds);
					}
					canvas.DrawPolygon(pen, GetCorners(elementBounds));
					left += step;
				}
				// Boundary labels start at the left edge of the bar, and middle-value labels start
				// at the center of the first band.
				float labelLocationX = gradientBounds.Left + ((!MiddleTicks) ? 0f : (step / 2f));
				float top = gradientBounds.Top;
				float bottom = gradientBounds.Top + gradientBounds.Height;
				// With LabelInterval 3, labels sit three bands apart, matching the every-third
				// selection in GetLabels.
				float labelStep = ((scale.LabelInterval <= 1) ? step : (step * (float)scale.LabelInterval));
				// The first label is shifted one band so it lines up with the second
				// boundary, matching the trimmed label list.
				if (scale.HideEndLabels)
				{
					labelLocationX += step;
				}
				string[] labels = GetLabels();
				DrawLabels(canvas, scale, labelLocationX, top, bottom, gradientPad, labelStep, labelStep, labels, pen);
			}
		}

		/// <summary>
		/// For each label, a tick is drawn from the bar edge outward by tickLength, then the text
		/// is drawn in a box centered on the tick, beyond its outer end. With Top placement the box
		/// sits above the bar; otherwise it sits below.
		/// </summary>
		private void DrawLabels(IDrawingCanvas canvas, IMapColorScale scale, float startX, float top, float bottom, float tickLength, float step, float fieldStep, string[] labels, PenEx pen)
		{
			// In Alternate mode the box is twice as wide, because neighbors on the same side are
			// two steps apart.
			float labelFieldSize = GetLabelFieldSize(scale.LabelPlacement, fieldStep);
			FontInfo fontInfo = StyleTextExtensions.CreateFontInfo(scale.Style);
			using (BrushEx brush = canvas.CreateSolidBrush(scale.Style.Color.ToColor()))
			{
				StringFormatEx stringFormat = new StringFormatEx
				{
					Alignment = StringAlignmentEx.Center,
					Trimming = StringTrimmingEx.Character
				};
				bool isTop = scale.LabelPlacement == MapLabelPlacement.Top;
				float rectBoundsY = top;
				float fieldTop = top - tickLength;
				float lineBoundsY = bottom;
				float fieldBottom = bottom + tickLength;
				PointF pos = new PointF(startX, 0f);
				PointF tickPos = new PointF(startX, 0f);
				foreach (string label in labels)
				{
					pos.Y = (isTop ? rectBoundsY : lineBoundsY);
					tickPos.Y = (isTop ? fieldTop : fieldBottom);
					canvas.DrawLine(pen, pos, tickPos);
					float fieldY = (isTop ? (fieldTop - LabelHeight) : fieldBottom);
					canvas.DrawString(label, fontInfo, brush, new RectangleF(pos.X - labelFieldSize / 2f, fieldY, labelFieldSize, LabelHeight), stringFormat);
					// In Alternate mode the side flips after every label, starting at the bottom
					// because isTop only holds for Top placement.
					if (scale.LabelPlacement == MapLabelPlacement.Alternate)
					{
						isTop = !isTop;
					}
					pos.X = (tickPos.X = pos.X + step);
				}
			}
		}

		private static float GetLabelFieldSize(MapLabelPlacement placement, float size)
		{
			if (placement == MapLabelPlacement.Alternate)
			{
				return size * 2;
			}
			return size;
		}

		/// <summary>
		/// The corners run clockwise from the top-left, so DrawPolygon outlines each band.
		/// </summary>
		private static PointF[] GetCorners(RectangleF rect)
		{
			PointF leftTop = new PointF(rect.Left, rect.Top);
			PointF rightTop = new PointF(rect.Left + rect.Width, rect.Top);
			PointF rightBottom = new PointF(rect.Left + rect.Width, rect.Top + rect.Height);
			PointF leftBottom = new PointF(rect.Left, rect.Top + rect.Height);
			return new PointF[4] { leftTop, rightTop, rightBottom, leftBottom };
		}

		/// <summary>
		/// Every label goes through FormatValue, so labels and other values share one formatting
		/// rule.
		/// </summary>
		private string FormatLabel(object value)
		{
			return FormatValue(value);
		}
	}
}

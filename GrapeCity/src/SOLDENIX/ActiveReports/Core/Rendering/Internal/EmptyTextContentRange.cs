/*
 * Measures text for report layout and shrinks font sizes until text fits its box. Extension
 * methods on ITextContentRange read the owner's style and textbox flags to decide wrapping,
 * growing, shrinking and whether any room is left. Measure subtracts margins, borders and toggle
 * or sort icon space, measures the string through an ITextMetricsProvider, and maps the result
 * back to box size, including rotated bounds. ShrinkToFitMeasurer calls Measure again and again at
 * smaller font sizes through textbox proxies, stepping linearly or by bisection. A lock-guarded
 * list whose enumerator reads the live list is also defined here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Text;
using TextboxProxy = GrapeCity.ActiveReports.Rendering.Components.TextboxProxy;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// A range with no text (start 0, end -1, empty Text) that keeps only its owner and box size,
	/// so an item can be laid out with its dimensions but nothing drawn; ToEmpty builds one from an
	/// existing range.
	/// </summary>
	internal sealed class EmptyTextContentRange : ITextContentRange, IContentRange
	{
		private IReportItem owner;

		private int width;

		private int height;

		public IReportItem Owner
		{
			get
			{
				return owner;
			}
			private set
			{
				owner = value;
			}
		}

		public int StartPosition => 0;

		public int EndPosition => -1;

		public string Text => string.Empty;

		public int HorizontalOffset => 0;

		public int Width
		{
			get
			{
				return width;
			}
			private set
			{
				width = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			private set
			{
				height = value;
			}
		}

		public bool IsSingleLine => true;

		public float ScaleX => 1f;

		public EmptyTextContentRange(IReportItem owner, int width, int height)
		{
			Owner = owner;
			Width = width;
			Height = height;
		}
	}
	internal static class CellPlacementExtensions
	{
		/// <summary>
		/// Returns false whenever the provider reports InsideCell; otherwise returns
		/// InsideDataRegion when IsFpl is set, and true when it is not.
		/// </summary>
		public static bool InsideCell(this LayoutContext2 provider)
		{
			if (!provider.InsideCell)
			{
				if (provider.IsFpl)
				{
					return provider.InsideDataRegion;
				}
				return true;
			}
			return false;
		}
	}
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Result of one measurement: the box size needed (text plus extras, rounded up), how many
	/// characters and lines the metrics provider placed, and whether the text fitted.
	/// </summary>
	internal struct TextMeasureResult
	{
		public readonly int Width;

		public readonly int Height;

		public readonly int CharactersFitted;

		public readonly int LinesFilled;

		public readonly bool Fitted;

		public TextMeasureResult(int width, int height, int charactersFitted, int linesFilled, bool fitted)
		{
			Width = width;
			Height = height;
			CharactersFitted = charactersFitted;
			LinesFilled = linesFilled;
			Fitted = fitted;
		}
	}
	internal static class TextContentRangeExtensions
	{
		private const int TwipsPerPoint = 20;

		/// <summary>
		/// Cuts a range at StartPosition + length; for example start 10 and length 5 gives one
		/// range ending at 15 and a second starting at 15 with end position -1. Both pieces keep
		/// the original offset and scale and are marked multi-line.
		/// </summary>
		public static ITextContentRange[] Split(this ITextContentRange range, int length)
		{
			int endPosition = range.StartPosition + length;
			ITextContentRange item = new TextContentRange2(range, range.HorizontalOffset, range.StartPosition, endPosition, isSingleLine: false, range.ScaleX);
			ITextContentRange item2 = new TextContentRange2(range, range.HorizontalOffset, endPosition, -1, isSingleLine: false, range.ScaleX);
			return new ITextContentRange[2] { item, item2 };
		}

		/// <summary>
		/// A zero offset returns the same instance instead of wrapping it in a new range.
		/// </summary>
		public static ITextContentRange Offset(this ITextContentRange range, int offset)
		{
			if (offset != 0)
			{
				return new TextContentRange2(range, range.HorizontalOffset + offset, range.StartPosition, range.EndPosition, isSingleLine: false, range.ScaleX);
			}
			return range;
		}

		/// <summary>
		/// The comparison ignores case, so "nowrap" also disables wrapping; a null wrap mode does
		/// not equal "NoWrap" and counts as wrappable.
		/// </summary>
		public static bool CanWrap(this ITextContentRange range)
		{
			string wrapMode = range.Owner.Style.WrapMode;
			return !string.Equals(wrapMode, "NoWrap", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Only textboxes can grow; any other owner answers false.
		/// </summary>
		public static bool CanGrow(this ITextContentRange range)
		{
			if (range.Owner is ITextBox textBox)
			{
				return textBox.CanGrow;
			}
			return false;
		}

		/// <summary>
		/// Shrink-to-fit takes precedence: a textbox with CanShrink still reports false here when
		/// ShrinkToFit applies to it.
		/// </summary>
		public static bool CanShrink(this ITextContentRange range)
		{
			if (range.Owner is ITextBox textBox)
			{
				if (textBox.CanShrink)
				{
					return !range.ShrinkToFit();
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// True only for textboxes whose style asks for shrink-to-fit and whose text is not
		/// vertical.
		/// </summary>
		public static bool ShrinkToFit(this ITextContentRange range)
		{
			if (range.Owner is ITextBox textBox)
			{
				if (textBox.Style.ShrinkToFit)
				{
					return !range.IsVertical();
				}
				return false;
			}
			return false;
		}

		public static bool IsVertical(this ITextContentRange range)
		{
			return range.Owner.Style.IsVertical();
		}

		/// <summary>
		/// A range is void when it cannot grow and top plus bottom padding use up its whole height;
		/// for example padding 10 + 10 against a height of 20 gives true, while any growable range
		/// gives false.
		/// </summary>
		public static bool IsWorkspaceVoid(this ITextContentRange range)
		{
			IStyle style = range.Owner.Style;
			if (style == null)
			{
				throw new InvalidOperationException();
			}
			int verticalPadding = style.PaddingTop.ToLayoutUnits() + style.PaddingBottom.ToLayoutUnits();
			if (!range.CanGrow())
			{
				return verticalPadding >= range.Height;
			}
			return false;
		}

		public static ITextContentRange ToEmpty(this ITextContentRange range)
		{
			return new EmptyTextContentRange(range.Owner, range.Width, range.Height);
		}

		/// <summary>
		/// Starts with a cheap reject: font size times 20 times twice the character count must not
		/// exceed the width, so a 10pt font with 3 characters needs a width of at least 1200.
		/// </summary>
		public static TextMeasureResult OneLineRoughMeasure(this ITextContentRange range, string text, float width, float height, InteractivityCaps rendererCaps, ITextMetricsProvider textMetricsProvider)
		{
			if (!(range.Owner is ITextItem textItem))
			{
				throw new InvalidOperationException("Invalid ITextItem for IContentRange");
			}
			IStyle style = textItem.Style;
			if (style == null)
			{
				throw new InvalidOperationException();
			}
			FontInfo drawingFont = style.GetDrawingFont();
			int length = (string.IsNullOrEmpty(text) ? 0 : text.Length);
			if (drawingFont.Size * 20f * (float)length * 2f > width)
			{
				return new TextMeasureResult(0, 0, 0, 0, fitted: false);
			}
			float availableHeight = height;
			float availableWidth = width;
			float horizontalExtras = style.HorzMarginsAndBorders();
			// Toggle and sort icons sit only in front of the first fragment, so their width counts
			// only for a range starting at position 0.
			if (range.StartPosition == 0)
			{
				horizontalExtras += MeasureInteractiveElements(textItem, rendererCaps.SupportsInteractivity, rendererCaps.SupportsInteractiveSorting);
			}
			float verticalExtras = style.VertMarginsAndBorders();
			// Empty text needs only margins, borders and icons, and always counts as fitted.
			if (string.IsNullOrEmpty(text))
			{
				return new TextMeasureResult((int)Math.Ceiling(horizontalExtras), (int)Math.Ceiling(verticalExtras), 0, 0, fitted: true);
			}
			availableWidth -= horizontalExtras;
			availableHeight -= verticalExtras;
			if (availableHeight <= 0f)
			{
				return new TextMeasureResult(0, 0, 0, 0, fitted: false);
			}
			return new TextMeasureResult(0, 0, 0, 0, fitted: false);
		}

		/// <summary>
		/// Returns the size the box needs for the text. Width and horizontal extras are divided by
		/// ScaleX so measuring happens in unscaled units; isMeasureMinWidth drops margins and
		/// borders but keeps icon width.
		/// </summary>
		public static TextMeasureResult Measure(this ITextContentRange range, string text, float width, float height, float maxWidth, InteractivityCaps rendererCaps, ITextMetricsProvider textMetricsProvider, bool isMeasureMinWidth = false)
		{
			if (!(range.Owner is ITextItem textItem))
			{
				throw new InvalidOperationException("Invalid ITextItem for IContentRange");
			}
			IStyle style = textItem.Style;
			if (style == null)
			{
				throw new InvalidOperationException();
			}
			float boxHeight = height;
			float boxWidth = width / range.ScaleX;
			float horizontalExtras = (isMeasureMinWidth ? 0f : (style.HorzMarginsAndBorders() / range.ScaleX));
			if (range.StartPosition == 0)
			{
				horizontalExtras += MeasureInteractiveElements(textItem, rendererCaps.SupportsInteractivity, rendererCaps.SupportsInteractiveSorting);
			}
			float verticalExtras = style.VertMarginsAndBorders();
			if (string.IsNullOrEmpty(text))
			{
				return new TextMeasureResult((int)Math.Ceiling(horizontalExtras), (int)Math.Ceiling(verticalExtras), 0, 0, fitted: true);
			}
			boxWidth -= horizontalExtras;
			boxHeight -= verticalExtras;
			// A positive requested height that extras fully consume leaves no room for text, so
			// the result is not fitted and reports only the leftover width; a height of zero or
			// less skips this check.
			if (boxHeight <= 0f && height > 0f)
			{
				return new TextMeasureResult((int)Math.Ceiling(boxWidth), 0, 0, 0, fitted: false);
			}
			ITextBox textBox = textItem as ITextBox;
			bool isVertical = textBox.IsVerticalAngled();
			// Vertical text is measured with the axes swapped, so the available height becomes the
			// line length.
			SizeF availableTextSize = (isVertical ? new SizeF(boxHeight, boxWidth) : new SizeF(boxWidth, boxHeight));
			FontInfo drawingFont = style.GetDrawingFont();
			ITextLayoutService textLayoutService = textItem.GetService(typeof(ITextLayoutService)) as ITextLayoutService;
			TextMetrics textMetrics = textMetricsProvider.MeasureString(drawingFont, text, style, availableTextSize.Width, availableTextSize.Height, textLayoutService?.CurrentCulture);
			// When vertical text is wider than maxWidth it is measured again as horizontal text in
			// the unswapped box.
			if (isVertical && (float)textMetrics.Width > maxWidth)
			{
				isVertical = false;
				availableTextSize = new SizeF(boxWidth, boxHeight);
				textMetrics = textMetricsProvider.MeasureString(drawingFont, text, style, availableTextSize.Width, availableTextSize.Height, textLayoutService?.CurrentCulture);
			}
			// Metrics come back in text orientation, so for vertical text width and height are
			// swapped back before extras are added.
			boxHeight = (float)(isVertical ? textMetrics.Width : textMetrics.Height) + verticalExtras;
			boxWidth = (float)(isVertical ? textMetrics.Height : textMetrics.Width) + horizontalExtras;
			RotateBoundsForAngle(textBox, isVertical, ref boxWidth, ref boxHeight);
			// For an angled textbox that may grow or shrink, the rotated size is capped at the
			// available space plus extras.
			if (textBox != null && textBox.Style.Angle != 0f && (textBox.CanGrow || textBox.CanShrink))
			{
				boxHeight = Math.Min(boxHeight, availableTextSize.Height + verticalExtras);
				boxWidth = Math.Min(boxWidth, availableTextSize.Width + horizontalExtras);
			}
			return new TextMeasureResult((int)Math.Ceiling(boxWidth), (int)Math.Ceiling(boxHeight), textMetrics.CharsFitted, textMetrics.LinesFilled, textMetrics.Fitted);
		}

		/// <summary>
		/// Only height changes: it grows to the rotated bounding height when CanGrow allows, or
		/// shrinks to it when CanShrink allows. The angle is negated and, for vertical text, width
		/// and height are passed swapped.
		/// </summary>
		private static void RotateBoundsForAngle(ITextBox textBox, bool verticalText, ref float width, ref float height)
		{
			if (textBox == null || textBox.Style.Angle == 0f || (!textBox.CanGrow && !textBox.CanShrink))
			{
				return;
			}
			RectangleF rectangleF = GetRotatedBounds(verticalText ? height : width, verticalText ? width : height, 0f - textBox.Style.Angle);
			if (rectangleF.Height > height && textBox.CanGrow)
			{
				height = rectangleF.Height;
			}
			else if (rectangleF.Height < height && textBox.CanShrink)
			{
				height = rectangleF.Height;
			}
		}

		/// <summary>
		/// Rotates the corners (width,0), (0,height) and (width,height) about the origin and
		/// returns their bounding box, origin included. For 100 by 50 at 90 degrees the corners go
		/// to (0,100), (-50,0) and (-50,100), giving left -50, top 0, width 50, height 100.
		/// </summary>
		internal static RectangleF GetRotatedBounds(float width, float height, float angle)
		{
			PointF pointF = new PointF(width, 0f);
			PointF pointF2 = new PointF(0f, height);
			PointF pointF3 = new PointF(width, height);
			PointF pointF4 = default(PointF);
			PointF pointF5 = default(PointF);
			PointF pointF6 = default(PointF);
			double cos = Math.Cos(angle * Math.PI / 180.0);
			double sin = Math.Sin(angle * Math.PI / 180.0);
			pointF4.X = (float)((double)pointF.X * cos - (double)pointF.Y * sin);
			pointF4.Y = (float)((double)pointF.X * sin + (double)pointF.Y * cos);
			pointF5.X = (float)((double)pointF2.X * cos - (double)pointF2.Y * sin);
			pointF5.Y = (float)((double)pointF2.X * sin + (double)pointF2.Y * cos);
			pointF6.X = (float)((double)pointF3.X * cos - (double)pointF3.Y * sin);
			pointF6.Y = (float)((double)pointF3.X * sin + (double)pointF3.Y * cos);
			float left = Math.Min(0f, Math.Min(pointF4.X, Math.Min(pointF5.X, pointF6.X)));
			float rotatedWidth = Math.Max(0f, Math.Max(pointF4.X, Math.Max(pointF5.X, pointF6.X))) - left;
			float top = Math.Min(0f, Math.Min(pointF4.Y, Math.Min(pointF5.Y, pointF6.Y)));
			float rotatedHeight = Math.Max(0f, Math.Max(pointF4.Y, Math.Max(pointF5.Y, pointF6.Y))) - top;
			return new RectangleF(left, top, rotatedWidth, rotatedHeight);
		}

		/// <summary>
		/// Adds toggle image offset and width when the renderer supports interactivity and the item
		/// is a toggle, plus sort spacing and image width when it supports interactive sorting and
		/// the item can sort; otherwise 0.
		/// </summary>
		private static float MeasureInteractiveElements(ITextItem item, bool rendererSupportsInteractivity, bool rendererSupportsInteractiveSorting)
		{
			float width = 0f;
			if (rendererSupportsInteractivity && item is IToggleController toggleController && toggleController.IsToggle)
			{
				width = width + (float)RenderHelpers2.ToggleImageLeftOffset + (float)RenderHelpers2.ToggleImageWidth;
			}
			if (rendererSupportsInteractiveSorting && item is ISortingController sortingController && sortingController.CanSort)
			{
				width = width + (float)RenderHelpers2.SortingImageTextSpacing + (float)RenderHelpers2.SortingImageWidth;
			}
			return width;
		}
	}
	/// <summary>
	/// Finds a font size at which a textbox's text fits its box, returning the range built at that
	/// size with its measurement.
	/// </summary>
	internal class ShrinkToFitMeasurer
	{
		internal struct ShrinkToFitResult
		{
			public readonly ITextContentRange ContentRange;

			public readonly TextMeasureResult TextMetrics;

			/// <summary>
			/// Number of trial measurements made while shrinking; 0 when the text fitted at its own
			/// size.
			/// </summary>
			public readonly int IterationsCount;

			public ShrinkToFitResult(ITextContentRange contentRange, TextMeasureResult textMetrics, int iterationsCount)
			{
				this = default(ShrinkToFitResult);
				ContentRange = contentRange;
				TextMetrics = textMetrics;
				IterationsCount = iterationsCount;
			}
		}

		/// <summary>
		/// Bundles the inputs every trial measurement needs, so the search loops pass one object
		/// instead of seven values.
		/// </summary>
		private class ShrinkToFitContext
		{
			private ITextMetricsProvider textMetricsProvider;

			private IExpressionEvaluatorService expressionEvaluator;

			private ITextBox textBox;

			private InteractivityCaps caps;

			private SizeF size;

			private int linesCount;

			private float originalFontSize;

			public ITextMetricsProvider TextMetricsProvider
			{
				get
				{
					return textMetricsProvider;
				}
				set
				{
					textMetricsProvider = value;
				}
			}

			public IExpressionEvaluatorService ExpressionEvaluator
			{
				get
				{
					return expressionEvaluator;
				}
				set
				{
					expressionEvaluator = value;
				}
			}

			public ITextBox TextBox
			{
				get
				{
					return textBox;
				}
				set
				{
					textBox = value;
				}
			}

			public InteractivityCaps Caps
			{
				get
				{
					return caps;
				}
				set
				{
					caps = value;
				}
			}

			public SizeF Size
			{
				get
				{
					return size;
				}
				set
				{
					size = value;
				}
			}

			public int LinesCount
			{
				get
				{
					return linesCount;
				}
				set
				{
					linesCount = value;
				}
			}

			public float OriginalFontSize
			{
				get
				{
					return originalFontSize;
				}
				set
				{
					originalFontSize = value;
				}
			}
		}

		/// <summary>
		/// Text that already fits, stays within the height and fills at least lineCount lines is
		/// returned unchanged. Otherwise, when more than 40% of the characters fitted (for example
		/// 50 of 100) or the text cannot wrap, the size is stepped down linearly; else it is found
		/// by bisection. The height is also passed as Measure's maxWidth.
		/// </summary>
		internal static ShrinkToFitResult FitTextToBox(LayoutContext2 measuringSettings, int width, int height, int lineCount, ITextContentRange range, string text)
		{
			ITextContentRange textContentRange = range;
			TextMeasureResult textMetrics = textContentRange.Measure(text, width, height, height, measuringSettings.DeviceCaps, measuringSettings.TextMetricsProvider);
			if (textMetrics.Fitted && textMetrics.Height <= height && textMetrics.LinesFilled >= lineCount)
			{
				return new ShrinkToFitResult(textContentRange, textMetrics, 0);
			}
			bool mostlyFits = (float)textMetrics.CharactersFitted / (float)textContentRange.Text.Length > 0.4f;
			ITextBox textBox = (ITextBox)textContentRange.Owner;
			IStyle style = textBox.Style;
			if (style == null)
			{
				// Without a style no search is made and the result holds no range.
				return default(ShrinkToFitResult);
			}
			float fontSize = style.FontSize.ToPoints();
			IExpressionEvaluatorService expressionEvaluator = (IExpressionEvaluatorService)textBox.GetService(typeof(IExpressionEvaluatorService));
			ShrinkToFitContext context = new ShrinkToFitContext
			{
				Caps = measuringSettings.DeviceCaps,
				TextMetricsProvider = measuringSettings.TextMetricsProvider,
				ExpressionEvaluator = expressionEvaluator,
				LinesCount = lineCount,
				OriginalFontSize = fontSize,
				Size = new SizeF(width, height),
				TextBox = textBox
			};
			ShrinkToFitResult result = (mostlyFits || !textContentRange.CanWrap()) ? LinearDecreaseMeasuringContainerRange(context, textContentRange, text) : BinaryDecreaseMeasuringContainerRange(context, textContentRange, text);
			VisualizeMeasurings(textBox, result.IterationsCount);
			return result;
		}

		/// <summary>
		/// When the textbox exposes a dump service with an "ShrinkToFitMeasurings" dictionary, the
		/// iteration count is stored under the textbox name; otherwise nothing happens.
		/// </summary>
		private static void VisualizeMeasurings(ITextBox textBox, int iterations)
		{
			if (textBox.GetService(typeof(IDumpable)) is IDumpable dumpable && dumpable.Dump.TryGetValue("ShrinkToFitMeasurings", out var value) && value is IDictionary<string, int> dictionary)
			{
				dictionary[textBox.Name] = iterations;
			}
		}

		/// <summary>
		/// Measures at one font size by wrapping the textbox in a proxy whose font size is
		/// overridden, so the real textbox style stays as it was. The new range uses scale 1 and is
		/// measured against the context size.
		/// </summary>
		private static ShrinkToFitResult TryMeasureAndCreateContainerRange(ShrinkToFitContext settings, float fontSize, ITextContentRange range, string text)
		{
			TextboxProxy proxy = new TextboxProxy(settings.TextBox, settings.ExpressionEvaluator);
			proxy.SetFontSizePoints(fontSize);
			ITextContentRange range2 = new TextContentRange2(proxy, range.Width, range.Height, range.HorizontalOffset, range.StartPosition, range.EndPosition, false, 1f);
			TextMeasureResult textMetrics = range2.Measure(text, settings.Size.Width, settings.Size.Height, settings.Size.Height, settings.Caps, settings.TextMetricsProvider);
			return new ShrinkToFitResult(range2, textMetrics, 0);
		}

		/// <summary>
		/// Lowers the size by 0.5pt per step from the original and stops at the first size that
		/// fits, fills the height and reaches the line count, or once the size reaches 1pt. From
		/// 10pt this means at most 18 trials, ending at 1pt; if nothing fits, the 1pt result is
		/// returned.
		/// </summary>
		private static ShrinkToFitResult LinearDecreaseMeasuringContainerRange(ShrinkToFitContext settings, ITextContentRange range, string text)
		{
			float originalFontSize = settings.OriginalFontSize;
			ITextContentRange textContentRange = new TextContentRange2(settings.TextBox, range.Width, range.Height, range.HorizontalOffset, range.StartPosition, range.EndPosition, false, 1f);
			ShrinkToFitResult result = new ShrinkToFitResult(textContentRange, default(TextMeasureResult), 0);
			int iterationsCount = 0;
			while (originalFontSize > 1f)
			{
				iterationsCount++;
				originalFontSize -= 0.5f;
				result = TryMeasureAndCreateContainerRange(settings, originalFontSize, textContentRange, text);
				if (result.TextMetrics.Fitted && result.TextMetrics.Height <= settings.Size.Height && result.TextMetrics.LinesFilled >= settings.LinesCount)
				{
					break;
				}
			}
			return new ShrinkToFitResult(result.ContentRange, result.TextMetrics, iterationsCount);
		}

		/// <summary>
		/// Bisects between 0.5pt and the original size: a fitting midpoint raises the lower bound,
		/// a failing one lowers the upper bound. For 10pt the first trial is 5.25pt; if it fits the
		/// next is 7.625pt. Trial sizes are clamped to at least 1pt, and only Fitted is checked
		/// here, not height or line count.
		/// </summary>
		private static ShrinkToFitResult BinaryDecreaseMeasuringContainerRange(ShrinkToFitContext settings, ITextContentRange range, string text)
		{
			float originalFontSize = settings.OriginalFontSize;
			ITextContentRange contentRange = TryMeasureAndCreateContainerRange(settings, originalFontSize, range, text).ContentRange;
			ShrinkToFitResult result = new ShrinkToFitResult(contentRange, default(TextMeasureResult), 0);
			float lowFontSize = 0.5f;
			float highFontSize = originalFontSize;
			bool fitted = false;
			int iterationsCount = 0;
			// Keeps going until the bounds are within 0.5pt and the last trial fitted, so an exit
			// by that test always returns a fitting result; it also stops once the upper bound
			// falls below 1pt.
			while ((!(highFontSize - lowFontSize <= 0.5f) || !fitted) && highFontSize >= 1f)
			{
				originalFontSize = (lowFontSize + highFontSize) / 2f;
				result = TryMeasureAndCreateContainerRange(settings, Math.Max(1f, originalFontSize), range, text);
				fitted = result.TextMetrics.Fitted;
				if (fitted)
				{
					lowFontSize = originalFontSize;
				}
				else
				{
					highFontSize = originalFontSize;
				}
				iterationsCount++;
			}
			return new ShrinkToFitResult(result.ContentRange, result.TextMetrics, iterationsCount);
		}
	}
	/// <summary>
	/// A list whose add, index and count each lock a caller-supplied object, so several lists or
	/// other code can share one lock. Enumeration does not hold the lock between steps.
	/// </summary>
	internal sealed class SynchronizedList<T0> : IEnumerable<T0>, IEnumerable, IReadOnlyCollection<T0>
	{
		/// <summary>
		/// Walks the live list rather than a copy, locking only for each single MoveNext or
		/// Current; items added during enumeration are visited if they land past the current
		/// position.
		/// </summary>
		private sealed class SynchronizedEnumerator : IEnumerator<T0>, IEnumerator, IDisposable
		{
			private readonly IList<T0> items;

			private readonly object syncRoot;

			private int position = -1;

			public SynchronizedEnumerator(IList<T0> listToEnumerate, object syncRoot)
			{
				items = listToEnumerate;
				this.syncRoot = syncRoot;
			}

			public bool MoveNext()
			{
				lock (syncRoot)
				{
					// Compares before incrementing: with Count 2 and position -1, calls return
					// true (position 0), true (position 1), then false.
					return items.Count - 1 > position++;
				}
			}

			public void Reset()
			{
				position = -1;
			}

			public T0 Current
			{
				get
				{
					lock (syncRoot)
					{
						return items[position];
					}
				}
			}

			object IEnumerator.Current
			{
				get
				{
					lock (syncRoot)
					{
						return items[position];
					}
				}
			}

			/// <summary>
			/// Moves the position past any valid index instead of releasing anything.
			/// </summary>
			public void Dispose()
			{
				position = int.MaxValue;
			}
		}

		private readonly IList<T0> items;

		private readonly object syncRoot;

		public SynchronizedList(object syncRoot)
		{
			items = new List<T0>();
			this.syncRoot = syncRoot;
		}

		public void Add(T0 item)
		{
			lock (syncRoot)
			{
				items.Add(item);
			}
		}

		public T0 this[int index]
		{
			get
			{
				lock (syncRoot)
				{
					return items[index];
				}
			}
		}

		public int Count
		{
			get
			{
				lock (syncRoot)
				{
					return items.Count;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new SynchronizedEnumerator(items, syncRoot);
		}

		public IEnumerator<T0> GetEnumerator()
		{
			return new SynchronizedEnumerator(items, syncRoot);
		}
	}
}


/*
 * Provides rendering helpers for a report engine. One helper rounds chart axis values to tidy
 * steps. Others format numbers and turn line, fill and text styles into pens, brushes and fonts
 * for an IDrawingCanvas. A further group finds report items whose style, visibility, value or page
 * name rely on delayed-content expressions. HasDelayedContent combines the style, visibility and
 * value checks for one item. HasDelayedContentImpl applies any such predicate to every item of a
 * report, loading referenced subreports through a ResourceLocator and searching them in the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using FontWeight = GrapeCity.ActiveReports.Drawing.FontWeight;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class RenderHelpers
	{
		/// <summary>
		/// Splits value into a fraction in [1, 10) and a power of ten, then swaps the fraction for
		/// a tidy step. With round set it takes the nearest of 1, 2, 2.5, 5 or 10; otherwise it
		/// takes the smallest of 1, 1.5, 2, 2.5, 5 or 10 that is not below the fraction. For
		/// example, 230 gives exponent 2 and fraction 2.3, so it becomes 200 when rounding and 250
		/// otherwise. Value must be positive for Log10 to be finite.
		/// </summary>
		public static double CalculateNiceNumber(double value, bool round)
		{
			// A value below one gives a negative exponent, for example 0.034 gives -2 and fraction
			// 3.4.
			int exponent = (int)Math.Floor(Math.Log10(value));
			double fraction = value / Math.Pow(10.0, exponent);
			double result;
			if (round)
			{
				if (fraction < 1.5)
				{
					result = 1.0;
				}
				else if (fraction < 2.5)
				{
					result = 2.0;
				}
				else if (fraction < 3.0)
				{
					result = 2.5;
				}
				else if (fraction < 7.0)
				{
					result = 5.0;
				}
				else
				{
					result = 10.0;
				}
			}
			else if (fraction <= 1.0)
			{
				result = 1.0;
			}
			else if (fraction <= 1.5)
			{
				result = 1.5;
			}
			else if (fraction <= 2.0)
			{
				result = 2.0;
			}
			else if (fraction <= 2.5)
			{
				result = 2.5;
			}
			else if (fraction <= 5.0)
			{
				result = 5.0;
			}
			else
			{
				result = 10.0;
			}
			return result * Math.Pow(10.0, exponent);
		}
		/// <summary>
		/// Formats with the current UI culture, not the current thread culture.
		/// </summary>
		public static string ConvertToString(double value, string format)
		{
			return FormatValue(value, format, CultureInfo.CurrentUICulture);
		}
		/// <summary>
		/// Tries IFormattable.ToString first, and uses Convert.ToString when there is no format. If
		/// the format string is rejected, the value is retried as an Int64 through a composite
		/// format. If that conversion fails, the format string itself is returned as the text.
		/// </summary>
		private static string FormatValue(object value, string format, IFormatProvider provider)
		{
			object obj = value;
			try
			{
				IFormattable formattable = value as IFormattable;
				if (formattable != null)
				{
					return formattable.ToString(format, provider);
				}
				if (format == null)
				{
					return Convert.ToString(value, provider);
				}
			}
			catch (FormatException)
			{
				// Clearing obj marks the value for conversion to Int64 in the next step.
				obj = null;
			}
			try
			{
				if (obj == null)
				{
					obj = Convert.ToInt64(value);
				}
			}
			catch (InvalidCastException)
			{
				return format;
			}
			// Builds a composite item such as "{0:N2}". A format that is still invalid throws from
			// here.
			return string.Format(provider, "{0:" + format + "}", obj);
		}
		public static PenEx CreatePen(IDrawingCanvas canvas, LineStyle lineStyle)
		{
			return canvas.CreatePen(lineStyle.LineColor, lineStyle.LineWidth.ToTwips());
		}
		public static BrushEx CreateBrush(IDrawingCanvas canvas, FillStyle fillStyle, RectangleF bounds)
		{
			// A zero width or height would make the gradient end points coincide, so a solid fill
			// is used instead.
			if (bounds.Width == 0f || bounds.Height == 0f)
			{
				return canvas.CreateSolidBrush(fillStyle.FillColor);
			}
			BlendEx blendEx = null;
			// The 0, 1, 0 factors at positions 0, 0.5 and 1 mirror the gradient around its
			// midpoint, so both edges match and the middle differs.
			if (fillStyle.GradientStyle == GradientType.HorizontalCenter || fillStyle.GradientStyle == GradientType.VerticalCenter)
			{
				blendEx = new BlendEx();
				blendEx.Positions = new float[] { 0f, 0.5f, 1f };
				blendEx.Factors = new float[] { 0f, 1f, 0f };
			}
			BrushEx result;
			switch (fillStyle.GradientStyle)
			{
			case GradientType.None:
				result = canvas.CreateSolidBrush(fillStyle.FillColor);
				break;
			case GradientType.LeftRight:
				result = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top), fillStyle.FillColor, fillStyle.GradientEndColor, (BlendEx)null);
				break;
			case GradientType.TopBottom:
				result = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Left, bounds.Bottom), fillStyle.FillColor, fillStyle.GradientEndColor, (BlendEx)null);
				break;
			case GradientType.Center:
			{
				// Uses (√2 − 1) / 2, about 0.207, per side, which scales each dimension by √2. The
				// ellipse then passes through the corners of the original rectangle; a 100×50 area
				// gets a radial brush of about 141×71.
				float inflateRatio = (float)(Math.Sqrt(2.0) - 1.0) / 2f;
				RectangleF rect = RectangleF.Inflate(bounds, bounds.Width * inflateRatio, bounds.Height * inflateRatio);
				PointF center = new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
				result = canvas.CreateRadialGradientBrush(center, Math.Abs(rect.Width / 2f), Math.Abs(rect.Height / 2f), fillStyle.FillColor, fillStyle.GradientEndColor);
				break;
			}
			case GradientType.DiagonalLeft:
				result = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Bottom), fillStyle.FillColor, fillStyle.GradientEndColor, (BlendEx)null);
				break;
			case GradientType.DiagonalRight:
				result = canvas.CreateLinearGradientBrush(new PointF(bounds.Right, bounds.Top), new PointF(bounds.Left, bounds.Bottom), fillStyle.FillColor, fillStyle.GradientEndColor, (BlendEx)null);
				break;
			// Here the gradient runs from top to bottom, so the mirrored band lies horizontally;
			// VerticalCenter runs it from left to right instead.
			case GradientType.HorizontalCenter:
				result = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Left, bounds.Bottom), fillStyle.FillColor, fillStyle.GradientEndColor, blendEx);
				break;
			case GradientType.VerticalCenter:
				result = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top), fillStyle.FillColor, fillStyle.GradientEndColor, blendEx);
				break;
			default:
				result = canvas.CreateSolidBrush(fillStyle.FillColor);
				break;
			}
			return result;
		}
		/// <summary>
		/// Bold and italic map to separate weight and style values, while strikeout and underline
		/// are OR-ed into one decoration flag set. The size is converted to points.
		/// </summary>
		public static FontInfo CreateFontInfo(TextStyle textStyle)
		{
			FontStyle style = FontStyle.Normal;
			if ((textStyle.FontStyle & FontStyleEx.Italic) == FontStyleEx.Italic)
			{
				style = FontStyle.Italic;
			}
			FontWeight weight = FontWeight.Normal;
			if ((textStyle.FontStyle & FontStyleEx.Bold) == FontStyleEx.Bold)
			{
				weight = FontWeight.Bold;
			}
			FontDecoration fontDecoration = FontDecoration.None;
			if ((textStyle.FontStyle & FontStyleEx.Strikeout) == FontStyleEx.Strikeout)
			{
				fontDecoration |= FontDecoration.Linethrough;
			}
			if ((textStyle.FontStyle & FontStyleEx.Underline) == FontStyleEx.Underline)
			{
				fontDecoration |= FontDecoration.Underline;
			}
			return new FontInfo(textStyle.FontFamily, textStyle.FontSize.ToPoints(), style, weight, fontDecoration);
		}
		public static bool HasDelayedContent(this ReportItem item)
		{
			return item.HasDelayedStyle() || item.HasDelayedVisibility() || item.HasDelayedValue();
		}
		/// <summary>
		/// A null item, a null style or a null expression list all give false through
		/// GetValueOrDefault. Otherwise the result is true when any style expression is delayed
		/// content.
		/// </summary>
		public static bool HasDelayedStyle(this ReportItem item)
		{
			bool? result;
			if (item == null)
			{
				result = null;
			}
			else
			{
				Style style = item.Style;
				if (style == null)
				{
					result = null;
				}
				else
				{
					IEnumerable<ExpressionInfo> expressions = style.GetExpressions();
					// The predicate delegate is stored in DelayedContentCache on first use, so
					// later calls reuse the same Func.
					result = ((expressions != null) ? new bool?(Enumerable.Any<ExpressionInfo>(expressions, DelayedContentCache.cachedPredicate ?? (DelayedContentCache.cachedPredicate = new Func<ExpressionInfo, bool>(DelayedContentCache.instance.IsDelayedContentExpression)))) : null);
				}
			}
			bool? flag = result;
			return flag.GetValueOrDefault();
		}
		/// <summary>
		/// TextBox reads its localized Value, and also counts a value that carries a document map
		/// path. CheckBox and Image test only their Value. A TableOfContents always counts, and
		/// every other type, or null, gives false.
		/// </summary>
		public static bool HasDelayedValue(this ReportItem item)
		{
			TextBox textBox = item as TextBox;
			if (textBox != null)
			{
				ExpressionInfo localizedValue = RomUtils.GetLocalizedValue<ExpressionInfo>(textBox, "Value", textBox.Value, new RomUtils.FromStringConverter<ExpressionInfo>(ExpressionInfo.FromString));
				if (localizedValue != null && localizedValue.IsDelayedContentExpression())
				{
					return true;
				}
				if (localizedValue != null)
				{
					return localizedValue.HasDocumentMapPath();
				}
				return false;
			}
			else
			{
				CheckBox checkBox = item as CheckBox;
				if (checkBox != null)
				{
					ExpressionInfo value = ((TextItem)checkBox).Value;
					if (value == null)
					{
						return false;
					}
					return value.IsDelayedContentExpression();
				}
				else
				{
					Image image = item as Image;
					if (image != null)
					{
						ExpressionInfo value2 = image.Value;
						if (value2 == null)
						{
							return false;
						}
						return value2.IsDelayedContentExpression();
					}
					return item is TableOfContents;
				}
			}
		}
		/// <summary>
		/// Only the Hidden expression of Visibility is checked; null at any level gives false.
		/// </summary>
		public static bool HasDelayedVisibility(this ReportItem item)
		{
			bool? result;
			if (item == null)
			{
				result = null;
			}
			else
			{
				Visibility visibility = item.Visibility;
				if (visibility == null)
				{
					result = null;
				}
				else
				{
					ExpressionInfo hidden = visibility.Hidden;
					result = ((hidden != null) ? new bool?(hidden.IsDelayedContentExpression()) : null);
				}
			}
			bool? flag = result;
			return flag.GetValueOrDefault();
		}
		/// <summary>
		/// Only Subreport, DataRegion and Container expose a page name here; any other item gives
		/// false.
		/// </summary>
		public static bool HasDelayedPageName(this ReportItem item)
		{
			Subreport subreport = item as Subreport;
			if (subreport != null)
			{
				ExpressionInfo pageName = subreport.PageName;
				if (pageName == null)
				{
					return false;
				}
				return pageName.IsDelayedContentExpression();
			}
			else
			{
				DataRegion dataRegion = item as DataRegion;
				if (dataRegion != null)
				{
					ExpressionInfo pageName2 = dataRegion.PageName;
					if (pageName2 == null)
					{
						return false;
					}
					return pageName2.IsDelayedContentExpression();
				}
				else
				{
					Container container = item as Container;
					if (container != null)
					{
						ExpressionInfo pageName3 = container.PageName;
						if (pageName3 == null)
						{
							return false;
						}
						return pageName3.IsDelayedContentExpression();
					}
					return false;
				}
			}
		}
		/// <summary>
		/// Accepts only TextBox, CheckBox, Image and CustomReportItem.
		/// </summary>
		public static bool IsAllowedDelayedContent(object value)
		{
			return value is TextBox || value is CheckBox || value is Image || value is CustomReportItem;
		}
		/// <summary>
		/// Returns on the first item that matches. For a Subreport it first tests the item, then
		/// loads the referenced report definition and recurses. The recursion uses a locator forked
		/// on the subreport name, so nested references resolve from that subreport.
		/// </summary>
		public static bool HasDelayedContentImpl(Report report, ResourceLocator locator, Func<ReportItem, bool> predicate)
		{
			foreach (ReportItem reportItem in report.GetAllReportItems())
			{
				Subreport subreport = reportItem as Subreport;
				if (subreport != null)
				{
					if (predicate(subreport))
					{
						return true;
					}
					if (locator != null)
					{
						Resource resource = locator.GetResource(new ResourceInfo(subreport.ReportName, ResourceType.Subreport));
						// A resource with no stream is skipped, so that subreport's contents are
						// not searched.
						if (resource.Value != null)
						{
							ResourceLocator subreportLocator = locator.Fork(subreport.ReportName);
							// Disposing the reader also closes the resource stream once the
							// definition is loaded.
							using (StreamReader reader = new StreamReader(resource.Value))
							{
								Report subreportDefinition = PersistenceFilter.Load(reader, subreportLocator, true);
								if (subreportDefinition != null && HasDelayedContentImpl(subreportDefinition, subreportLocator, predicate))
								{
									return true;
								}
							}
						}
					}
				}
				// A Subreport that did not match above is tested here a second time.
				if (reportItem != null && predicate(reportItem))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Holds a single instance and a lazily created delegate to its method, which
		/// HasDelayedStyle reuses.
		/// </summary>
		[Serializable]
		private sealed class DelayedContentCache
		{
			public static Func<ExpressionInfo, bool> cachedPredicate;
			public static readonly RenderHelpers.DelayedContentCache instance = new RenderHelpers.DelayedContentCache();
			internal bool IsDelayedContentExpression(ExpressionInfo expression)
			{
				return expression.IsDelayedContentExpression();
			}
		}
	}
}

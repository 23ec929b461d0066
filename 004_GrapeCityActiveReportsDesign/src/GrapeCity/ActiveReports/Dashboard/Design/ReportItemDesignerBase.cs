/*
 * Provides a design-surface base for dashboard custom report items. It paints a framed placeholder
 * and hands the inner area to DrawGlyph, adds designer-only property descriptors to the property
 * grid, and turns design-time expressions into line, fill and text styles through the site's
 * expression evaluator. Services are looked up lazily from the component's site and cached once
 * found. The nested ReportItemBaseUI owns an adorner that it shows while the item is the primary
 * selection and hides when it is deselected. It also measures adorner text and creates GDI objects
 * on first use, all of which are freed on Dispose.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using Drawing2D = System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Co;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using CustomReportItemDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CustomReportItemDesigner;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract partial class ReportItemDesignerBase : CustomReportItemDesigner
	{
		internal new CustomReportItem ReportItem => base.ReportItem;

		protected ReportItemDesignerBase() => _properties = new CustomPropertyCollection();

		public override void Initialize(IComponent component)
		{
			// AccessibleName is taken from the site before base initialization, so the component
			// must already be sited here.
			AccessibleName = component.Site.Name;
			base.Initialize(component);
			// Custom properties are added only after base initialization, so they can rely on
			// state the base sets up.
			AddCustomProperties();
		}

		internal CustomPropertyCollection DesignerCustomProperties => _properties;

		public sealed override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			foreach (PropertyDescriptor prop in DesignerCustomProperties.PropertyDescriptors)
			{
				// Indexing by name means a designer property replaces any base property of the
				// same name instead of adding a duplicate.
				properties[prop.Name] = prop;
			}
		}

		protected IComponentChangeService ComponentChangeService
		{
			get
			{
				// Only a non-null service is cached, so a lookup made before the item is sited is
				// tried again on the next access.
				if (_componentChangeService == null)
				{
					var site = ReportItem.Site;
					if (site != null)
						_componentChangeService = (IComponentChangeService) site.GetService(typeof(IComponentChangeService));
				}

				return _componentChangeService;
			}
		}

		protected sealed override bool OnItemPaint(PaintEventArgs pe)
		{
			// An empty clip means nothing to paint; returning false reports that no painting was
			// done.
			if (pe.ClipRectangle.Width <= 0 || pe.ClipRectangle.Height <= 0)
				return false;
			// Saving the state lets the clip change below be undone in finally, so it cannot leak
			// into later painting on the same Graphics.
			Drawing2D.GraphicsState gs = pe.Graphics.Save();
			try
			{
				pe.Graphics.SetClip(pe.ClipRectangle, Drawing2D.CombineMode.Intersect);
				pe.Graphics.FillRectangle(Brushes.White, pe.ClipRectangle);
				Rectangle clipRectangle = pe.ClipRectangle;
				// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
				// silver border inside the clip.
				--clipRectangle.Width;
				--clipRectangle.Height;
				pe.Graphics.DrawRectangle(Pens.Silver, clipRectangle);
				Rectangle renderingRectangle = pe.ClipRectangle;
				// The glyph gets a 2-pixel inset on every side; a 100x50 clip at (0,0) becomes
				// 96x46 at (2,2), clear of the border.
				renderingRectangle.Inflate(-2, -2);
				DrawGlyph(pe.Graphics, renderingRectangle);
			}
			finally
			{
				pe.Graphics.Restore(gs);
			}
			return true;
		}

		protected void ScaleToTwipsGraphicsAndBound(Graphics graphics, ref RectangleF bounds)
		{
			// A Point page unit at scale 0.05 makes one graphics unit 1/20 point, i.e. one twip,
			// 1440 per inch.
			graphics.PageUnit = GraphicsUnit.Point;
			graphics.PageScale = 0.05f;
			// Pixel bounds become twips by 1440/DPI; at 96 DPI the factor is 15, so a 100-pixel
			// width becomes 1500.
			float widthScale = 1440.0f / graphics.DpiX;
			float heightScale = 1440.0f / graphics.DpiY;
			bounds.X = bounds.X * widthScale;
			bounds.Y = bounds.Y * heightScale;
			bounds.Width = bounds.Width * widthScale;
			bounds.Height = bounds.Height * heightScale;
			// The bounds pass through ReverseScale while the graphics is scaled by ScalingFactor,
			// and callers draw in the returned bounds under that transform.
			bounds = ConversionService.ReverseScale(bounds);
			float scale = ConversionService.ScalingFactor;
			graphics.ScaleTransform(scale, scale);
		}

		internal static readonly ExpressionInfo EmptyExpression = ExpressionInfo.FromString(null);

		/// <summary>
		/// Compares against the expression built from a null string, the shared marker for an
		/// expression with no content.
		/// </summary>
		internal static bool IsEmptyExpression(ExpressionInfo info) => EmptyExpression.Equals(info);

		protected IExpressionEvaluatorService Evaluator
		{
			get
			{
				if (_evaluator == null)
					_evaluator = GetEvaluatorService(Component);

				return _evaluator;
			}
		}

		static IExpressionEvaluatorService GetEvaluatorService(IComponent comp)
		{
			IExpressionEvaluatorService ses = null;
			if (comp != null)
				if (comp.Site != null)
					ses = comp.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
			return ses;
		}

		/// <summary>
		/// Yields null when no evaluator service is available; the typed helpers below all go
		/// through this method.
		/// </summary>
		protected object EvaluateExpression(ExpressionInfo expression) => Evaluator?.Evaluate(expression);

		protected string EvaluateStringExpression(ExpressionInfo expression)
			=> Convert.ToString(EvaluateExpression(expression), CultureInfo.InvariantCulture);

		protected int EvaluateInt32Expression(ExpressionInfo expression)
			=> Convert.ToInt32(EvaluateStringExpression(expression), CultureInfo.InvariantCulture);

		protected double EvaluateDoubleExpression(ExpressionInfo expression)
		{
			double dbl = 0;
			// Unlike the Int32 and Boolean helpers, an empty result yields 0 here instead of
			// reaching Convert.
			if (EvaluateStringExpression(expression).Length > 0)
				dbl = Convert.ToDouble(EvaluateStringExpression(expression), CultureInfo.InvariantCulture);
			return dbl;
		}

		protected bool EvaluateBooleanExpression(ExpressionInfo expression)
			=> Convert.ToBoolean(EvaluateStringExpression(expression), CultureInfo.InvariantCulture);

		protected Enum EvaluateEnumExpression(ExpressionInfo expression, Enum defaultValue)
		{
			string enumString = EvaluateStringExpression(expression);
			var en = defaultValue;
			Type enType = defaultValue.GetType();
			// Enum.IsDefined with a string matches member names exactly, so any unmatched text
			// keeps defaultValue; for example, "Linear" with a GradientType default is not a
			// match.
			if (Enum.IsDefined(enType, enumString))
				en = (Enum)Enum.Parse(enType, enumString);
			return en;
		}

		internal LineStyle EvaluateDesignLineStyle(LineStyleProperties designLineStyle)
		{
			// The default colour is resolved first and passed as the fallback, so an unparsable
			// LineColor keeps it.
			var color = DesignerHelper.Evaluate<string>(Evaluator, designLineStyle.DefaultLineColor).ToColor(Color.Transparent);
			if (designLineStyle.LineColor != null)
				color = DesignerHelper.Evaluate<string>(Evaluator, designLineStyle.LineColor).ToColor(color);

			string width = EvaluateStringExpression(designLineStyle.DefaultLineWidth);
			// The width is overridden only by a constant expression that parses as a valid Length;
			// e.g. a constant "abc" leaves the default width.
			if (designLineStyle.LineWidth != null && designLineStyle.LineWidth.IsConstant)
			{
				var length = (Length) EvaluateStringExpression(designLineStyle.LineWidth);
				if (length.IsValid)
					width = length.ToString(CultureInfo.InvariantCulture);
			}
			return new LineStyle(color, (Length) width);
		}

		internal FillStyle EvaluateDesignFillStyle(FillStyleProperties designFillStyle)
		{
			var style = (GradientType)EvaluateEnumExpression(designFillStyle.DefaultGradientStyle, GradientType.None);
			// A non-constant gradient style is ignored at design time and the default stays.
			if (designFillStyle.GradientStyle != null && designFillStyle.GradientStyle.IsConstant)
				style = (GradientType)EvaluateEnumExpression(designFillStyle.GradientStyle, style);

			var color = DesignerHelper.Evaluate<string>(Evaluator, designFillStyle.DefaultFillColor).ToColor(Color.Transparent);
			color = DesignerHelper.Evaluate<string>(Evaluator, designFillStyle.FillColor).ToColor(color);

			// A solid fill needs no end colour, so the gradient colours are evaluated only for a
			// real gradient.
			if (style == GradientType.None)
				return new FillStyle(color);

			var endColor = DesignerHelper.Evaluate<string>(Evaluator, designFillStyle.DefaultGradientEndColor).ToColor(Color.Transparent);
			endColor = DesignerHelper.Evaluate<string>(Evaluator, designFillStyle.GradientEndColor).ToColor(endColor);

			return new FillStyle(style, color, endColor);
		}

		internal TextStyle EvaluateDesignTextStyle(TextStyleProperties designTextStyle)
		{
			string fontFamily = EvaluateStringExpression(designTextStyle.DefaultFontFamily);
			if (designTextStyle.FontFamily != null && designTextStyle.FontFamily.IsConstant)
				fontFamily = EvaluateStringExpression(designTextStyle.FontFamily);

			string fontSize = EvaluateStringExpression(designTextStyle.DefaultFontSize);
			// A constant font size is used only when it parses as a valid Length; otherwise the
			// default size string stays.
			if (designTextStyle.FontSize != null && designTextStyle.FontSize.IsConstant)
			{
				var length = (Length) EvaluateStringExpression(designTextStyle.FontSize);
				if (length.IsValid)
					fontSize = EvaluateStringExpression(designTextStyle.FontSize);
			}

			var fontStyle = (FontStyleEx)EvaluateEnumExpression(designTextStyle.DefaultFontStyle, FontStyleEx.Regular);
			if (designTextStyle.FontStyle != null && designTextStyle.FontStyle.IsConstant)
				fontStyle = (FontStyleEx)EvaluateEnumExpression(designTextStyle.FontStyle, fontStyle);

			var color = DesignerHelper.Evaluate<string>(Evaluator, designTextStyle.DefaultFontColor).ToColor(Color.Black);
			string fontColor = DesignerHelper.Evaluate<string>(Evaluator, designTextStyle.FontColor);
			// A null font colour keeps the evaluated default (black when that is unparsable);
			// otherwise the text is trimmed before parsing.
			color = fontColor == null ? color : fontColor.Trim().ToColor(color);

			return new TextStyle(fontFamily, (Length) fontSize, fontStyle, color);
		}

		internal abstract partial class ReportItemBaseUI : IDisposable
		{
			static ReportItemBaseUI()
			{
				ItemTextPadding = new Size(1, 1);
			}

			/// <summary>
			/// Requires a designer whose BehaviorService exists, because the adorner is created on
			/// it and selection events are subscribed at once.
			/// </summary>
			protected ReportItemBaseUI(ReportItemDesignerBase designer)
			{
				if (designer == null)
					throw new ArgumentNullException(nameof(designer));
				if (designer.BehaviorService == null)
					throw new ArgumentException("Behavior service is underfined for the designer", nameof(designer));
				_designer = designer;
				_adorner = new Adorner(designer.BehaviorService);
				AttachEvents();
			}

			protected ReportItemDesignerBase Designer => _designer;

			public Adorner Adorner => _adorner;

			public bool AreAdornersVisible => _designer.BehaviorService.Adorners.Contains(Adorner);

			public void AddDataAdorner()
			{
				if (_designer.BehaviorService.Adorners.Contains(Adorner))
					return;
				// Inserting at index 0 puts this adorner first in the list; the Contains check
				// above makes repeated calls harmless.
				_designer.BehaviorService.Adorners.Insert(0, Adorner);
				InvalidateChart();
			}

			public void RemoveDataAdorner()
			{
				if (!_designer.BehaviorService.Adorners.Contains(Adorner))
					return;
				// The subclass hook runs while the adorner is still attached, before it is removed
				// and the area repainted.
				OnRemoveDataAdorner();
				_designer.BehaviorService.Adorners.Remove(Adorner);
				InvalidateChart();
			}

			public void InvalidateChart()
			{
				Rectangle rect = ControlGlyph.Bounds;
				// The item's own bounds grow by twice the selection frame, and each adorner glyph
				// by one frame, so frame edges are repainted too.
				rect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
				var region = new Region(rect);
				foreach (Glyph glyf in _adorner.Glyphs)
				{
					rect = glyf.Bounds;
					rect.Inflate(ControlBodyGlyph.SelectionFrameSize);
					region.Union(rect);
				}

				_designer.BehaviorService.Invalidate(region);
			}

			CoreNotificationService NotificationService
			{
				get
				{
					if (notificationService == null)
					{
						// Returns null without caching when there is no designer or component, so
						// the lookup is tried again later.
						if (_designer == null || _designer.Component == null)
							return null;
						notificationService = _designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
					}
					return notificationService;
				}
			}

			void AttachEvents()
			{
				if (NotificationService != null)
				{
					NotificationService.SelectionChanged += SelectionChangedCallback;
				}
			}

			void DetachEvents()
			{
				if (NotificationService != null)
				{
					NotificationService.SelectionChanged -= SelectionChangedCallback;
				}
			}

			bool GetSelectionStatus(out bool isPrimarySelection)
			{
				var selectService = _designer.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
				isPrimarySelection = false;
				if (selectService == null)
					return false;

				isPrimarySelection = selectService.LogicalSelection == _designer.Component;
				return selectService.GetComponentSelected(_designer.Component);
			}

			void SelectionChangedCallback(object sender, EventArgs e)
			{
				//Selection changed event is fired when the selection is done
				bool isPrimary;
				// A deselected item drops its adorner, and a primary selection adds it; a selected
				// but non-primary item keeps whatever state it has.
				bool selected = GetSelectionStatus(out isPrimary);
				if (!selected)
				{
					RemoveDataAdorner();
				}
				else if (isPrimary)
				{
					AddDataAdorner();
				}
			}

			internal int DataAdornerHeight
			{
				get
				{
					// Zero marks the height as not yet computed; e.g. a font Height of 16 gives
					// 16*3/2+4+4 = 32.
					if (adornerHeight == 0)
						adornerHeight = AdornerFont.Height * 3 / 2	// height for BIDS chart data fields
							+ 4										// padding for data fields
							+ 4;									// height for border frame
					return adornerHeight;
				}
			}

			/// <summary>
			/// The brushes, pens, font and formats below are created on first use and disposed in
			/// Dispose(bool).
			/// </summary>
			protected Brush AdornerBackgroundBrush => backgroundBrush ?? (backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window)));

			protected Brush AdornerForegroundBrush => foregroundBrush ?? (foregroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control)));

			protected Brush AdornerTextBrush => textBrush ?? (textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDarkDark)));

			protected Brush AdornerItemTextBrush => itemTextBrush ?? (itemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText)));

			protected Font AdornerFont => font ?? (font = new Font("Tahoma", 10.0f));

			protected Pen AdornerBorderPen => borderPen ?? (borderPen = new Pen(AdornerForegroundBrush, 4.0f));

			protected Pen SelectedAdornerPen => selectedAdornerPen ?? (selectedAdornerPen = new Pen(Brushes.DarkBlue, 2.0f));

			protected StringFormat TextFormat
			{
				get
				{
					if (textFormat == null)
					{
						textFormat = (StringFormat)StringFormat.GenericDefault.Clone();
						textFormat.Trimming = StringTrimming.EllipsisCharacter;
						textFormat.LineAlignment = StringAlignment.Center;
						textFormat.Alignment = StringAlignment.Center;
					}

					return textFormat;
				}
			}

			protected StringFormat HorizontalTextFormat
			{
				get
				{
					if (horizonatlTextFormat == null)
					{
						horizonatlTextFormat = (StringFormat)StringFormat.GenericDefault.Clone();
						horizonatlTextFormat.Trimming = StringTrimming.EllipsisCharacter;
						horizonatlTextFormat.LineAlignment = StringAlignment.Center;
						horizonatlTextFormat.Alignment = StringAlignment.Center;
						// Same as TextFormat except that NoClip is set, which is the format used
						// when measuring.
						horizonatlTextFormat.FormatFlags = StringFormatFlags.NoClip;
					}

					return horizonatlTextFormat;
				}
			}

			protected int MeasureStringsHorizontally(out int[] widths, params string[] strings)
			{
				widths = new int[0];

				if (strings == null || strings.Length == 0)
					return 0;

				widths = new int[strings.Length];
				int totalWidth = 0;
				// The adorner window's Graphics is shared, so its state is saved and restored
				// around the PageUnit change.
				Graphics g = _designer.BehaviorService.AdornerWindowGraphics;
				var gs = g.Save();
				try
				{
					g.PageUnit = GraphicsUnit.Pixel;

					for (int i = 0; i < strings.Length; ++i)
					{
						// Each width includes ItemTextPadding on both sides, 2 pixels in total
						// with the 1-pixel padding.
						widths[i] = MeasureStringHorizontally(g, strings[i]) + (ItemTextPadding.Width * 2);
						totalWidth += widths[i];
					}
				}
				finally
				{
					g.Restore(gs);
				}

				return totalWidth;
			}

			protected int MeasureStringHorizontally(Graphics g, string str)
			{
				if (str == null || g == null)
					return 0;
				return (int)Math.Ceiling(g.MeasureString(str, AdornerFont, new PointF(), HorizontalTextFormat).Width);
			}

			protected int[] GetItemWidths(int maxWidth, params string[] names)
			{
				int totalWidth = MeasureStringsHorizontally(out int[] widths, names);
				// The natural widths are kept unless they plus one pixel per gap and 2 more reach
				// maxWidth.
				if (totalWidth + ((names.Length - 1) + 2) >= maxWidth)
				{
					// Every item then gets the same width; e.g. maxWidth 100 with 3 names gives
					// (100-2-2)/4 = 24. A result of 0 becomes 2.
					widths[0] = (maxWidth - (names.Length - 1) - 2) / (names.Length + 1);
					if (widths[0] == 0)
						widths[0] = 2;

					for (int i = 1; i < widths.Length; ++i)
					{
						widths[i] = widths[0];
					}
				}

				return widths;
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			[SuppressMessage(
				"Microsoft.Design",
				"CA1063:ImplementIDisposableCorrectly",
				Justification = "The current implementation is correct. The previous warning suppression existed in BIDS, but it seems that it's not effective in .NET Core")]
			protected virtual void Dispose(bool disposing)
			{
				// The flag makes repeated Dispose calls a no-op.
				if (isDisposed)
					return;
				if (disposing)
				{
					// The adorner is removed and events detached before the GDI objects are freed,
					// so no further painting or callbacks use them.
					if (_designer != null)
						_designer.BehaviorService.Adorners.Remove(Adorner);
					DetachEvents();

					if (font != null)
					{
						font.Dispose();
						font = null;
					}
					if (backgroundBrush != null)
					{
						backgroundBrush.Dispose();
						backgroundBrush = null;
					}
					if (foregroundBrush != null)
					{
						foregroundBrush.Dispose();
						foregroundBrush = null;
					}
					if (borderPen != null)
					{
						borderPen.Dispose();
						borderPen = null;
					}
					if (textBrush != null)
					{
						textBrush.Dispose();
						textBrush = null;
					}
					if (itemTextBrush != null)
					{
						itemTextBrush.Dispose();
						itemTextBrush = null;
					}
					if (selectedAdornerPen != null)
					{
						selectedAdornerPen.Dispose();
						selectedAdornerPen = null;
					}
					if (textFormat != null)
					{
						textFormat.Dispose();
						textFormat = null;
					}
					if (horizonatlTextFormat != null)
					{
						horizonatlTextFormat.Dispose();
						horizonatlTextFormat = null;
					}
				}
				isDisposed = true;
			}
		}
	}
}

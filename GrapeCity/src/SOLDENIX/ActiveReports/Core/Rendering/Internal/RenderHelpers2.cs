/*
 * Renders report layout areas onto an IDrawingCanvas: background fills and images, the four
 * borders, and text, with lengths in twips. RenderFrame drives the frame path. DrawBackground
 * clips to the area, fills it with a solid or gradient brush from CreateBrush and tiles a
 * background image through FillBackground and DrawRepeating. DrawBorders then builds a BorderSpec
 * per side and sends each through DrawBorderClipped to DrawBorder, which chooses endpoints, pens
 * and shaded colours and draws straight runs and corner arcs with DrawBorderLine. DrawTextArea
 * lays text into the area's padded rectangle, using the alignment, string-format, measuring and
 * rotation helpers further down, or hands it to a delayed-content renderer. Where the code here
 * clips or transforms the canvas itself, it does so between PushState and PopState.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Converters = GrapeCity.ActiveReports.Rendering.Tools.Converters;
	using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
	/// <summary>
	/// Contains some commonly reused drawing functions.
	/// </summary>
	internal static partial class RenderHelpers2
	{
		#region Nested types
		/// <summary>
		/// GetGradientType matches these names against the style's BackgroundGradientType text
		/// without regard to case, so renaming a member changes which style strings are recognised.
		/// None is also what any unrecognised name yields.
		/// </summary>
		private enum GradientType
		{
			None,
			LeftRight,
			TopBottom,
			Center,
			DiagonalLeft,
			DiagonalRight,
			HorizontalCenter,
			VerticalCenter,
		}

		/// <summary>
		/// Derives two point pairs from a border line's start and end: for the inner pair,
		/// DrawBorderLine uses each point as the corner of an arc's bounding box; the outer pair
		/// gives the straight segment between the corner arcs.
		/// </summary>
		private delegate void EndpointCalculator(PointF start, PointF end, out PointF fromResult, out PointF toResult);
		#endregion

		#region Constants
		public static readonly Color DefaultBackgroundColor = Color.Transparent;
		/// <summary>
		/// Toggle image size and offsets in twips; the negative left offset places the image
		/// slightly before the area's left edge.
		/// </summary>
		public static readonly float ToggleImageWidth = 135; //twips
		public static readonly float ToggleImageHeight = 135; //twips
		public static readonly float ToggleImageTopOffset = 60; //twips
		public static readonly float ToggleImageLeftOffset = -30; //twips
		/// <summary>
		/// SortingImageTextSpacing is the gap ComputeSortingImageOrigin keeps between the measured
		/// title and the sort image.
		/// </summary>
		public static readonly float SortingImageWidth = 240; //twips
		public static readonly float SortingImageHeight = 240; //twips
		public static readonly float SortingImageTextSpacing = 40; //twips
		/// <summary>
		/// Border widths in twips above this threshold take the outer-rectangle extents in
		/// DrawBorder, get the split Double lines and second-colour band, and become candidates for
		/// wedge clipping in DrawBorderClipped.
		/// </summary>
		private const int SmallestPenWidth = 5;
		/// <summary>
		/// GetCheckBoxPadding reserves CheckSizeTwips plus CheckSpacingTwips (216 twips together)
		/// plus the border width on the side where the check box sits.
		/// </summary>
		internal const float CheckSizeTwips = 180f;
		private const float CheckSpacingTwips = 36f;
        #endregion Constants

        #region Private nested classes
        /// <summary>
        /// Converts one RGB colour to hue, saturation and luminance once, scales the luminance, and
        /// converts back to RGB. The alpha channel of the input is not kept: DarkenColor builds an
        /// opaque colour.
        /// </summary>
        private sealed class ColorDarkener
		{
			private byte R;
			private byte G;
			private byte B;
			/// <summary>
			/// Hue is in degrees from 0 up to 360; luminance and saturation are fractions from 0 to
			/// 1.
			/// </summary>
			private float hue;
			private float luminance;
			private float saturation;

			public ColorDarkener( Color c )
			{
				R = c.R;
				G = c.G;
				B = c.B;
				ComputeHSL();
			}

			public Color DarkenColor( float factor )
			{
				// The stored luminance is overwritten, so calls compound: two calls with 0.5 leave
				// a quarter of the original luminance. ComputeRGB also overwrites R, G and B.
				this.luminance *= factor;

				ComputeRGB();

				Color res = Color.FromArgb( R, G, B );
				return res;
			}

			private void ComputeHSL()
			{
				// M holds the smallest component and m the largest. Example (200,100,50): M=50,
				// m=200, C=150, n=250, so luminance=250/510≈0.49.
				byte M = Math.Min( R, Math.Min( G, B ) );
				byte m = Math.Max( R, Math.Max( G, B ) );
				float C = m - M;
				float n = m + M;

				// (max+min)/510 is the midpoint of the extremes scaled from 0–255 to 0–1.
				luminance = n / ( 510f );

				// Equal components mean a grey: hue and saturation are zero, and the early return
				// also keeps C=0 out of the divisions below.
				if ( m == M )
				{
					saturation = 0;
					hue = 0;
					return;
				}

				// How far each component is from the maximum, as a fraction of the chroma C; the
				// maximum component gets 0.
				float Rd = ( m - R ) / C;
				float Gd = ( m - G ) / C;
				float Bd = ( m - B ) / C;

				// The saturation divisor depends on whether luminance is in the dark or light
				// half. In the example, luminance 0.49 gives 150/250 = 0.6.
				saturation = ( ( luminance <= 0.5f ) ?
					C / ( n ) :
					C / ( 510 - n ) );

				// Picks the hue sector from the largest component. When two components tie for the
				// maximum, the later test wins. Example with red largest: Gd=0.667, Bd=1, so
				// hue=60*(6+1-0.667)=380.
				if ( R == m )
					hue = 60 * ( 6 + Bd - Gd );
				if ( G == m )
					hue = 60 * ( 2 + Rd - Bd );
				if ( B == m )
					hue = 60 * ( 4 + Gd - Rd );

				// The red case spans 300 to 420 degrees, so one subtraction folds it back; in the
				// example 380 becomes 20.
				if ( hue > 360 )
					hue -= 360;
			}

			private void ComputeRGB()
			{
				// Zero saturation maps luminance straight to a grey level, with all three channels
				// equal.
				if ( saturation == 0 )
				{
					R = (byte)( luminance * 255 );
					G = R;
					B = R;
					return;
				}

				float lp;

				// lp is the upper bound and lp2 the lower bound of the channel range for this
				// luminance and saturation. ComputeComponentRGB interpolates each channel between
				// them.
				if ( luminance <= 0.5f )
					lp = luminance + ( luminance * saturation );
				else
					lp = luminance + saturation - ( luminance * saturation );

				float lp2 = 2 * luminance - lp;

				// Red, green and blue are sampled 120 degrees apart on the hue circle.
				R = ComputeComponentRGB( lp2, lp, hue + 120 );
				G = ComputeComponentRGB( lp2, lp, hue );
				B = ComputeComponentRGB( lp2, lp, hue - 120 );
			}

			private static byte ComputeComponentRGB( float lp2, float lp, float cc )
			{
				// One wrap brings the shifted hue back into 0–360, which is enough because hue
				// itself is within 0–360 and shifts are ±120.
				if ( cc > 360 )
					cc -= 360;
				else if ( cc < 0 )
					cc += 360;

				// Piecewise ramp: rising over 0–60 degrees, at lp over 60–180, falling over
				// 180–240, and left at lp2 from 240 on. Example: cc=20 gives lp2+(lp-lp2)/3.
				if ( cc < 60 )
					lp2 = lp2 + ( ( lp - lp2 ) * cc / 60 );
				else if ( cc < 180 )
					lp2 = lp;
				else if ( cc < 240 )
					lp2 = lp2 + ( ( lp - lp2 ) * ( 240 - cc ) / 60 );
				// The cast truncates rather than rounds, so a channel can come back one step lower
				// than the exact value.
				return (byte)( lp2 * 255 );
			}
		}

        #endregion Private nested classes

        /// <summary>
        /// Same as the full overload with an opacity of 0, passed to ApplyTransparency for both
        /// colours.
        /// </summary>
        public static BrushEx CreateBrush(this IDrawingCanvas device, IStyle style, RectangleF rect, out bool beInterestedInDrawing )
		{
			return CreateBrush( device, style, rect, 0, out beInterestedInDrawing );
		}

		/// <summary>
		/// Builds the brush and discards the flag saying whether the fill would be visible.
		/// </summary>
		public static BrushEx CreateBrush(this IDrawingCanvas device, IStyle style, RectangleF rect, double opacityPercent )
		{
			bool beInterestedInDrawing;
			return CreateBrush( device, style, rect, opacityPercent, out beInterestedInDrawing );
		}
		
		/// <summary>
		/// Maps the style's gradient type to a solid, linear or radial brush spanning rect, with
		/// start and end colours from the style. The caller owns the returned brush and must
		/// dispose it, as DrawBackground does with using.
		/// </summary>
		public static BrushEx CreateBrush(this IDrawingCanvas device, IStyle style, RectangleF rect, double opacityPercent, out bool beInterestedInDrawing )
		{
			GradientType gradientType = GetGradientType( style );
			RectangleF _rect = new RectangleF( rect.X, rect.Y, rect.Width, rect.Height );

			BrushEx edgeBrush;

			//Apply Blend Mask in case of gradient
			BlendEx blend = null;
			// Only the two centre gradients get a blend: factors 0,1,0 at positions 0, 0.5 and 1
			// make the brush reach the end colour at the middle and return to the start colour at
			// both edges.
			if ( gradientType == GradientType.HorizontalCenter || gradientType == GradientType.VerticalCenter )
			{
				blend = new BlendEx();
				blend.Positions = new float[] { 0f, 0.5f, 1.0f };
				blend.Factors = new float[] { 0f, 1.0f, 0f };
			}

			Color cBack = style.BackgroundColor.ToColor().ApplyTransparency( opacityPercent );
			Color cBack2 = style.BackgroundGradientEndColor.ToColor().ApplyTransparency( opacityPercent );
			// The fill is worth drawing when the start colour is not transparent, or when a
			// gradient is in use and its end colour is not transparent. A transparent start with
			// no gradient gives false.
			beInterestedInDrawing = ( !cBack.IsTransparent() || ( gradientType != GradientType.None && !cBack2.IsTransparent() ) );

			// Linear directions: LeftRight runs along the top edge, TopBottom down the left edge,
			// DiagonalLeft from top-left to bottom-right, and DiagonalRight from top-right to
			// bottom-left.
			switch ( gradientType )
			{
				case GradientType.LeftRight:
					edgeBrush = device.CreateLinearGradientBrush( new PointF( _rect.Left, _rect.Top ), new PointF( _rect.Right, _rect.Top ), cBack, cBack2, (BlendEx)null );
					break;
				case GradientType.TopBottom:
					edgeBrush = device.CreateLinearGradientBrush( new PointF( _rect.Left, _rect.Top ), new PointF( _rect.Left, _rect.Bottom ), cBack, cBack2, (BlendEx)null );
					break;
				case GradientType.Center:
					// Inflating each side by (√2−1)/2 of the size makes the ellipse √2 times the
					// rectangle, so it passes through the corners. Example: 1000×600 becomes about
					// 1414×849, centred on the same point.
					const float ellipsisAmendFactor = 1.0f / 2 * ( float )( 1.4142135623730950370748238907506 - 1 );
					RectangleF circle = RectangleF.Inflate( _rect, _rect.Width * ellipsisAmendFactor, _rect.Height * ellipsisAmendFactor );
					PointF gradientPointInner = new PointF( circle.X + circle.Width / 2, circle.Y + circle.Height / 2 );
					
					edgeBrush = device.CreateRadialGradientBrush( gradientPointInner, circle.Width / 2, circle.Height / 2, cBack, cBack2 );
					break;
				case GradientType.DiagonalLeft:
					edgeBrush = device.CreateLinearGradientBrush( new PointF( _rect.Left, _rect.Top ), new PointF( _rect.Right, _rect.Bottom ), cBack, cBack2, (BlendEx)null );
					break;
				case GradientType.DiagonalRight:
					edgeBrush = device.CreateLinearGradientBrush( new PointF( _rect.Right, _rect.Top ), new PointF( _rect.Left, _rect.Bottom ), cBack, cBack2, (BlendEx)null );
					break;
				case GradientType.HorizontalCenter:
					// HorizontalCenter runs top to bottom, so its middle band is horizontal.
					// VerticalCenter runs left to right, giving a vertical middle band.
					edgeBrush = device.CreateLinearGradientBrush( new PointF( _rect.Left, _rect.Top ), new PointF( _rect.Left, _rect.Bottom ), cBack, cBack2, blend );
					break;
				case GradientType.VerticalCenter:
					edgeBrush = device.CreateLinearGradientBrush( new PointF( _rect.Left, _rect.Top ), new PointF( _rect.Right, _rect.Top ), cBack, cBack2, blend );
					break;
				default:
					// None, and any unparsed type, gives a solid brush in the start colour; the
					// gradient end colour is ignored.
					edgeBrush = device.CreateSolidBrush( cBack );
					break;
			}
			return edgeBrush;
		}


		/// <summary>
		/// True only when the target device supports interactive sorting and toggling, the area is
		/// the first fragment both horizontally and vertically, and its report item is an
		/// IToggleController whose IsToggle is set. Without a target device, the result is false.
		/// </summary>
		internal static bool IsToggleInteractive(GraphicsRenderContext context, ILayoutArea layoutArea)
		{
			if ( context.TargetDevice == null )
				return false;

			DeviceCapabilities deviceCaps = context.TargetDevice[ Features.FeatureInteractiveSortingToggling ];
			if ( !deviceCaps.Supported )
				return false;
			if ( !layoutArea.IsFirstHorizontally || !layoutArea.IsFirstVertically )
				return false;
			else
			{
				IToggleController toggleController = layoutArea.ReportItem as IToggleController;
				return ( toggleController != null ) && toggleController.IsToggle;
			}
		}

		/// <summary>
		/// Same device and first-fragment checks as IsToggleInteractive, but requires an
		/// ISortingController that reports CanSort.
		/// </summary>
		internal static bool IsSortingInteractive( GraphicsRenderContext context, ILayoutArea layoutArea )
		{
			if ( context.TargetDevice == null )
				return false;

			DeviceCapabilities deviceCaps = context.TargetDevice[ Features.FeatureInteractiveSortingToggling ];
			if ( !deviceCaps.Supported )
				return false;

			if ( !layoutArea.IsFirstHorizontally || !layoutArea.IsFirstVertically )
				return false;

			ISortingController sortingController = layoutArea.ReportItem as ISortingController;
			return ( sortingController != null ) && sortingController.CanSort;
		}
				
		/// <summary>
		/// Evaluates background color of a style.
		/// </summary>
		/// <param name="style">Style to evaluate.</param>
		/// <returns>Color of the area.</returns>
		static Color getColorFromStyle( IStyle style )
		{
			if ( style != null )
				return style.BackgroundColor.ToColor();

			return Color.Transparent;
		}

		/// <summary>
		/// Evaluates background gradient end color of a style.
		/// </summary>
		/// <param name="style">Style to evaluate.</param>
		/// <returns>Color of the area.</returns>
		static Color getColorEndFromStyle( IStyle style )
		{
			if ( style != null )
				return style.BackgroundGradientEndColor.ToColor();

			return Color.Transparent;
		}
				
		/// <summary>
		/// Evaluates the foreground color of a style.
		/// </summary>
		/// <param name="style">Style to evaluate.</param>
		/// <returns>Color of the area.</returns>
		static Color getStyleColor( IStyle style )
		{
			if ( style != null )
				return style.Color.ToColor( Color.Black );

			return Color.Black;
		}

		/// <summary>
		/// Parses the style's gradient name without regard to case. An ArgumentException from
		/// Enum.Parse for an unknown name is turned into None.
		/// </summary>
		private static GradientType GetGradientType( IStyle style )
		{
			try
			{
				return (GradientType)Enum.Parse( typeof( GradientType ), style.BackgroundGradientType, true );
			}
			catch ( ArgumentException )
			{
				return GradientType.None;
			}
		}
		
		/// <summary>
		/// Delegates to StyleParser.ParseDashStyle; the null result is passed back as it comes.
		/// </summary>
		public static PenStyleEx? DashStyleFromString( string s )
		{
			return StyleParser.ParseDashStyle( s );
		}

		/// <summary>
		/// Fills the area's background and then draws its background image, inside the area's clip
		/// path when there is one. It returns that clip path, which RenderFrame hands on to its
		/// caller.
		/// </summary>
		static PathEx DrawBackground( IDrawingCanvas device, ITextMetricsProvider tmp, ILayoutArea layoutArea, IStyle style, RectangleF rect)
		{
			// find out the effective clip region. 
			PathEx clipPath = LayoutAreaExtensions2.GetClipPath( layoutArea, rect );
			// If some path is really clipped, save original clip region then clip.
			if ( clipPath != null )
			{
				// The state is saved before narrowing the clip, so the PopState at the end
				// restores the caller's clip exactly; the two calls are only made when clipPath is
				// not null.
				device.PushState();
				device.IntersectClip( clipPath );
			}

			#region Background-Image

			bool beInterestedInDrawing;
			// The brush is disposed at the end of the using block whether or not anything was
			// filled.
			using ( var backgroundBrush = device.CreateBrush( style, rect, out beInterestedInDrawing ) )
			{
				if ( beInterestedInDrawing )
				{
					device.FillRectangle( backgroundBrush, rect );
				}
			}

			// The image test reads the area's own style through GetStyle, not the style argument
			// used for the fill.
			if ( StyleExtensions.HasBackgroundImage( layoutArea.GetStyle() ) )
			{
				// NoRepeat applies only when the area has no style; otherwise a missing or
				// unparsed BackgroundRepeat falls back to Repeat.
				BackgroundRepeatOption repeat = BackgroundRepeatOption.NoRepeat;
				IStyle ss = layoutArea.GetStyle();
				if ( ss != null )
				{
					repeat = StyleParser.ParseBackgroundRepeat( ss.BackgroundRepeat, BackgroundRepeatOption.Repeat );
				}

				// The resource locator comes from the report item, then from the section's report,
				// and finally from a new DefaultResourceLocator, so resLocator is never null
				// below.
				ResourceLocator resLocator = layoutArea.ReportItem?.GetService( typeof( ResourceLocator ) ) as ResourceLocator;
				if ( resLocator == null )
					resLocator = ( layoutArea as ILayoutSection )?.Report.GetService( typeof( ResourceLocator ) ) as ResourceLocator;

				if ( resLocator == null )
					resLocator = new DefaultResourceLocator();

				// A data visualizer is rendered over the area's full bounds from its
				// BackgroundImageValue, instead of being tiled as an image.
				if ( DataVisualizerRenderer.IsDataVisualizer( layoutArea ) )
				{
					DataVisualizerRenderer.Render(
						( DataVisualizerInfo )layoutArea.GetStyle().BackgroundImageValue,
						device,
						new RectangleF( layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height ),
						resLocator,
						repeat );
				}
				else
				{
					// Looked up in the same item-then-report order as the resource locator, but
					// with no default; without the service, or when it gives no stream, no image
					// is drawn.
					var imageLocatorService = layoutArea.ReportItem?.GetService( typeof( IImageLocatorService ) ) as IImageLocatorService
					                          ?? ( layoutArea as ILayoutSection )?.Report.GetService( typeof( IImageLocatorService ) ) as IImageLocatorService;

					if ( imageLocatorService != null )
					{
						var imageInfo = imageLocatorService.GetImageData( layoutArea, false );
						if ( imageInfo != null && imageInfo.Stream != null )
						{
							GetAreaSize( layoutArea, out float width, out float height );

							var bgImageBounds = new RectangleF(
								layoutArea.Left,
								layoutArea.Top,
								width,
								height );

							FillBackground(
								imageInfo,
								device,
								bgImageBounds,
								repeat,
								tmp,
								resLocator );
						}
					}
				}
			}
			#endregion Background-Image
			// Restore original clip
			if ( clipPath != null )
				device.PopState();
			// The clip has already been popped here; the returned path is only information for the
			// caller.
			return clipPath;
		}

		/// <summary>
		/// Draws the area's background and image, then its borders, so borders paint over the fill.
		/// It returns the background clip path, or null when neither part is requested, the area is
		/// null, or no clip applied.
		/// </summary>
		public static PathEx RenderFrame(GraphicsRenderContext context, ILayoutArea layoutArea, bool renderBackgroundPlusImage, bool renderBorders)
		{
			if (!renderBackgroundPlusImage && !renderBorders)
				return null;
			if (layoutArea == null)
				return null;
			var style = layoutArea.GetStyle();

			float width, height;
			GetAreaSize(layoutArea, out width, out height);

			// The rectangle is in the same coordinates as the area's Left and Top, sized by
			// GetAreaSize.
			var rect = new RectangleF( layoutArea.Left, layoutArea.Top, width, height );

			PathEx clipPath = null;
			if ( renderBackgroundPlusImage )
				clipPath = DrawBackground( context.Canvas, context.MetricsProvider, layoutArea, style, rect );
			if ( renderBorders )
				DrawBorders( context.Canvas, layoutArea, style, rect );
			return clipPath;
		}

		
		/// <summary>
		/// Written from RenderFrame's call (declared nowhere): draws an area's four borders as its style
		/// gives them (GetBorderSpec). The pens run along the area rectangle inset by half of each
		/// border's width; each border is clipped to its mitred wedge between the outer rectangle and the
		/// rectangle inset by the full widths where its neighbours differ (DrawBorderClipped). Four equal
		/// borders without rounding are drawn as one rectangle.
		/// </summary>
		private static void DrawBorders( IDrawingCanvas device, ILayoutArea layoutArea, IStyle style, RectangleF rect )
		{
			// One spec per side in the order Left, Top, Right, Bottom. Each side's style string is
			// parsed with the style's default border style as fallback.
			var borders = new[] { BorderType.Left, BorderType.Top, BorderType.Right, BorderType.Bottom }
				.Select( t => GetBorderSpec( t, StyleParser.ParseBorderStyle( style.GetBorderStyle( t, style.GetDefaultBorderStyle() ) ), style, layoutArea ) )
				.ToArray();
			float w( BorderType t ) => borders.First( b => b.Position == t ).Width;
			var areaRect = RectangleF.FromLTRB( rect.Left + w( BorderType.Left ) / 2, rect.Top + w( BorderType.Top ) / 2, rect.Right - w( BorderType.Right ) / 2, rect.Bottom - w( BorderType.Bottom ) / 2 );
			var displayRect = RectangleF.FromLTRB( rect.Left + w( BorderType.Left ), rect.Top + w( BorderType.Top ), rect.Right - w( BorderType.Right ), rect.Bottom - w( BorderType.Bottom ) );
			// Sides with style None or zero width are dropped entirely, including from the list
			// each remaining border checks for cuts.
			var drawn = borders.Where( b => b.Style != BorderDrawingStyle.None && b.Width > 0 ).ToArray();
			if ( drawn.Length == 4 && drawn.All( b => b.Equals( drawn[0] ) && b.Radius.IsEmpty ) )
			{
				DrawBorderRectangle( device, drawn[0].Width, drawn[0].Style, drawn[0].Color, areaRect );
				return;
			}
			// Each border gets the outer rect as clientRect. The drawn list it receives includes
			// the border itself.
			foreach ( var border in drawn )
				DrawBorderClipped( device, border, areaRect, rect, displayRect, drawn, false );
		}

		/// <summary>
		/// A null area yields zero width and height and returns false; otherwise it returns the
		/// area's own Width and Height and true.
		/// </summary>
		internal static bool GetAreaSize(ILayoutArea layoutArea, out float width, out float height)
		{
			if (layoutArea == null)
			{
				width = height = 0f;
				return false;
			}
			width = layoutArea.Width;
			height = layoutArea.Height;
			return true;
		}

		/// <summary>
		/// Tiles the image at its native size over the bounds according to imageRepeat. It returns
		/// without drawing when the info, its stream or the created image is null.
		/// </summary>
		public static void FillBackground( ImageInfo imageInfo, IDrawingCanvas device, RectangleF originalBorderBounds, BackgroundRepeatOption imageRepeat, ITextMetricsProvider tmp = null, ResourceLocator resLocator = null )
		{
			if ( imageInfo == null || imageInfo.Stream == null )
				return;

			var borderBounds = new RectangleF(
				originalBorderBounds.Left,
				originalBorderBounds.Top,
				originalBorderBounds.Width,
				originalBorderBounds.Height );

			// The image is created once and reused for every tile. The finally block disposes it
			// even if drawing throws.
			var originalImage = device.CreateImage( imageInfo );
			try
			{
				if ( originalImage == null )
					return;

				var imageSize = originalImage.Size;

				DrawRepeating(
					device,
					imageRepeat,
					imageSize,
					borderBounds,
					( x, y ) =>
					{
						// Each tile is drawn at the image's own size, with opacity 100, at the
						// position DrawRepeating supplies.
						device.DrawImage(
							originalImage,
							x,
							y,
							imageSize.Width,
							imageSize.Height,
							100 );
					} );
			}
			finally
			{
				originalImage?.Dispose();
			}
		}

		/// <summary>
		/// Lays tiles row by row from the top-left of destSize. Tiles that fit whole are drawn
		/// directly; tiles crossing the right or bottom edge are drawn under a clip cut to the
		/// remaining space.
		/// </summary>
		private static void DrawRepeating(
			IDrawingCanvas device,
			BackgroundRepeatOption imageRepeat,
			SizeF imageSize,
			RectangleF destSize,
			Action<float, float> imgDrawer )
		{
			float rimh = imageSize.Height;
			float rimw = imageSize.Width;
			int rownum = GetNumberOfRows( imageRepeat, destSize.Height, rimh );
			int colnum = GetNumberOfColumns( imageRepeat, destSize.Width, rimw );

			for ( int j = 0; j < rownum; j++ )
			{
				for ( int i = 0; i < colnum; i++ )
				{
					// Tile i, j starts i image widths right and j image heights below the
					// destination's top-left.
					float left = destSize.Left + i * rimw;
					float top = destSize.Top + j * rimh;
					// wdiff and hdiff are the space left past this tile's right and bottom edges;
					// a negative value means the tile overflows.
					float wdiff = destSize.Width + destSize.Left - ( left + rimw );
					float hdiff = destSize.Height + destSize.Top - ( top + rimh );

					if ( wdiff >= 0 && hdiff >= 0 )
						imgDrawer.Invoke( left, top );
					else
					{
						// Example: area width 1000, image width 300, fourth column: left=900,
						// wdiff=1000-1200=-200, so the clip width is 100.
						float realw = wdiff >= 0 ? rimw : rimw + wdiff;
						float realh = hdiff >= 0 ? rimh : rimh + hdiff;

						// The clip is pushed and popped around the partial tile so it does not
						// narrow later tiles.
						device.PushState();

						device.IntersectClip( new RectangleF( left, top, realw, realh ) );

						imgDrawer.Invoke( left, top );
						device.PopState();
					}
				}
			}
		}

		/// <summary>
		/// With Repeat or RepeatX this is the ceiling of areaWidth/imageWidth, so a partial last
		/// column counts: 1000/300 gives 3, and 3×300&lt;1000 raises it to 4. Any other option
		/// gives one column.
		/// </summary>
		public static int GetNumberOfColumns( BackgroundRepeatOption repeatOption, float areaWidth, float imageWidth )
		{
			int columnNumber;
			
			if ( repeatOption == BackgroundRepeatOption.Repeat || repeatOption == BackgroundRepeatOption.RepeatX )
			{
				columnNumber = ( int ) ( areaWidth / imageWidth );
				if ( columnNumber * imageWidth < areaWidth )
					columnNumber++;
			}
			else
				columnNumber = 1;

			return columnNumber;
		}

		/// <summary>
		/// Same rounding-up rule as GetNumberOfColumns, applied to height for Repeat or RepeatY;
		/// other options give one row.
		/// </summary>
		public static int GetNumberOfRows( BackgroundRepeatOption repeatOption, float areaHeigth, float imageHeight )
		{
			int rowNumber;

			if ( repeatOption == BackgroundRepeatOption.Repeat || repeatOption == BackgroundRepeatOption.RepeatY )
			{
				rowNumber = ( int ) ( areaHeigth / imageHeight );
				if ( rowNumber * imageHeight < areaHeigth )
					rowNumber++;
			}
			else
				rowNumber = 1;
			
			return rowNumber;
		}

		/// <summary>
		/// Shortcut to the full overload with square caps at both ends.
		/// </summary>
		public static void DrawLine( IDrawingCanvas device, float width, Color color, PenStyleEx penStyle, PenAlignment alignment, PointF p1, PointF p2 )
		{
			DrawLine( device, width, color, penStyle, p1, p2, alignment, LineCap.Square, LineCap.Square );
		}

		/// <summary>
		/// Draws lines with the specified position and style.
		/// </summary>
		/// <param name="device">Graphic object to draw on.</param>
		/// <param name="width">Width of the line to draw.</param>
		/// <param name="color">Color of the line to draw.</param>
		/// <param name="penStyle">Dash style of the line to draw.</param>
		/// <param name="startCap">Dash cap for start line.</param>
		/// <param name="endCap">Dash cap for end line.</param>
		/// <param name="p1">Coordinates of the start point of the line.</param>
		/// <param name="p2">Coordinates of the end point of the line.</param>
		public static void DrawLine( IDrawingCanvas device, float width, Color color, PenStyleEx penStyle, PointF p1, PointF p2, PenAlignment alignment, LineCap startCap, LineCap endCap )
		{
			// The pen is created per call and disposed after the single line is drawn.
			using ( var pen = device.CreatePen( color, width ) )
			{
				pen.DashStyle = penStyle;
				pen.Alignment = alignment;
				pen.StartCap = startCap;
				pen.EndCap = endCap;
				device.DrawLine( pen, p1, p2 );
			}
		}

		/// <summary>
		/// Builds the spec for one side. Width is taken from the style only on a fragment's outer
		/// edges: top on the first vertical fragment, bottom on the last, left on the first
		/// horizontal, right on the last. Inner edges of a split item keep BorderSpec's default
		/// width.
		/// </summary>
		private static BorderSpec GetBorderSpec( BorderType borderType, BorderDrawingStyle borderStyle, IStyle style, ILayoutArea area )
		{
			var border = new BorderSpec() { Position = borderType, Style = borderStyle };
			// Colour and corner radius are filled in only for styles other than None; DrawBorders
			// drops None sides anyway.
			if ( borderStyle != BorderDrawingStyle.None )
			{
				switch ( borderType )
				{
					case BorderType.Top:
						if ( area.IsFirstVertically )
							border.Width = StyleExtensions.GetBorderWidthTwips( style, borderType );
						break;
					case BorderType.Left:
						if ( area.IsFirstHorizontally )
							border.Width = StyleExtensions.GetBorderWidthTwips( style, borderType );
						break;
					case BorderType.Right:
						if ( area.IsLastHorizontally )
							border.Width = StyleExtensions.GetBorderWidthTwips( style, borderType );
						break;
					case BorderType.Bottom:
						if ( area.IsLastVertically )
							border.Width = StyleExtensions.GetBorderWidthTwips( style, borderType );
						break;
				}

				border.Color = StyleExtensions.GetBorderColor( style, borderType, LayoutAreaExtensions2.GetDefaultBorderColorForArea( area ) );
				border.Radius = LayoutAreaExtensions2.GetCornerRoundingsForArea( area, borderType, LayoutAreaExtensions2.GetDefaultRoundingForArea( area ) );
			}
			return border;
		}

		/// <summary>
		/// Draws one side: it chooses the line's endpoints by style and width, then draws it as a
		/// single line or two thin lines, optionally adds a second-colour band, and for WindowInset
		/// an extra inner line. Corners are rounded by DrawBorderLine using radius.Width at the
		/// from end and radius.Height at the to end.
		/// </summary>
		private static void DrawBorder( IDrawingCanvas device, BorderType position, float borderWidth, BorderDrawingStyle style, Color color, RectangleF areaRect, RectangleF clientRect, RectangleF displayRect, SizeF radius )
		{
			// A style value of 255 draws nothing; DrawBorderRectangle, DrawBorderEllipse and
			// DrawPolylineBorder use the same test.
			if ( style == (BorderDrawingStyle)255 )
				return;

			var from = PointF.Empty;
			var to = PointF.Empty;
			// sideX and sideY point from the border toward the area's inside: +1 for left and top,
			// −1 for right and bottom, since Y grows downward. They set the direction of the
			// Double offsets below.
			int sideX = 0;
			int sideY = 0;
			float fromRadius = radius.Width;
			float toRadius = radius.Height;
			int angle = 0;
			EndpointCalculator innerPoints = null;
			EndpointCalculator outerPoints = null;
			
			switch ( position )
			{
				case BorderType.Top:
					sideY = 1;
					// Dashed and dotted lines are lengthened past areaRect by GetBorderExtension.
					// Solid lines wider than SmallestPenWidth run to the outer rectangle to fill
					// the corners, and thin ones stop at areaRect.
					if ( needBrokenLine( style ) )
					{
						from = new PointF( areaRect.Left - GetBorderExtension( borderWidth, clientRect.Left, areaRect.Left ), areaRect.Top );
						to = new PointF( areaRect.Right + GetBorderExtension( borderWidth, clientRect.Right, areaRect.Right ), areaRect.Top );
					}
					else if ( borderWidth > SmallestPenWidth )
					{
						from = new PointF( clientRect.Left, areaRect.Top );
						to = new PointF( clientRect.Right, areaRect.Top );
					}
					else
					{
						from = new PointF( areaRect.Left, areaRect.Top );
						to = new PointF( areaRect.Right, areaRect.Top );
					}
					// The arc start angle for this side; DrawBorderLine sweeps 45 degrees from it
					// at the from end and 45 degrees from angle+45 at the to end.
					angle = 225;
					// For the top side, the outer segment is shortened by half of each radius, and
					// the to-end arc box is moved left by the full to radius.
					innerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( start.X, start.Y );
						toResult = new PointF( end.X - toRadius, end.Y );
					};
					outerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( start.X + fromRadius / 2, start.Y );
						toResult = new PointF( end.X - toRadius / 2, end.Y );
					};
					break;
				case BorderType.Left:
					sideX = 1;
					if ( needBrokenLine( style ) )
					{
						from = new PointF( areaRect.Left, areaRect.Top - GetBorderExtension( borderWidth, clientRect.Top, areaRect.Top ) );
						to = new PointF( areaRect.Left, areaRect.Bottom + GetBorderExtension( borderWidth, clientRect.Bottom, areaRect.Bottom ) );
					}
					else if ( borderWidth > SmallestPenWidth )
					{
						from = new PointF( areaRect.Left, clientRect.Top );
						to = new PointF( areaRect.Left, clientRect.Bottom );
					}
					else
					{
						from = new PointF( areaRect.Left, areaRect.Top );
						to = new PointF( areaRect.Left, areaRect.Bottom );
					}
					angle = 135;
					innerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( end.X, end.Y - fromRadius );
						toResult = new PointF( start.X, start.Y );
					};
					outerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( start.X, start.Y + toRadius / 2 );
						toResult = new PointF( end.X, end.Y - fromRadius / 2 );
					};
					break;

				case BorderType.Bottom:
					sideY = -1;
					if ( needBrokenLine( style ) )
					{
						from = new PointF( areaRect.Left - GetBorderExtension( borderWidth, clientRect.Left, areaRect.Left ), areaRect.Bottom );
						to = new PointF( areaRect.Right + GetBorderExtension( borderWidth, clientRect.Right, areaRect.Right ), areaRect.Bottom );
					}
					else if ( borderWidth > SmallestPenWidth )
					{
						from = new PointF( clientRect.Left, areaRect.Bottom );
						to = new PointF( clientRect.Right, areaRect.Bottom );
					}
					else
					{
						from = new PointF( areaRect.Left, areaRect.Bottom );
						to = new PointF( areaRect.Right, areaRect.Bottom );
					}
					angle = 45;
					innerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( end.X - fromRadius, end.Y - fromRadius );
						toResult = new PointF( start.X, start.Y - toRadius );
					};
					outerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( start.X + toRadius / 2, start.Y );
						toResult = new PointF( end.X - fromRadius / 2, end.Y );
					};
					break;

				case BorderType.Right:
					sideX = -1;
					if ( needBrokenLine( style ) )
					{
						from = new PointF( areaRect.Right, areaRect.Top - GetBorderExtension( borderWidth, clientRect.Top, areaRect.Top ) );
						to = new PointF( areaRect.Right, areaRect.Bottom + GetBorderExtension( borderWidth, clientRect.Bottom, areaRect.Bottom ) );
					}
					else if ( borderWidth > SmallestPenWidth )
					{
						from = new PointF( areaRect.Right, clientRect.Top );
						to = new PointF( areaRect.Right, clientRect.Bottom );
					}
					else
					{
						from = new PointF( areaRect.Right, areaRect.Top );
						to = new PointF( areaRect.Right, areaRect.Bottom );
					}
					angle = 315;
					innerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( from.X - fromRadius, from.Y );
						toResult = new PointF( end.X - toRadius, end.Y - toRadius );
					};
					outerPoints = delegate ( PointF start, PointF end, out PointF fromResult, out PointF toResult )
					{
						fromResult = new PointF( start.X, start.Y + fromRadius / 2 );
						toResult = new PointF( end.X, end.Y - toRadius / 2 );
					};
					break;
			}

			// The pen style comes from CreateBorderPen; its colour is then replaced by the style's
			// 3D colour from GetBorderColors.
			using ( var pen = CreateBorderPen( device, style, color, borderWidth ) )
			{
				Color penColor;
				Color secondColor;
				GetBorderColors( style, position, color, out penColor, out secondColor );
				pen.Color = penColor;
				// Double uses a pen of width/3 and draws two lines offset ±width/3 from the centre
				// line. Example: width 30 gives two 10-twip lines covering the outer and inner
				// thirds, with a 10-twip gap. Borders of 5 twips or less draw a single thin line.
				if ( borderWidth > SmallestPenWidth && style == BorderDrawingStyle.Double )
				{
					float diff = borderWidth / 3;
					from.X -= sideX * diff;
					from.Y -= sideY * diff;
					to.X -= sideX * diff;
					to.Y -= sideY * diff;
					DrawBorderLine( device, pen, from, to, fromRadius, toRadius, angle, innerPoints, outerPoints );
					from.X += sideX * diff * 2;
					from.Y += sideY * diff * 2;
					to.X += sideX * diff * 2;
					to.Y += sideY * diff * 2;
					DrawBorderLine( device, pen, from, to, fromRadius, toRadius, angle, innerPoints, outerPoints );
				}
				else
				{
					DrawBorderLine( device, pen, from, to, fromRadius, toRadius, angle, innerPoints, outerPoints );
				}

				// Groove and Ridge have a second colour. A half-width pen is centred a quarter
				// width outside displayRect, so it covers the inner half of the border. Example:
				// width 40 gives a 20-twip band centred 10 twips from the inner edge.
				if ( borderWidth > SmallestPenWidth && secondColor != Color.Empty )
				{
					float width = borderWidth / 2;
					float diff = width / 2;
					switch ( position )
					{
						case BorderType.Top:
							from.Y = to.Y = displayRect.Top - diff;
							break;
						case BorderType.Left:
							from.X = to.X = displayRect.Left - diff;
							break;
						case BorderType.Bottom:
							from.Y = to.Y = displayRect.Bottom + diff;
							break;
						case BorderType.Right:
							from.X = to.X = displayRect.Right + diff;
							break;
					}
					pen.Color = secondColor;
					pen.Width = width;
					DrawBorderLine( device, pen, from, to, fromRadius, toRadius, angle, innerPoints, outerPoints );
				}

				if ( style == BorderDrawingStyle.WindowInset )
				{
					float width = 15; // twips
					switch ( position )
					{
						case BorderType.Top:
							from.Y = to.Y = clientRect.Top + 5;
							break;
						case BorderType.Left:
							from.X = to.X = clientRect.Left + 5;
							break;
						case BorderType.Bottom:
							from.Y = to.Y = clientRect.Bottom - 5;
							break;
						case BorderType.Right:
							from.X = to.X = clientRect.Right - 5;
							break;
					}
					pen.Color = GetShadedColor( color, 0f );
					pen.Width = width;
					DrawBorderLine( device, pen, from, to, fromRadius, toRadius, angle, innerPoints, outerPoints );
				}
			}
		}

		/// <summary>
		/// Builds the closed polygon a border is clipped to: a trapezoid from the outer rectangle's
		/// corners to points on the inner edge. Each inner point is pulled inward by half the
		/// corner radius or to displayRect, whichever lies further in.
		/// </summary>
		private static PathEx GetBorderClipPath( BorderType position, float fromRadius, float toRadius, RectangleF clientRect, RectangleF displayRect )
		{
			Vector2[] points;

			switch ( position )
			{
				case BorderType.Left:
					points = new[]
					{
						new Vector2( clientRect.Left, clientRect.Top ),
						new Vector2( Math.Max( clientRect.Left + toRadius / 2, displayRect.Left ), Math.Max( clientRect.Top + toRadius / 2, displayRect.Top ) ),
						new Vector2( Math.Max( clientRect.Left + fromRadius / 2, displayRect.Left ), Math.Min( clientRect.Bottom - fromRadius / 2, displayRect.Bottom ) ),
						new Vector2( clientRect.Left, clientRect.Bottom )
					};
					// With rounded corners, the left wedge gets two extra points 10 twips outside
					// the outer edge, so arcs that bulge past the edge are not cut off.
					if ( fromRadius > 0 || toRadius > 0 )
					{
						var extendedPoints = new List<Vector2>( points );
						extendedPoints.Insert( 0, new Vector2( clientRect.Left - 10, clientRect.Top ) );
						extendedPoints.Add( new Vector2( clientRect.Left - 10, clientRect.Bottom ) );
						points = extendedPoints.ToArray();
					}
					break;
				case BorderType.Top:
					points = new[]
					{
						new Vector2( clientRect.Left, clientRect.Top ),
						new Vector2( clientRect.Right, clientRect.Top ),
						new Vector2( Math.Min( clientRect.Right - toRadius / 2, displayRect.Right ), Math.Max( clientRect.Top + toRadius / 2, displayRect.Top ) ),
						new Vector2( Math.Max( clientRect.Left + fromRadius / 2, displayRect.Left ), Math.Max( clientRect.Top + fromRadius / 2, displayRect.Top ) )
					};
					break;
				case BorderType.Right:
					points = new[]
					{
						new Vector2( clientRect.Right, clientRect.Bottom ),
						new Vector2( Math.Min( clientRect.Right - toRadius / 2, displayRect.Right ), Math.Min( clientRect.Bottom - toRadius / 2, displayRect.Bottom ) ),
						new Vector2( Math.Min( clientRect.Right - fromRadius / 2, displayRect.Right ), Math.Max( clientRect.Top + fromRadius / 2, displayRect.Top ) ),
						new Vector2( clientRect.Right, clientRect.Top )
					};
					break;
				case BorderType.Bottom:
					points = new[]
					{
						new Vector2( clientRect.Left, clientRect.Bottom ),
						new Vector2( Math.Max( clientRect.Left + toRadius / 2, displayRect.Left ), Math.Min( clientRect.Bottom - toRadius / 2, displayRect.Bottom ) ),
						new Vector2( Math.Min( clientRect.Right - fromRadius / 2, displayRect.Right ), Math.Min( clientRect.Bottom - fromRadius / 2, displayRect.Bottom ) ),
						new Vector2( clientRect.Right, clientRect.Bottom )
					};
					break;
				// Any other position throws, so callers must pass one of the four sides.
				default:
					throw new ArgumentOutOfRangeException( "border", position, null );
			}

			PathEx path = new PathEx();
			path.AddLines( points );
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Builds a closed clip polygon around one corner pair: the outer rectangle's sides on both
		/// borders, joined through points inset by half each radius or to drawedRect. Only
		/// Top/Left, Bottom/Right, Bottom/Left and Right/Top in that order are handled; any other
		/// pair leaves points null.
		/// </summary>
		private static PathEx GetCornerClipPath( BorderSpec mainBorder, BorderSpec secondBorder, RectangleF fullRect, RectangleF drawedRect )
		{
			Vector2[] points = null;
			if ( mainBorder.Position == BorderType.Top && secondBorder.Position == BorderType.Left )
				points = new[]
				{
					new Vector2( Math.Max( fullRect.Left + secondBorder.Radius.Width/2, drawedRect.Left ), Math.Min( fullRect.Bottom - secondBorder.Radius.Width/2, drawedRect.Bottom ) ),				
					new Vector2( fullRect.Left, fullRect.Bottom ),
					new Vector2( fullRect.Left, fullRect.Top ),
					new Vector2( fullRect.Right, fullRect.Top ),
					new Vector2( Math.Min( fullRect.Right - mainBorder.Radius.Height/2, drawedRect.Right ), Math.Max( fullRect.Top + mainBorder.Radius.Height/2, drawedRect.Top ) ),
				};

			if ( mainBorder.Position == BorderType.Bottom && secondBorder.Position == BorderType.Right )
				points = new[]
				{
					new Vector2( Math.Min( fullRect.Right - secondBorder.Radius.Width/2, drawedRect.Right ), Math.Max( fullRect.Top + secondBorder.Radius.Width/2, drawedRect.Top ) ),
					new Vector2( fullRect.Right, fullRect.Top ),
					new Vector2( fullRect.Right, fullRect.Bottom ),
					new Vector2( fullRect.Left, fullRect.Bottom ),
					new Vector2( Math.Max( fullRect.Left + mainBorder.Radius.Height/2, drawedRect.Left ), Math.Min( fullRect.Bottom - mainBorder.Radius.Height/2, drawedRect.Bottom ) ),
				};

			if ( mainBorder.Position == BorderType.Bottom && secondBorder.Position == BorderType.Left )
				points = new[]
				{
					new Vector2( Math.Max( fullRect.Left + secondBorder.Radius.Height/2, drawedRect.Left ), Math.Max( fullRect.Top + secondBorder.Radius.Height/2, drawedRect.Top ) ),			
					new Vector2( fullRect.Left, fullRect.Top ),
					new Vector2( fullRect.Left, fullRect.Bottom ),
					new Vector2( fullRect.Right, fullRect.Bottom ),
					new Vector2( Math.Min( fullRect.Right - mainBorder.Radius.Width/2, drawedRect.Right ), Math.Min( fullRect.Bottom - mainBorder.Radius.Width/2, drawedRect.Bottom ) ),
				};

			if ( mainBorder.Position == BorderType.Right && secondBorder.Position == BorderType.Top )
				points = new[]
				{
					new Vector2( Math.Max( fullRect.Left + secondBorder.Radius.Width/2, drawedRect.Left ), Math.Max( fullRect.Top + secondBorder.Radius.Width/2, drawedRect.Top ) ),				
					new Vector2( fullRect.Left, fullRect.Top ),
					new Vector2( fullRect.Right, fullRect.Top ),
					new Vector2( fullRect.Right, fullRect.Bottom ),
					new Vector2( Math.Min( fullRect.Right - mainBorder.Radius.Height/2, drawedRect.Right ), Math.Min( fullRect.Bottom - mainBorder.Radius.Height/2, drawedRect.Bottom ) ),
				};
			
			PathEx path = new PathEx();
			path.AddLines( points );
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// Draws one border directly, or inside its wedge from GetBorderClipPath so that
		/// neighbouring borders of different colour or style meet on a mitred diagonal.
		/// willBeClipped forces the clip.
		/// </summary>
		private static void DrawBorderClipped(IDrawingCanvas canvas, BorderSpec border, RectangleF areaRect, RectangleF clientRect, RectangleF displayRect, IEnumerable<BorderSpec> borders, bool willBeClipped)
		{
			// The drawing is wrapped in a delegate so it can run either plainly or inside WithClip
			// with the same arguments.
			System.Action renderer = () => DrawBorder(
				canvas,
				border.Position,
				border.Width,
				border.Style,
				border.Color,
				areaRect,
				clientRect,
				displayRect,
				border.Radius);

			// The borders list contains this border too. NeedsCut of a border with itself is true
			// for styles outside the solid and dashed families (Double, Groove and so on), so such
			// a border wider than SmallestPenWidth is always clipped.
			if ((
				border.Width > SmallestPenWidth &&
				borders.Any( b => NeedsCut( b, border ) ) ) || willBeClipped )
			{
				PathEx clipPath = GetBorderClipPath( border.Position, border.Radius.Width, border.Radius.Height, clientRect, displayRect );
				canvas.WithClip( clipPath, renderer );
			}
			else
			{
				renderer();
			}
		}

		/// <summary>
		/// Decides whether two borders must be cut where they meet. Opposite sides never touch.
		/// Dashed or dotted borders are not cut, since they are extended instead. Two borders in
		/// the same colour, both in the isSolidLine set, are not cut either; everything else is
		/// cut.
		/// </summary>
		private static bool NeedsCut( BorderSpec border, BorderSpec other )
		{
			if ( AreOpposite( border.Position, other.Position ) )
				return false;

			if ( needBrokenLine( border.Style ) || needBrokenLine( other.Style ) )
				return false;

			// two borders with the same color will be not cut
			if ( border.Color == other.Color && isSolidLine( border.Style ) && isSolidLine( other.Style ) )
				return false;
			return true;
		}

		/// <summary>
		/// Treats two different positions as opposite when their underlying enum values add up to 2
		/// or 4; the same position is never opposite itself.
		/// </summary>
		static bool AreOpposite( BorderType pos, BorderType otherPos )
		{
			return pos != otherPos && ( ( ( int ) pos + ( int ) otherPos == 2 || ( int ) pos + ( int ) otherPos == 4 ) );
		}

		/// <summary>
		/// The set counted as solid here also includes the dash and dot styles; Double, Groove,
		/// Ridge, Inset, Outset and others fall outside it.
		/// </summary>
		private static bool isSolidLine( BorderDrawingStyle bds )
		{
			switch ( bds )
			{
				case BorderDrawingStyle.Solid:
				case BorderDrawingStyle.DashDot:
				case BorderDrawingStyle.DashDotDot:
				case BorderDrawingStyle.Dashed:
				case BorderDrawingStyle.Dotted:
					return true;
			}

			return false;
		}

		/// <summary>
		/// The dash and dot styles; these take the extended endpoints in DrawBorder and are never
		/// cut in NeedsCut.
		/// </summary>
		private static bool needBrokenLine( BorderDrawingStyle bds )
		{
			switch ( bds )
			{
				case BorderDrawingStyle.DashDot:
				case BorderDrawingStyle.DashDotDot:
				case BorderDrawingStyle.Dashed:
				case BorderDrawingStyle.Dotted:
					return true;
			}

			return false;
		}
		
		// At the end of the border, there must be an extra length. The new length depends on cornerradius and borderwith.
		private static float GetBorderExtension( float borderWidth, float clientAreaLocation, float borderAreaLocation )
		{
			// With areaRect inset by half of each width, this gives half the difference between
			// the neighbouring border's width and this one. Example: left border 30, top border 10
			// gives 15−5 = 10.
			return Math.Abs( borderAreaLocation - clientAreaLocation ) - borderWidth / 2;
		}

		/// <summary>
		/// Joins three or two borders that share one pen into a single polyline, so the corners are
		/// continuous. For three borders, it finds the missing side and walks around the other
		/// three. For two borders, only specific ordered corner pairs are handled, and any other
		/// pair draws nothing.
		/// </summary>
		private static void DrawBorderGroup( IDrawingCanvas device, BorderSpec[] borderGroup, BorderSpec bottomBorder, BorderSpec rightBorder, BorderSpec topBorder, BorderSpec leftBorder, RectangleF areaRect, RectangleF clientRect )
		{
			List<PointF> points = new List<PointF>();

			if ( borderGroup.Length == 3 )
			{
				var borders = new List<BorderType>
				{
					BorderType.Bottom,
					BorderType.Left,
					BorderType.Right,
					BorderType.Top,
				};
				// After removing every position present in the group, the first remaining entry is
				// the side not in the group.
				borders.RemoveAll( bt => borderGroup.Any( b => b.Position == bt ) );
				switch ( borders.First() )
				{
					case BorderType.Top:
						// The borders adjacent to the missing side run to the outer rectangle's
						// ends, while the opposite border stays within areaRect, so the polyline's
						// open ends reach the corners.
						SetBorderEndpoints( leftBorder, areaRect, clientRect );
						SetBorderEndpoints( bottomBorder, areaRect, areaRect );
						SetBorderEndpoints( rightBorder, areaRect, clientRect );

						points.Add( leftBorder.From );
						points.Add( bottomBorder.From );
						points.Add( bottomBorder.To );
						points.Add( rightBorder.From );
						break;
					case BorderType.Bottom:
						SetBorderEndpoints( leftBorder, areaRect, clientRect );
						SetBorderEndpoints( topBorder, areaRect, areaRect );
						SetBorderEndpoints( rightBorder, areaRect, clientRect );

						points.Add( leftBorder.To );
						points.Add( topBorder.From );
						points.Add( topBorder.To );
						points.Add( rightBorder.To );
						break;
					case BorderType.Left:
						SetBorderEndpoints( topBorder, areaRect, clientRect );
						SetBorderEndpoints( rightBorder, areaRect, areaRect );
						SetBorderEndpoints( bottomBorder, areaRect, clientRect );

						points.Add( topBorder.From );
						points.Add( rightBorder.From );
						points.Add( rightBorder.To );
						points.Add( bottomBorder.From );
						break;
					case BorderType.Right:
						SetBorderEndpoints( topBorder, areaRect, clientRect );
						SetBorderEndpoints( leftBorder, areaRect, areaRect );
						SetBorderEndpoints( bottomBorder, areaRect, clientRect );

						points.Add( topBorder.To );
						points.Add( leftBorder.From );
						points.Add( leftBorder.To );
						points.Add( bottomBorder.To );
						break;
				}

				DrawPolylineBorder( device, borderGroup[ 0 ].Width, borderGroup[ 0 ].Style, borderGroup[ 0 ].Color, points.ToArray() );
			}

			if ( borderGroup.Length == 2 )
			{
				if ( borderGroup[ 0 ].Position == BorderType.Top && borderGroup[ 1 ].Position == BorderType.Left )
				{
					SetBorderEndpoints( leftBorder, areaRect, areaRect );
					SetBorderEndpoints( topBorder, areaRect, clientRect );
					// The second border's end is moved to the outer rectangle's far edge, so the
					// polyline's open end runs to the outer rectangle.
					leftBorder.To = new PointF( leftBorder.To.X, clientRect.Bottom );
					points.Add( leftBorder.To );
					points.Add( leftBorder.From );
					points.Add( topBorder.To );
				}
				if ( borderGroup[ 0 ].Position == BorderType.Bottom && borderGroup[ 1 ].Position == BorderType.Right )
				{
					SetBorderEndpoints( rightBorder, areaRect, areaRect );
					SetBorderEndpoints( bottomBorder, areaRect, clientRect );
					rightBorder.From = new PointF( rightBorder.From.X, clientRect.Y );
					points.Add( rightBorder.From );
					points.Add( rightBorder.To );
					points.Add( bottomBorder.From );
				}
				if ( borderGroup[ 0 ].Position == BorderType.Bottom && borderGroup[ 1 ].Position == BorderType.Left )
				{
					SetBorderEndpoints( leftBorder, areaRect, areaRect );
					SetBorderEndpoints( bottomBorder, areaRect, clientRect );
					leftBorder.From = new PointF( leftBorder.From.X, clientRect.Y );
					points.Add( leftBorder.From );
					points.Add( leftBorder.To );
					points.Add( bottomBorder.To );
				}
				if ( borderGroup[ 0 ].Position == BorderType.Right && borderGroup[ 1 ].Position == BorderType.Top )
				{
					SetBorderEndpoints( rightBorder, areaRect, areaRect );
					SetBorderEndpoints( topBorder, areaRect, clientRect );
					rightBorder.To = new PointF( rightBorder.To.X, clientRect.Bottom );
					points.Add( topBorder.From );
					points.Add( rightBorder.From );
					points.Add( rightBorder.To );
				}
				if ( points.Count > 0 )
					DrawPolylineBorder( device, borderGroup[ 0 ].Width, borderGroup[ 0 ].Style, borderGroup[ 0 ].Color, points.ToArray() );
			}
		}

		/// <summary>
		/// Draws the straight part between the outer points, then a 45-degree arc at each end that
		/// has a radius greater than 0. A null first calculator, which happens for an unrecognised
		/// position, draws nothing.
		/// </summary>
		private static void DrawBorderLine( IDrawingCanvas device, PenEx pen, PointF from, PointF to, float fromRadius, float toRadius, float angle, EndpointCalculator action1, EndpointCalculator action2)
		{
			if ( action1 == null )
				return;
			PointF innerFrom;
			PointF innerTo;
			action1.Invoke( from, to, out innerFrom, out innerTo );
			PointF outerFrom;
			PointF outerTo;
			action2.Invoke( from, to, out outerFrom, out outerTo );
			device.DrawLine(pen, outerFrom, outerTo);
			if ( fromRadius > 0 )
			{
				PathEx path = new PathEx();
				// The arc's bounding square has its corner at the inner point and a side equal to
				// the radius.
				path.AddArc( innerFrom.X, innerFrom.Y, fromRadius, fromRadius, angle, 45 );
				device.DrawAndFillPath( pen, null, path );
			}
			if ( toRadius > 0 )
			{
				PathEx path = new PathEx();
				path.AddArc( innerTo.X, innerTo.Y, toRadius, toRadius, angle + 45, 45 );
				device.DrawAndFillPath( pen, null, path );
			}
		}

		/// <summary>
		/// Sets the border's line from lineRect along its own side, and its extent from extentRect
		/// along the other axis. For example, Top runs from extentRect.Left to extentRect.Right at
		/// lineRect.Top.
		/// </summary>
		private static void SetBorderEndpoints( BorderSpec border, RectangleF lineRect, RectangleF extentRect )
		{
			switch ( border.Position )
			{
				case BorderType.Top:
					border.From = new PointF( extentRect.Left, lineRect.Top );
					border.To = new PointF( extentRect.Right, lineRect.Top );
					break;
				case BorderType.Left:
					border.From = new PointF( lineRect.Left, extentRect.Top );
					border.To = new PointF( lineRect.Left, extentRect.Bottom );
					break;
				case BorderType.Bottom:
					border.From = new PointF( extentRect.Left, lineRect.Bottom );
					border.To = new PointF( extentRect.Right, lineRect.Bottom );
					break;
				case BorderType.Right:
					border.From = new PointF( lineRect.Right, extentRect.Top );
					border.To = new PointF( lineRect.Right, extentRect.Bottom );
					break;
			}
		}

		/// <summary>
		/// Draws all four sides with one pen, as DrawBorders does for four equal unrounded borders.
		/// For Double, the pen is only a third of the width.
		/// </summary>
		private static void DrawBorderRectangle( IDrawingCanvas device, float width, BorderDrawingStyle style, Color color, RectangleF rect )
		{
			if ( style == (BorderDrawingStyle)255 )
				return;

			using ( var pen = CreateBorderPen( device, style, color, width ) )
			{
				device.DrawRectangle( pen, rect );
			}
		}

		/// <summary>
		/// For Double, draws two ellipses: one grown by width/3 and one shrunk by width/3 from the
		/// original, each with a pen of width/3.
		/// </summary>
		private static void DrawBorderEllipse( IDrawingCanvas device, float width, BorderDrawingStyle style, Color color, RectangleF rect )
		{
			if ( style == (BorderDrawingStyle)255 )
				return;

			using ( var pen = CreateBorderPen( device, style, color, width ) )
			{
				if ( style == BorderDrawingStyle.Double )
				{
					rect.Inflate( width / 3, width / 3 );
					device.DrawEllipse( pen, rect );
					rect.Inflate( -width / 3 * 2, -width / 3 * 2 );
				}
				device.DrawEllipse( pen, rect );
			}
		}

		/// <summary>
		/// Draws the points as one open polyline with a single border pen; used by DrawBorderGroup.
		/// </summary>
		internal static void DrawPolylineBorder( IDrawingCanvas device, float width, BorderDrawingStyle style, Color color, PointF[] points )
		{
			if ( style == (BorderDrawingStyle)255 )
				return;

			using ( var pen = CreateBorderPen( device, style, color, width ) )
			{
				device.DrawLines( pen, points );
			}
		}

		/// <summary>
		/// Returns a new pen that the caller must dispose. Dotted gets round dots and caps; Dashed,
		/// DashDot and DashDotDot get square caps; Double thins the pen to a third of the width.
		/// Solid and every other style keep the plain pen.
		/// </summary>
		private static PenEx CreateBorderPen( IDrawingCanvas device, BorderDrawingStyle style, Color color, float width)
		{
				var pen = device.CreatePen( color, width );
				switch ( style )
				{
					case BorderDrawingStyle.Dotted:
						pen.DashStyle = PenStyleEx.Dot;
						pen.DashCap = DashCap.Round;
						pen.StartCap = LineCap.Round;
						pen.EndCap = LineCap.Round;
						break;
					case BorderDrawingStyle.Dashed:
						pen.DashStyle = PenStyleEx.Dash;
						pen.StartCap = LineCap.Square;
						pen.EndCap = LineCap.Square;
						break;
					case BorderDrawingStyle.Double:
						pen.Width = width / 3;
						break;
					case BorderDrawingStyle.Solid:
						break;
					default:
					{
						switch ( style )
						{
							case BorderDrawingStyle.DashDot:
								pen.DashStyle = PenStyleEx.DashDot;
								pen.StartCap = LineCap.Square;
								pen.EndCap = LineCap.Square;
								break;
							case BorderDrawingStyle.DashDotDot:
								pen.DashStyle = PenStyleEx.DashDotDot;
								pen.StartCap = LineCap.Square;
								pen.EndCap = LineCap.Square;
								break;
						}
					}
						
						break;
				}

			return pen;
		}

		/// <summary>
		/// Scales luminance by (1−factor)×0.667, so a larger factor gives a darker colour. Example:
		/// 0.2 gives ×0.534, 0 gives ×0.667 and −0.1 gives ×0.734. The result is opaque.
		/// </summary>
		internal static Color GetShadedColor(Color color, float factor)
		{
			ColorDarkener darkener = new ColorDarkener(color);
			return darkener.DarkenColor( ( 1 - factor ) * 0.667f );
		}

		/// <summary>
		/// Chooses the main pen colour and an optional second colour for 3D styles. secondColor
		/// stays Color.Empty, and penColor stays the given colour, unless the style below changes
		/// them.
		/// </summary>
		internal static void GetBorderColors( BorderDrawingStyle style, BorderType borderPosition, Color color
			, out Color penColor, out Color secondColor )
		{
			penColor = color;
			secondColor = Color.Empty;

			switch ( style )
			{
				default:
					return;
				// None yields a transparent pen colour.
				case BorderDrawingStyle.None:
					penColor = Color.Transparent;
					break;
				// Groove: bottom and right keep the base colour with a darker inner band. Top and
				// left use the darker shade as the main colour, with an inner band at factor −0.1,
				// which is lighter than factor 0.2.
				case BorderDrawingStyle.Groove:
					secondColor = GetShadedColor( color, 0.2f );
					if ( borderPosition == BorderType.Top || borderPosition == BorderType.Left )
					{
						penColor = secondColor;
						secondColor = GetShadedColor( color, -0.1f );
					}
					break;
				// Ridge mirrors Groove: the darker main colour and the −0.1 inner band apply on
				// the bottom and right instead.
				case BorderDrawingStyle.Ridge:
					secondColor = GetShadedColor( color, 0.2f );
					if ( borderPosition == BorderType.Bottom || borderPosition == BorderType.Right )
					{
						penColor = secondColor;
						secondColor = GetShadedColor( color, -0.1f );
					}
					break;
				// Inset and WindowInset darken the top and left; Outset darkens the bottom and
				// right. Neither uses a second colour.
				case BorderDrawingStyle.Inset:
				case BorderDrawingStyle.WindowInset:
					if ( borderPosition == BorderType.Top || borderPosition == BorderType.Left )
						penColor = GetShadedColor( color, 0.2f );
					break;
				case BorderDrawingStyle.Outset:
					if ( borderPosition == BorderType.Bottom || borderPosition == BorderType.Right )
						penColor = GetShadedColor( color, 0.2f );
					break;
			}
		}

		/// <summary>
		/// Draws two parallel lines, each width/3 wide, offset by width/3 on either side of p1–p2,
		/// so together they span the full width with a gap in the middle. A zero-length segment
		/// draws nothing.
		/// </summary>
		public static void DrawDoubleLine( this IDrawingCanvas device, float width, Color color, PointF p1, PointF p2 )
		{
			float segWidth = width / 3;
			using ( var pen = device.CreatePen( color, segWidth ) )
			{
				pen.DashStyle = PenStyleEx.Solid;
				float stepX = p2.X - p1.X;
				float stepY = p2.Y - p1.Y;

				float offX = 0;
				float offY = 0;

				// Vertical lines shift sideways in X, horizontal lines shift in Y, and any other
				// angle uses the unit normal scaled by segWidth.
				if ( stepX == 0 )
				{
					if ( stepY == 0 )
						return;
					offX = segWidth;
				}
				else if ( stepY == 0 )
				{
					offY = segWidth;
				}
				else
				{
					// stepX * stepX + stepY * stepY = gypotenuze * gypotenuze
					float gypotenuze = ( float ) Math.Sqrt( stepX * stepX + stepY * stepY );
					// Example: width 30 (segWidth 10), p1=(0,0), p2=(30,40): the length is 50, so
					// offX=8 and offY=6, and the lines are shifted by (8,−6) and (−8,6).
					offX = segWidth * stepY / gypotenuze;
					offY = segWidth * stepX / gypotenuze;
				}

				device.DrawLine( pen, new PointF( p1.X + offX, p1.Y - offY ), new PointF( p2.X + offX, p2.Y - offY ) );
				device.DrawLine( pen, new PointF( p1.X - offX, p1.Y + offY ), new PointF( p2.X - offX, p2.Y + offY ) );
			}
		}

		/// requires all rects in absolute (page) coordinates
		internal static void DrawTextArea( IDrawingCanvas g, ITextMetricsProvider tmp, IBookmarkService bookmarkService, ILayoutArea textArea, float offsetX, float offsetY, float widthDelta, float heightDelta )
		{
			// Draws the text of one text-area fragment. It returns without drawing when the item
			// is not an ITextItem, the content is not a text range, the style is null, the height
			// is zero, or the padded rectangle is empty. offsetX, offsetY, widthDelta and
			// heightDelta shrink the text rectangle from its left/top and right/bottom.
			if ( textArea == null )
				throw new ArgumentNullException( "textArea" );

			var ti = textArea.ReportItem as ITextItem;

			if ( ti == null )
				return;

			var range = textArea.ContentRange as ITextContentRange;
			if ( range == null )
				return;
		  
			var styleEvaluator = ti.Style;

			if ( styleEvaluator == null )
				return;
			if ( textArea.Height == 0 )
				return;

			// Left padding applies only to the first horizontal fragment and right padding only to
			// the last; top padding always applies.
			float leftPad = textArea.IsFirstHorizontally ? styleEvaluator.PaddingLeft.ToTwips() : 0.0f;
			float rightPad = textArea.IsLastHorizontally ? styleEvaluator.PaddingRight.ToTwips() : 0.0f;
			float topPad = styleEvaluator.PaddingTop.ToTwips();
			// The width comes from the content range, less margins, borders and the deltas, so a
			// range wider than the area yields a rectangle wider than the area; the clipping below
			// handles that.
			var drawingRect = new RectangleF(
				textArea.Left + leftPad + offsetX,
				textArea.Top + topPad + offsetY,
				range.Width - StyleExtensions.HorzMarginsAndBorders( styleEvaluator ) - offsetX - widthDelta,
				textArea.Height - StyleExtensions.VertMarginsAndBorders( styleEvaluator ) - offsetY - heightDelta );
			if ( ( range.Width > 0 && drawingRect.Width <= 0 ) || ( drawingRect.Height <= 0 ) )
				return;

			FontInfo df = null;
			BrushEx db = null;

			// This PushState pairs with the PopState in the outer finally, so every return below,
			// including the delayed-content path, restores the canvas.
			g.PushState();
			try
			{
				df = StyleExtensions.GetDrawingFont( styleEvaluator );
				var layoutService = ti.GetService( typeof( ITextLayoutService ) ) as ITextLayoutService;

				// Growing mode needs a CanGrow text box that is not split within a section, with
				// no horizontal offset or width delta.
				bool isTextBoxGrowing = IsGrowingTextBox( ti, textArea ) && offsetX == 0 && widthDelta == 0;
				StringAlignmentEx sa;
				StringLineAlignmentEx sla;
				TextJustify sj;
				GetAlignments( ti, styleEvaluator, out sa, out sla, out sj );

				StringFormatEx sf = StringFormatEx.GetGenericTypographic;
				ConfigureStringFormat( sf, ti, styleEvaluator, layoutService, sa, sla, isTextBoxGrowing );
				float offx = -range.HorizontalOffset;
				float textAngle = ReportItemExtensions.GetAngle( ti as ITextBox );
				// Clipping is needed when the range is scrolled, is wider than the area, or the
				// text is rotated. It then trims by character and clips to the area width less the
				// padding.
				bool needsClipping = offx != 0f || range.Width > textArea.Width || textAngle != 0.0f;
				var adjustedDrawingRect = drawingRect;

				if ( needsClipping )
				{
					sf.NoClip = false;
					sf.Trimming = StringTrimmingEx.Character;
					adjustedDrawingRect.Width = textArea.Width - ( leftPad + rightPad );
					g.IntersectClip( adjustedDrawingRect );
				}

				// A non-empty action is registered over the text rectangle on report canvases, but
				// only when the area belongs to a page.
				if ( g is IReportDrawingCanvas rg && textArea.Page != null )
				{
					var action = textArea.GetAction();
					if ( !ReportItemExtensions.IsActionEmpty( action ) )
						rg.RenderAction( action, drawingRect, textArea.Page.PageNumber );
				}
				// The negative HorizontalOffset is prepended as a translation, so the visible
				// slice of a wider text range lands in the area. The clip applied after the
				// translation is shifted back by offx, so it still covers the same page area.
				if ( offx != 0f )
				{
					g.Transform = MatrixEx.Translate( g.Transform, offx, 0.0f, MatrixOrderEx.Prepend );
					if ( needsClipping )
						g.IntersectClip( new RectangleF( adjustedDrawingRect.Left - offx, adjustedDrawingRect.Top, adjustedDrawingRect.Width, adjustedDrawingRect.Height ) );
				}

				db = g.CreateSolidBrush( getStyleColor( textArea.GetStyle() ) );

				var delayedItem = ti as ITextBox;

				// Spacing, justification and wrap settings are copied onto the format after
				// ConfigureStringFormat; tab stops and shrink-to-fit apply only to ITextBox items.
				sf.LineSpacing = styleEvaluator.LineSpacing.ToTwips();
				sf.CharacterSpacing = styleEvaluator.CharacterSpacing.ToTwips();
				sf.TextJustify = sj;
				sf.WrapMode = Converters.WrapModeFromString( styleEvaluator.WrapMode );
				if ( delayedItem != null )
				{
					sf.ShrinkToFit = delayedItem.Style.ShrinkToFit;
					sf.TabStops = delayedItem.TabStops;
				}

				bool delayedContent = false;
				var delayedTextRenderer = g as IDelayedContentRenderer;
				// creates displays delayed content text
				if ( delayedItem != null && delayedTextRenderer != null && delayedTextRenderer.IsDelayedContentSupported )
				{
					// Content is deferred only when the canvas supports delayed content and the
					// text box has delayed content or a document-map path.
					delayedContent = ( delayedItem.Characteristics &
									   ( Characteristics.HasDelayedContent | Characteristics.HasDocumentMapPath ) ) != 0;
				}

				var formattedText = range.Text;
				// When the layout service reports digit substitution, the text's digits are
				// switched to the native digits for the language it returns.
				if ( layoutService != null && layoutService.GetDigitSubstitution( styleEvaluator, out int sdcl, out var sdm ) )
				{
					formattedText = formattedText.SwitchToNativeDigits( sdcl );
				}

				// The deferred callback repeats the digit substitution on range.Text when the
				// renderer asks for the text, and this method returns without drawing.
				if ( delayedContent )
				{
					var delayedtextInfo = new DelayedTextInfo(
						df,
						db,
						drawingRect,
						sf,
						delayedItem,
						() =>
						{
							int digitSubstituitionLanguage;
							StringDigitSubstituteEx digitSubstituitionMethod;
							if ( layoutService == null ||
								 !layoutService.GetDigitSubstitution( styleEvaluator, out digitSubstituitionLanguage,
									 out digitSubstituitionMethod ) )
								return range.Text;

							return range.Text.SwitchToNativeDigits( digitSubstituitionLanguage );
						} );
					delayedTextRenderer.AddDelayedContent( delayedtextInfo );
					return;
				}

				if ( !string.IsNullOrEmpty( formattedText ) )
				{
					var tocItem = delayedItem as ITocItem;
					if ( tocItem != null && tocItem.TocLevel.Style.DisplayPageNumber && bookmarkService != null )
					{
						int? pageNumber = bookmarkService.ResolvePageNumber( tocItem.Action.BookmarkLink );
						// A TOC entry showing page numbers replaces a trailing "???" with the
						// resolved page. Example: "Intro ???" with page 7 becomes "Intro 7". The
						// text is unchanged when the link does not resolve.
						if ( pageNumber.HasValue && formattedText.EndsWith( "???" ) )
						{
							formattedText = formattedText.Substring( 0, formattedText.Length - 3 ) + pageNumber;
						}
					}

					// Rotated text is measured in the unrotated frame, with width and height
					// swapped for vertical angles. It is then drawn into a rectangle of that
					// measured size under the rotation matrix, inside its own PushState/PopState.
					if ( delayedItem != null && textAngle != 0 )
					{
						try
						{
							g.PushState();

							var rotatedArea = ReportItemExtensions.IsVerticalAngled( textAngle ) ?
								new SizeF( drawingRect.Height, drawingRect.Width ) :
								new SizeF( drawingRect.Width, drawingRect.Height );

							var textSize = MeasureTextArea( tmp, textArea, rotatedArea, isTextBoxGrowing );
							var matrix = GetTextRotationMatrix( -textAngle, sf.Alignment, StyleExtensions.GetVerticalAlignment( styleEvaluator, delayedItem.Value ), new RectangleF( drawingRect.X, drawingRect.Y, drawingRect.Width, drawingRect.Height ), textSize, false );
							// With System.Numerics row-vector matrices, matrix * Transform applies
							// the rotation before the existing transform.
							g.Transform = matrix * g.Transform;
							drawingRect.Width = textSize.Width;
							drawingRect.Height = textSize.Height;
							g.DrawString( formattedText, df, db, drawingRect, sf );
							return;
						}
						finally
						{
							g.PopState();
						}
					}

					var transform = g.Transform;

					// Horizontal scaling is prepended. The width is divided by ScaleX, and the
					// left edge is moved to left/ScaleX so it lands back in place after scaling.
					// Example: left 1000, ScaleX 0.5: width 2000 becomes 4000 and the left edge
					// moves to 2000, which maps to 1000. The transform is restored afterwards.
					if ( range.ScaleX != 1.0 )
					{
						var scaledTransform = g.Transform;
						scaledTransform = MatrixEx.Scale(
							scaledTransform,
							range.ScaleX,
							1.0f ,
							MatrixOrderEx.Prepend);

						g.Transform = scaledTransform;
						drawingRect.Width /= range.ScaleX;
						drawingRect.Offset( drawingRect.Left / range.ScaleX - drawingRect.Left, 0 );
						g.DrawString( formattedText, df, db, drawingRect, sf );
						g.Transform = transform;
					}
					else
					{
						g.DrawString( formattedText, df, db, drawingRect, sf );
					}
				}
			}
			finally
			{
				// The solid brush is disposed here on every exit path, before the saved state is
				// popped.
				if ( db != null )
				{
					db.Dispose();
				}
				g.PopState();
			}
		}

		/// <summary>
		/// Measures the fragment's range text, or the item's ContentValue when there is no text
		/// range, within the given size. A null area gives SizeF.Empty.
		/// </summary>
		internal static SizeF MeasureTextArea( ITextMetricsProvider tmp, ILayoutArea textArea, SizeF sza, bool wtrap )
		{
			if ( textArea == null )
				return SizeF.Empty;
			var ti = textArea.ReportItem as ITextItem;
			string text;
				var range = textArea.ContentRange as ITextContentRange;
				text = range != null ? range.Text : ti.ContentValue;
			return MeasureText( tmp, ti, text, sza, wtrap );
		}

		/// <summary>
		/// Measures text with the item's font, alignments and a new string format, and returns the
		/// measured size. A null item gives SizeF.Empty.
		/// </summary>
		internal static SizeF MeasureText( ITextMetricsProvider tmp, ITextItem ti, string text, SizeF szf, bool wtrap )
		{
			if ( ti == null )
				return SizeF.Empty;
			var textService = ti.GetService( typeof( ITextLayoutService ) ) as ITextLayoutService;
			
			float width = szf.Width;
			float height = szf.Height;
			var style = ti.Style;
			var font = GetFontInfo( style );
			StringAlignmentEx sa;
			StringLineAlignmentEx sla;
			TextJustify sj;
			GetAlignments( ti, style, out sa, out sla, out sj );
			var sf = CreateStringFormat( ti, wtrap, style, textService, sa, sla );
			var measurement = tmp.MeasureString( font, text, style, sf, width, height, textService?.CurrentCulture );
			width = measurement.Width;
			height = measurement.Height;
			// Justified text of more than one character that distributes all lines, or fills more
			// or fewer than one line, takes the full available width, since justification spreads
			// it across that width.
			if (
				sf.Alignment == StringAlignmentEx.Justify &&
				text.Length > 1 &&
				( sj == TextJustify.DistributeAllLines || measurement.LinesFilled != 1 ) 
				)
			{
				width = szf.Width;
			}
			return new SizeF( width, height );
		}

		/// <summary>
		/// Uses the extended style's ready FontInfo when available; otherwise it builds one from
		/// family, size in points, style, weight and decoration.
		/// </summary>
		private static FontInfo GetFontInfo( IStyle style )
		{
			if ( style is IStyleExtended styleEx )
			{
				return styleEx.FontInfo;
			}

			return new FontInfo( style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight, style.TextDecoration );
		}

		/// <summary>
		/// Returns a fresh format configured the same way DrawTextArea configures the generic
		/// typographic one.
		/// </summary>
		private static StringFormatEx CreateStringFormat( ITextItem ti, bool willWordWrap, IStyle style, ITextLayoutService textService, StringAlignmentEx sa, StringLineAlignmentEx sla )
		{
			var sf = new StringFormatEx();
			ConfigureStringFormat( sf, ti, style, textService, sa, sla, willWordWrap );
			return sf;
		}

		/// <summary>
		/// Sets line limiting, trimming, vertical and right-to-left flow, alignments, wrap mode and
		/// upright digits. Wrapping turns on the line limit and picks the trimming from the
		/// WrapMode the format holds on entry. Without wrapping, it clips and trims by character.
		/// </summary>
		private static void ConfigureStringFormat( StringFormatEx format, ITextItem ti, IStyle style, ITextLayoutService textService, StringAlignmentEx position, StringLineAlignmentEx align, bool willWordWrap )
		{
			if ( willWordWrap )
			{
				format.LineLimit = true;
				format.Trimming = (StringTrimmingEx)( format.WrapMode != GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap ? 1 : 2 );
			}
			else
			{
				format.LineLimit = false;
				format.NoClip = false;
				format.Trimming = StringTrimmingEx.Character;
			}
			format.IsVertical = StyleExtensions.IsVertical( style );
			format.IsRightToLeft = StyleExtensions.IsRightToLeft( style );

			// Line alignment is set only for unrotated text; for rotated text,
			// GetTextRotationMatrix positions it vertically instead.
			if ( ReportItemExtensions.GetAngle( ti as ITextBox ) == 0 )
				format.LineAlignment = align;

			format.Alignment = position;
			format.WrapMode = ParseWrapMode( style.WrapMode );

			if ( style is IUprightTextStyle uprightStyle )
				format.UprightInVerticalText = ParseUprightTextMode( uprightStyle.UprightInVerticalText );
		}

		/// <summary>
		/// Origin of the sort image at the standard image width, with room reserved in the
		/// measurement for the spacing and image.
		/// </summary>
		internal static PointF GetSortingImageOrigin( ITextMetricsProvider device, ILayoutArea ala )
		{
			return ComputeSortingImageOrigin( device, ala, true, SortingImageWidth );
		}

		/// <summary>
		/// Places the sort image beside the measured title according to horizontal alignment, at
		/// the top padding. Its X is clamped so the image ends at the right padding. The area's
		/// report item must be an ITextBox.
		/// </summary>
		internal static PointF ComputeSortingImageOrigin( ITextMetricsProvider device, ILayoutArea ala, bool containSpaceForWarningMessageBox, float imageWidth )
		{
			var textbox = ala.ReportItem as ITextBox;
			var ts = textbox.Style;
			// Adding the spacing and image width to the measuring width lets the title be measured
			// as if the image took no room.
			float maxWidth = containSpaceForWarningMessageBox ? ( SortingImageTextSpacing + imageWidth ) : 0;
			float textWidth = ala.Width - ( ts.PaddingLeft.ToTwips() + ts.PaddingRight.ToTwips() ) + maxWidth;
			float textHeight = ala.Height - ( ts.PaddingTop.ToTwips() + ts.PaddingBottom.ToTwips() );
			float actualTextWidth = MeasureTextArea( device, ala, new SizeF( textWidth, textHeight ), false ).Width;
			StringAlignmentEx alignment = StyleExtensions.GetHorizontalAlignment( ts, textbox.Value );
			float imageX = 0;
			float titleY = ala.Top + ts.PaddingTop.ToTwips(); //Put it at a top position. It is ok for any alignment
			float paddingLeft = ts.PaddingLeft.ToTwips();
			float paddingRight = ts.PaddingRight.ToTwips();
			// Example: Left 0, Width 2000, paddings 100, title 800. Near gives 900. Center gives
			// 100+480+800 = 1380, where 480 = (2000−1040)/2. Far gives 1860, which the clamp at
			// 2000−100−240 = 1660 cuts down.
			switch ( alignment )
			{
				case StringAlignmentEx.Center:
					float leftPartWidth = ( ala.Width - ( paddingLeft + paddingRight + actualTextWidth + SortingImageTextSpacing ) ) / 2;
					imageX = ala.Left + paddingLeft + leftPartWidth + actualTextWidth; //Leftmost position + left padding size + width of left part + width of the title itself
					break;
				case StringAlignmentEx.Far:
					imageX = ala.Left + ala.Width - ( paddingRight + SortingImageTextSpacing ); //Image goes to a rightmost position minus required space
					break;
				case StringAlignmentEx.Near:
					imageX = ala.Left + paddingLeft + actualTextWidth; //Just after the title
					break;
			}
			float imageShift = ala.Left + ala.Width - paddingRight - imageWidth;
			imageX = Math.Min( imageX, imageShift );
			return new PointF( imageX, titleY );
		}

		/// <summary>
		/// Reserves room on the side where the check box sits: left or right for the Left and Right
		/// alignments, and top or bottom for the Top and Bottom rows. Example: TopLeft with 15-twip
		/// borders gives left = top = 231. Non-check-box items get zero on every side.
		/// </summary>
		internal static void GetCheckBoxPadding( ILayoutArea layoutArea, out float left, out float top, out float right, out float bottom)
		{
			left = 0;
			top = 0;
			right = 0;
			bottom = 0;

			var itemCheckBox = layoutArea.ReportItem as ICheckBox;
			if ( itemCheckBox == null )
				return;

			var cs = layoutArea.GetStyle();
			var checkAlignment = itemCheckBox.CheckAlignment;

			switch ( checkAlignment )
			{
			case CheckAlignment.TopLeft:
			case CheckAlignment.BottomLeft:
			case CheckAlignment.MiddleLeft:
				left = CheckSpacingTwips + CheckSizeTwips + StyleExtensions.GetActualBorderWidth( cs, BorderType.Left );
				break;
			case CheckAlignment.TopRight:
			case CheckAlignment.BottomRight:
			case CheckAlignment.MiddleRight:
				right = CheckSpacingTwips + CheckSizeTwips + StyleExtensions.GetActualBorderWidth( cs, BorderType.Right );
				break;
			}

			switch ( checkAlignment )
			{
				case CheckAlignment.BottomLeft:
				case CheckAlignment.BottomCenter:
				case CheckAlignment.BottomRight:
					bottom = CheckSpacingTwips + CheckSizeTwips + StyleExtensions.GetActualBorderWidth( cs, BorderType.Bottom );
					break;
				case CheckAlignment.TopLeft:
				case CheckAlignment.TopCenter:
				case CheckAlignment.TopRight:
					top = CheckSpacingTwips + CheckSizeTwips + StyleExtensions.GetActualBorderWidth( cs, BorderType.Top );
					break;
			}
		}

		/// <summary>
		/// Text items take their alignments from the style and value. Check boxes take them from
		/// CheckAlignment instead: Right columns map to Far, Center to Center and everything else
		/// to Near; Bottom rows to Far, Top to Near and Middle to Center.
		/// </summary>
		private static void GetAlignments( ITextItem ti, IStyle style, out StringAlignmentEx position, out StringLineAlignmentEx align, out TextJustify justify )
		{
			justify = Converters.TextJustifyFromString( style.TextJustify );
			var itemCheckBox = ti as ICheckBox;
			if ( itemCheckBox == null )
			{
				position = StyleExtensions.GetHorizontalAlignment( style, ti.Value );
				align = StyleExtensions.GetVerticalAlignment( style, ti.Value );
				return;
			}

			var checkAlignment = itemCheckBox.CheckAlignment;
			switch ( checkAlignment )
			{
				case CheckAlignment.TopRight:
				case CheckAlignment.BottomRight:
				case CheckAlignment.MiddleRight:
					position = StringAlignmentEx.Far;
					break;
				case CheckAlignment.TopCenter:
				case CheckAlignment.BottomCenter:
				case CheckAlignment.MiddleCenter:
					position = StringAlignmentEx.Center;
					break;
				default:
					position = StringAlignmentEx.Near;
					break;
			}

			switch ( checkAlignment )
			{
				case CheckAlignment.BottomLeft:
				case CheckAlignment.BottomRight:
				case CheckAlignment.BottomCenter:
					align = StringLineAlignmentEx.Far;
					break;
				case CheckAlignment.TopLeft:
				case CheckAlignment.TopRight:
				case CheckAlignment.TopCenter:
					align = StringLineAlignmentEx.Near;
					break;
				default:
					align = StringLineAlignmentEx.Center;
					break;
			}
		}

		/// <summary>
		/// Builds a matrix that rotates text about its layout origin and moves the rotated bounds
		/// so their top-left sits at the layout location plus the alignment offset. The text size
		/// is first capped to the layout size, with the axes swapped for vertical angles or
		/// vertical text.
		/// </summary>
		internal static Matrix3x2 GetTextRotationMatrix( float rotateDegree, StringAlignmentEx align, StringLineAlignmentEx lineAlign, RectangleF layoutLocation, SizeF textRawSize, bool isVerticalText = false )
		{

			float widthForLocation, heightForLocation;
			if ( ReportItemExtensions.IsVerticalAngled( rotateDegree ) || isVerticalText )
			{
				widthForLocation = Math.Min( textRawSize.Width, layoutLocation.Height );
				heightForLocation = Math.Min( textRawSize.Height, layoutLocation.Width );
			}
			else
			{
				widthForLocation = Math.Min( textRawSize.Width, layoutLocation.Width );
				heightForLocation = Math.Min( textRawSize.Height, layoutLocation.Height );
			}

			var rotateRect = TextContentRangeExtensions.GetRotatedBounds( widthForLocation, heightForLocation, rotateDegree );
			var rotatedRectLocation = rotateRect.Location;

			// Far places the rotated box against the right or bottom edge, Center splits the
			// leftover space, and Near uses zero. Example: layout width 1000 and rotated width 400
			// give 600 for Far and 300 for Center.
			var xOffsetRelativeToParent =
				align == StringAlignmentEx.Far ? layoutLocation.Width - rotateRect.Width :
				align == StringAlignmentEx.Center ?
					( layoutLocation.Width - rotateRect.Width ) / 2 : 0;

			var yOffsetRelativeToParent =
				lineAlign == StringLineAlignmentEx.Far ? layoutLocation.Height - rotateRect.Height :
				lineAlign == StringLineAlignmentEx.Center ?
					( layoutLocation.Height - rotateRect.Height ) / 2 : 0;

			var layoutLoc = layoutLocation.Location;

			// The steps are applied in order: move the layout origin to 0,0, rotate, then
			// translate back by the layout location minus the rotated bounds' offset plus the
			// alignment offset.
			var resultMatrix = MatrixEx.Translate(
				MatrixEx.RotateDeg(
					Matrix3x2.CreateTranslation( -layoutLoc.X, -layoutLoc.Y ),
					rotateDegree,
					MatrixOrderEx.Append ),
				layoutLoc.X - rotatedRectLocation.X + xOffsetRelativeToParent,
				layoutLoc.Y - rotatedRectLocation.Y + yOffsetRelativeToParent,
				MatrixOrderEx.Append ); // World/Flat -> Item -> Rotate -> Location

			return resultMatrix;
		}

		/// <summary>
		/// Looks for an ILayoutSection ancestor. When one exists, the area counts as split unless
		/// it is both the first and last vertical fragment; without one, it is never split.
		/// </summary>
		private static bool IsSplitInSection( ILayoutArea ala )
		{
			for ( var currentParent = ala.Parent; currentParent != null; currentParent = currentParent.Parent )
			{
				if ( currentParent is ILayoutSection )
				{
					return !ala.IsFirstVertically || !ala.IsLastVertically;
				}
			}

			return false;
		}


		/// <summary>
		/// True only for an ITextBox with CanGrow that is not split across a section.
		/// </summary>
		private static bool IsGrowingTextBox( ITextItem instance, ILayoutArea layoutArea )
		{
			return ( instance is ITextBox )
				   && ( ( ITextBox )instance ).CanGrow
				   && !IsSplitInSection( layoutArea );
		}

		/// <summary>
		/// Exact, case-sensitive names only; null, empty or unknown text gives NoWrap.
		/// </summary>
		private static GrapeCity.ActiveReports.Drawing.WrapMode ParseWrapMode( string wrapMode )
		{
			if ( !string.IsNullOrEmpty( wrapMode ) )
			{
				switch ( wrapMode )
				{
				case "NoWrap":
					return GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
				case "WordWrap":
					return GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap;
				case "CharWrap":
					return GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap;
				}
			}
			return GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
		}

		/// <summary>
		/// Exact, case-sensitive names only; null, empty or unknown text gives None.
		/// </summary>
		private static UprightTextMode ParseUprightTextMode( string x )
		{
			if ( !string.IsNullOrEmpty( x ) )
			{
				switch ( x )
				{
				case "None":
					return UprightTextMode.None;
				case "Digits":
					return UprightTextMode.Digits;
				case "DigitsAndLatinLetters":
					return UprightTextMode.DigitsAndLatinLetters;
				}
			}
			return UprightTextMode.None;
		}
	}
}

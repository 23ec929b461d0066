/*
 * Builds, once, a tree of static coders for a section-report chart control and for every chart
 * object nested in it, and exposes the root as Instance. Each coder is assembled by chaining Prop
 * calls on a JsonCoders builder. Every property is named by an expression tree over its getter,
 * which is found with reflection, and is paired with a value coder that often carries a default.
 * Small coders such as fonts, lines, backdrops and points are built first and then reused inside
 * larger ones such as axes, chart areas, series and legends. The order of assignments in the
 * static constructor is therefore a dependency order, because a static field read before it is
 * assigned is still null. A few coders are wrapped by Coders.Pipe with extra delegates, and a few
 * properties go through named getter and setter pairs instead of expressions.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
	static partial class ChartCoders {
		// The coders the static constructor builds (declared as ChartCoders.cs, the source form of this file, declares them).
		private static readonly Coder<GrapeCity.ActiveReports.Chart.FontInfo> FontInfoCoder;
		/// <summary>
		/// Built from the EncodeImage and DecodeImage delegates rather than a builder. It must be
		/// assigned before BackdropCoder and BackdropItemCoder, because their Picture property
		/// wraps it in Coders.Default and would otherwise capture null.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Drawing.Image> ImageCoder;
		/// <summary>
		/// Shared by every property typed Backdrop: the backdrop of PlaneItem, WallRange,
		/// LabelInfo, Marker, AnnotationTextBar, Title and the chart control itself. A change to
		/// its defaults therefore reaches all of these at once.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Graphics.Backdrop> BackdropCoder;
		/// <summary>
		/// Used for the Backdrop of ChartArea and Legend, whose property type is BackdropItem
		/// rather than Backdrop. It repeats the Backdrop property list with its own separate chain.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.BackdropItem> BackdropItemCoder;
		/// <summary>
		/// The most reused leaf coder. It serves Border.Line, Tick.Line and Tick.GridLine,
		/// AxisBase.Line, ChartArea.SeriesLine, LabelInfo.Border, Marker.Line, AnnotationLine.Line
		/// and AnnotationTextBar.Line, so it is built before any of them.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Graphics.Line> LineCoder;
		/// <summary>
		/// Used for the Border properties of WallRange, ChartArea, Title and Legend and for
		/// ChartControl.ChartBorder. It depends on LineCoder for its nested Line property.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Border> ChartBorderCoder;
		/// <summary>
		/// Read only by the chart control's GridLayout property near the end of the constructor.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.GridLayout> GridLayoutCoder;
		/// <summary>
		/// Built from the EncodePadding and DecodePadding delegates. It is used only for
		/// ChartArea.Padding.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Padding> PaddingCoder;
		/// <summary>
		/// Typed for PlaneItem and reused for all three ChartArea walls: WallXZ, WallXY and WallYZ.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.PlaneItem> WallCoder;
		/// <summary>
		/// Reused for both AxisBase.MajorTick and AxisBase.MinorTick, so the two ticks share one
		/// property list and one set of defaults.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Tick> TickCoder;
		/// <summary>
		/// Not used directly as a property coder. ChartArea's Axes property wraps it in
		/// Coders.Collection, so each element of the axes collection goes through it.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.AxisBase> AxisBaseCoder;
		/// <summary>
		/// Wrapped in Coders.Collection for ChartArea.WallRanges, so each range in that collection
		/// is handled by this coder.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.WallRange> WallRangeCoder;
		/// <summary>
		/// Used only for Light.Source inside the chart area's inline Light coder.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Graphics.Point3d> Point3dCoder;
		/// <summary>
		/// Used for AnnotationLine.StartPoint and AnnotationLine.EndPoint and for
		/// AnnotationTextBar.AnchorPoint.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Graphics.Point2d> Point2dCoder;
		/// <summary>
		/// Wrapped in Coders.Collection for ChartControl.ChartAreas. It is itself a Pipe over the
		/// class coder, so each area also passes through SetChartAreaAxesSerialized and
		/// DecodeChartArea.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.ChartArea> ChartAreaCoder;
		/// <summary>
		/// Used for Marker.Label. It is assigned before MarkerCoder for that reason.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.LabelInfo> LabelInfoCoder;
		/// <summary>
		/// Covers Backdrop, Label, Line, Size, Style, LabelDistanceFactor and AntiAliasMode. Size
		/// is given plain Coders.Int32 with no default value.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Marker> MarkerCoder;
		/// <summary>
		/// Typed CustomProperties like SeriesPropertiesCoder, but built from EncodeCustomProperties
		/// and DecodeCustomProperties. DataPoint.Properties uses this one, so swapping the two
		/// fields would route point properties through the style pair.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.CustomProperties> PointPropertiesCoder;
		/// <summary>
		/// Built from EncodeStyleProperties and DecodeStyleProperties. It is used only for
		/// Series.Properties.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.CustomProperties> SeriesPropertiesCoder;
		/// <summary>
		/// Built from delegates and used for DataPoint.YValues.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.DoubleArray> DoubleArrayCoder;
		/// <summary>
		/// Built from EncodeNullableBool and DecodeNullableBool for the NullableBoolean type. It is
		/// used for DataPoint.DisplayInLegend, whereas Series.DisplayInLegend is a plain bool.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.NullableBoolean> NullableBool;
		/// <summary>
		/// Wrapped in Coders.Collection for Series.Points, so each point of a series goes through
		/// it.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.DataPoint> PointCoder;
		/// <summary>
		/// Wrapped in Coders.Collection for Series.Annotations. Each element is dispatched to the
		/// Line or TextBar subclass branch.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Annotations.Annotation> AnnotationCoder;
		/// <summary>
		/// Wrapped in Coders.Collection for ChartControl.Series. It is a Pipe over the class coder
		/// with SetSeriesAnnotations and DecodeSeriesAnnotations.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Series> SeriesCoder;
		/// <summary>
		/// Used for Legend.Footer, Legend.Header and ChartControl.Titles, so it must be assigned
		/// before LegendCoder.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Title> TitleCoder;
		/// <summary>
		/// Wrapped in Coders.Collection for ChartControl.Legends.
		/// </summary>
		private static readonly Coder<GrapeCity.ActiveReports.Chart.Legend> LegendCoder;
		/// <summary>
		/// The only public coder and the root of the tree. It is assigned last, after every coder
		/// it embeds has been built.
		/// </summary>
		public static readonly Coder<GrapeCity.ActiveReports.SectionReportModel.ChartControl> Instance;

		/// <summary>
		/// The runtime runs this once, before Instance or any other static member is first read.
		/// Each GetMethod call asks for a zero-parameter getter by its accessor name, public or
		/// not. If a getter is not found, GetMethod returns null and Expression.Property throws;
		/// that exception then surfaces as a TypeInitializationException on every later use of the
		/// class.
		/// </summary>
		static ChartCoders() {
			// The font coder handles two properties, Angle with a zero default and Color with a
			// black default. The finished class coder is not stored directly but passed to
			// Coders.Pipe together with EncodeFont and DecodeFont.
			var builder0 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.FontInfo>();
			// Each property gets its own fresh parameter. The lambda built over it only reads
			// through the getter and is how the builder is told which property the value coder
			// belongs to.
			var x0 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.FontInfo), "x");
			// Coders.FloatDefZero pairs the float coder with 0 as the default angle.
			var builder = builder0.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.FontInfo, float>>(Expression.Property(x0, typeof(GrapeCity.ActiveReports.Chart.FontInfo).GetMethod("get_Angle", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x0), Coders.FloatDefZero);
			var x1 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.FontInfo), "x");
			// Color.Black is the default colour handed to Coders.Color. End closes the FontInfo
			// class coder, and Pipe combines it with the two font delegates, so AxisBase,
			// LabelInfo, AnnotationTextBar, Title and Legend all share this wrapped form.
			FontInfoCoder = Coders.Pipe(builder.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.FontInfo, Color>>(Expression.Property(x1, typeof(GrapeCity.ActiveReports.Chart.FontInfo).GetMethod("get_Color", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x1), Coders.Color(Color.Black)).End(), EncodeFont, DecodeFont);
			// Assigned here, ahead of both backdrop chains, because those chains read ImageCoder
			// when they reach their Picture property.
			ImageCoder = new Coder<GrapeCity.ActiveReports.Chart.Drawing.Image>(EncodeImage, DecodeImage);
			// The Backdrop chain adds seven properties in order: Alpha, Color, Color2, Gradient,
			// Pattern, Picture, PictureAlignment and then Style. Each call returns a new builder,
			// which is why every step is kept in its own numbered variable.
			var builder1 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>();
			var x2 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// Alpha is a byte, so it ranges from 0 to 255. The default passed to Coders.Default is
			// 255, the top of that range.
			var builder2 = builder1.Prop<byte>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, byte>>(Expression.Property(x2, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Alpha", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x2), Coders.Default(Coders.UInt8, (byte)255));
			var x3 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// Color gets White as its default, while Color2 on the next property gets SteelBlue,
			// so the two colours of a backdrop have different defaults.
			var builder3 = builder2.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, Color>>(Expression.Property(x3, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Color", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x3), Coders.Color(Color.White));
			var x4 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// Color2 defaults to SteelBlue. The same default is repeated on the BackdropItem
			// chain.
			var builder4 = builder3.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, Color>>(Expression.Property(x4, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Color2", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x4), Coders.Color(Color.SteelBlue));
			var x5 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// default(GradientType) is the enum's zero value, whichever member that is. The same
			// zero default is used again for BackdropItem.
			var builder5 = builder4.Prop<GrapeCity.ActiveReports.Chart.Graphics.GradientType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, GrapeCity.ActiveReports.Chart.Graphics.GradientType>>(Expression.Property(x5, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Gradient", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x5), Coders.Enum(default(GrapeCity.ActiveReports.Chart.Graphics.GradientType)));
			var x6 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// Pattern defaults to HatchStyle.Percent50, not to the enum's zero value.
			var builder6 = builder5.Prop<GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle>>(Expression.Property(x6, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Pattern", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x6), Coders.Enum(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent50));
			var x7 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			var builder7 = builder6.Prop<GrapeCity.ActiveReports.Chart.Drawing.Image>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, GrapeCity.ActiveReports.Chart.Drawing.Image>>(Expression.Property(x7, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Picture", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x7), Coders.Default(ImageCoder, (GrapeCity.ActiveReports.Chart.Drawing.Image)null));
			var x8 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// PictureAlignment defaults to Centered.
			var builder8 = builder7.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle>>(Expression.Property(x8, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_PictureAlignment", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x8), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Centered));
			var x9 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "x");
			// Style defaults to Solid, and End closes the chain into BackdropCoder. Every later
			// Backdrop-typed property reuses this instance.
			BackdropCoder = builder8.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Backdrop, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle>>(Expression.Property(x9, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Style", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x9), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Solid)).End();
			// The BackdropItem chain repeats the eight Backdrop properties with the same defaults,
			// but it is a separate chain. A default changed on one chain is therefore not changed
			// on the other.
			var builder9 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.BackdropItem>();
			var x10 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// The getter comes from typeof(Backdrop) while the parameter is a BackdropItem.
			// Expression.Property accepts this only when BackdropItem is assignable to Backdrop;
			// otherwise it throws during type initialization.
			var builder10 = builder9.Prop<byte>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, byte>>(Expression.Property(x10, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Alpha", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x10), Coders.Default(Coders.UInt8, (byte)255));
			var x11 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// White, as on the Backdrop chain.
			var builder11 = builder10.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, Color>>(Expression.Property(x11, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Color", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x11), Coders.Color(Color.White));
			var x12 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// SteelBlue, as on the Backdrop chain.
			var builder12 = builder11.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, Color>>(Expression.Property(x12, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Color2", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x12), Coders.Color(Color.SteelBlue));
			var x13 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// Zero enum value, as on the Backdrop chain.
			var builder13 = builder12.Prop<GrapeCity.ActiveReports.Chart.Graphics.GradientType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, GrapeCity.ActiveReports.Chart.Graphics.GradientType>>(Expression.Property(x13, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Gradient", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x13), Coders.Enum(default(GrapeCity.ActiveReports.Chart.Graphics.GradientType)));
			var x14 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// Percent50, as on the Backdrop chain.
			var builder14 = builder13.Prop<GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle>>(Expression.Property(x14, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Pattern", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x14), Coders.Enum(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent50));
			var x15 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			var builder15 = builder14.Prop<GrapeCity.ActiveReports.Chart.Drawing.Image>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, GrapeCity.ActiveReports.Chart.Drawing.Image>>(Expression.Property(x15, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Picture", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x15), Coders.Default(ImageCoder, (GrapeCity.ActiveReports.Chart.Drawing.Image)null));
			var x16 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// Centered, as on the Backdrop chain.
			var builder16 = builder15.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle>>(Expression.Property(x16, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_PictureAlignment", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x16), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Centered));
			var x17 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "x");
			// Solid. End produces BackdropItemCoder, which ChartArea and Legend use for their
			// Backdrop properties.
			BackdropItemCoder = builder16.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.BackdropItem, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle>>(Expression.Property(x17, typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop).GetMethod("get_Style", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x17), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.BackdropStyle.Solid)).End();
			// The Line coder has three properties: Color defaulting to black, Style defaulting to
			// Solid, and Weight defaulting to 1. Its parameters are named c, which affects only
			// how the expressions print.
			var builder17 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Graphics.Line>();
			var x18 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Line), "c");
			var builder18 = builder17.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Line, Color>>(Expression.Property(x18, typeof(GrapeCity.ActiveReports.Chart.Graphics.Line).GetMethod("get_Color", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x18), Coders.Color(Color.Black));
			var x19 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Line), "c");
			// LineStyle.Solid is the default style.
			var builder19 = builder18.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Line, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle>>(Expression.Property(x19, typeof(GrapeCity.ActiveReports.Chart.Graphics.Line).GetMethod("get_Style", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x19), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.Solid));
			var x20 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Line), "c");
			// Weight is an int with default 1. For example, a line of weight 2 differs from the
			// default while a line of weight 1 matches it. End produces LineCoder, which must
			// exist before the Border, Tick and AxisBase chains below.
			LineCoder = builder19.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Line, int>>(Expression.Property(x20, typeof(GrapeCity.ActiveReports.Chart.Graphics.Line).GetMethod("get_Weight", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x20), Coders.Default(Coders.Int32, 1)).End();
			// Border has three properties: ShadowColor defaulting to Gray, ShadowWeight defaulting
			// to 0, and a nested Line.
			var builder20 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Border>();
			var x21 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Border), "c");
			var builder21 = builder20.Prop<Color>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Border, Color>>(Expression.Property(x21, typeof(GrapeCity.ActiveReports.Chart.Border).GetMethod("get_ShadowColor", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x21), Coders.Color(Color.Gray));
			var x22 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Border), "c");
			// ShadowWeight defaults to 0, unlike Line.Weight whose default is 1.
			var builder22 = builder21.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Border, int>>(Expression.Property(x22, typeof(GrapeCity.ActiveReports.Chart.Border).GetMethod("get_ShadowWeight", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x22), Coders.Default(Coders.Int32, 0));
			var x23 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Border), "c");
			// The nested Line is given LineCoder as it is, with no Coders.Default wrapper. The
			// value written for it is therefore decided entirely by LineCoder's own property
			// defaults.
			ChartBorderCoder = builder22.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Border, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x23, typeof(GrapeCity.ActiveReports.Chart.Border).GetMethod("get_Line", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x23), LineCoder).End();
			// GridLayout has two int properties, Rows and Columns, each defaulting to 1. For
			// example, a 2-by-3 grid differs from both defaults, while a 1-by-1 grid matches both.
			var builder23 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.GridLayout>();
			var x24 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.GridLayout), "x");
			var builder24 = builder23.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.GridLayout, int>>(Expression.Property(x24, typeof(GrapeCity.ActiveReports.Chart.GridLayout).GetMethod("get_Rows", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x24), Coders.Default(Coders.Int32, 1));
			var x25 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.GridLayout), "x");
			GridLayoutCoder = builder24.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.GridLayout, int>>(Expression.Property(x25, typeof(GrapeCity.ActiveReports.Chart.GridLayout).GetMethod("get_Columns", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x25), Coders.Default(Coders.Int32, 1)).End();
			// Padding has no property chain. The whole value goes through the EncodePadding and
			// DecodePadding delegates.
			PaddingCoder = new Coder<GrapeCity.ActiveReports.Chart.Padding>(EncodePadding, DecodePadding);
			// The PlaneItem chain has four properties: Width defaulting to 0, Backdrop through
			// BackdropCoder, Visible defaulting to true, and AntiAliasMode.
			var builder25 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.PlaneItem>();
			var x26 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.PlaneItem), "x");
			var builder26 = builder25.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.PlaneItem, float>>(Expression.Property(x26, typeof(GrapeCity.ActiveReports.Chart.PlaneItem).GetMethod("get_Width", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x26), Coders.FloatDefZero);
			var x27 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.PlaneItem), "x");
			var builder27 = builder26.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.PlaneItem, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x27, typeof(GrapeCity.ActiveReports.Chart.PlaneItem).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x27), BackdropCoder);
			var x28 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.PlaneItem), "x");
			// Coders.BoolDefTrue makes true the default for Visible.
			var builder28 = builder27.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.PlaneItem, bool>>(Expression.Property(x28, typeof(GrapeCity.ActiveReports.Chart.PlaneItem).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x28), Coders.BoolDefTrue);
			var x29 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.PlaneItem), "x");
			// AntiAliasMode is read through the getter declared on DrawCustomizableItem; this
			// relies on PlaneItem being assignable to that type. The same inherited getter is used
			// for AxisBase, LabelInfo, Marker, Annotation, Series and Legend, always with default
			// Auto.
			WallCoder = builder28.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.PlaneItem, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x29, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x29), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto)).End();
			// The Tick chain has five properties. Line and GridLine both go through LineCoder,
			// Step defaults to 1, Length to 0, and Visible to true.
			var builder29 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Tick>();
			var x30 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Tick), "x");
			var builder30 = builder29.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Tick, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x30, typeof(GrapeCity.ActiveReports.Chart.Tick).GetMethod("get_Line", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x30), LineCoder);
			var x31 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Tick), "x");
			// GridLine reuses LineCoder, so a tick's grid line and its own line share the same
			// property defaults.
			var builder31 = builder30.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Tick, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x31, typeof(GrapeCity.ActiveReports.Chart.Tick).GetMethod("get_GridLine", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x31), LineCoder);
			var x32 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Tick), "x");
			// Step is a double whose default is 1d. For example, a step of 0.5 differs from the
			// default while a step of 1 matches it.
			var builder32 = builder31.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Tick, double>>(Expression.Property(x32, typeof(GrapeCity.ActiveReports.Chart.Tick).GetMethod("get_Step", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x32), Coders.Default(Coders.Double, 1d));
			var x33 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Tick), "x");
			// Length uses the zero float default.
			var builder33 = builder32.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Tick, float>>(Expression.Property(x33, typeof(GrapeCity.ActiveReports.Chart.Tick).GetMethod("get_Length", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x33), Coders.FloatDefZero);
			var x34 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Tick), "x");
			// End produces TickCoder, which the axis chain reads twice below.
			TickCoder = builder33.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Tick, bool>>(Expression.Property(x34, typeof(GrapeCity.ActiveReports.Chart.Tick).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x34), Coders.BoolDefTrue).End();
			// Abstract takes "Type" instead of Class. The properties added before the first
			// SubClass call are declared on AxisBase, and the Axis and CustomAxis branches named
			// at the end of the chain share them.
			var builder34 = JsonCoders.Abstract<GrapeCity.ActiveReports.Chart.AxisBase>("Type");
			var x35 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Arrow defaults to ArrowType.None.
			var builder35 = builder34.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ArrowType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ArrowType>>(Expression.Property(x35, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Arrow", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x35), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ArrowType.None));
			var x36 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// The inherited DrawCustomizableItem getter with default Auto, as for PlaneItem.
			var builder36 = builder35.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x36, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x36), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto));
			var x37 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// AxisType defaults to Numerical rather than to the enum's zero value.
			var builder37 = builder36.Prop<GrapeCity.ActiveReports.Chart.AxisType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.AxisType>>(Expression.Property(x37, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_AxisType", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x37), Coders.Enum(GrapeCity.ActiveReports.Chart.AxisType.Numerical));
			var x38 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// DisplayScale defaults to false.
			var builder38 = builder37.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x38, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_DisplayScale", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x38), Coders.BoolDefFalse);
			var x39 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// FontInfoCoder, the Pipe-wrapped font coder, is used here for LabelFont and again for
			// TitleFont.
			var builder39 = builder38.Prop<GrapeCity.ActiveReports.Chart.FontInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.FontInfo>>(Expression.Property(x39, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_LabelFont", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x39), FontInfoCoder);
			var x40 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// LabelFormat defaults to the string "{0}", which differs from the "{Value}" default
			// used for LabelInfo.Format.
			var builder40 = builder39.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, string>>(Expression.Property(x40, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_LabelFormat", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x40), Coders.Default(Coders.String, "{0}"));
			var x41 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// LabelsGap defaults to 1.
			var builder41 = builder40.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, int>>(Expression.Property(x41, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_LabelsGap", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x41), Coders.Default(Coders.Int32, 1));
			var x42 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Labels is exposed as a non-generic IEnumerable, and Coders.Collection(Coders.String)
			// handles each element with the string coder.
			var builder42 = builder41.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, IEnumerable>>(Expression.Property(x42, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Labels", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x42), Coders.Collection(Coders.String));
			var x43 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// LabelsAtBottom and LabelsInside both default to false.
			var builder43 = builder42.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x43, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_LabelsAtBottom", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x43), Coders.BoolDefFalse);
			var x44 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			var builder44 = builder43.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x44, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_LabelsInside", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x44), Coders.BoolDefFalse);
			var x45 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// LabelsVisible defaults to true, unlike the two label flags above it.
			var builder45 = builder44.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x45, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_LabelsVisible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x45), Coders.BoolDefTrue);
			var x46 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// The axis line uses LineCoder with no Default wrapper.
			var builder46 = builder45.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x46, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Line", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x46), LineCoder);
			var x47 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// MajorTick goes through TickCoder, so tick Step, Length and Visible defaults apply
			// inside it.
			var builder47 = builder46.Prop<GrapeCity.ActiveReports.Chart.Tick>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.Tick>>(Expression.Property(x47, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_MajorTick", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x47), TickCoder);
			var x48 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Max defaults to double.NaN, as do Min, Position and TickOffset. With IEEE comparison
			// NaN == NaN is false, while double.Equals treats two NaNs as equal, so which
			// comparison Coders.Default uses decides how a NaN value is matched to this default.
			var builder48 = builder47.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, double>>(Expression.Property(x48, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Max", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x48), Coders.Default(Coders.Double, double.NaN));
			var x49 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Min also defaults to NaN.
			var builder49 = builder48.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, double>>(Expression.Property(x49, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Min", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x49), Coders.Default(Coders.Double, double.NaN));
			var x50 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// After MinorTick the chain adds a property named Name. It goes through the
			// GetAxisBaseName and SetAxisBaseName delegates with Coders.OptionalString instead of
			// an expression over a getter.
			var builder50 = builder49.Prop<GrapeCity.ActiveReports.Chart.Tick>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.Tick>>(Expression.Property(x50, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_MinorTick", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x50), TickCoder).Prop<string>("Name", GetAxisBaseName, SetAxisBaseName, Coders.OptionalString);
			var x51 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Position defaults to NaN.
			var builder51 = builder50.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, double>>(Expression.Property(x51, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Position", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x51), Coders.Default(Coders.Double, double.NaN));
			var x52 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Scale defaults to 1d.
			var builder52 = builder51.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, double>>(Expression.Property(x52, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Scale", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x52), Coders.Default(Coders.Double, 1d));
			var x53 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// SmartLabels defaults to true.
			var builder53 = builder52.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x53, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_SmartLabels", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x53), Coders.BoolDefTrue);
			var x54 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// StaggerLabels defaults to false.
			var builder54 = builder53.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x54, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_StaggerLabels", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x54), Coders.BoolDefFalse);
			var x55 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// TickOffset defaults to NaN.
			var builder55 = builder54.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, double>>(Expression.Property(x55, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_TickOffset", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x55), Coders.Default(Coders.Double, double.NaN));
			var x56 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// The axis title string uses Coders.OptionalString rather than a Default wrapper.
			var builder56 = builder55.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, string>>(Expression.Property(x56, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Title", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x56), Coders.OptionalString);
			var x57 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// TitleFont reuses FontInfoCoder.
			var builder57 = builder56.Prop<GrapeCity.ActiveReports.Chart.FontInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.FontInfo>>(Expression.Property(x57, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_TitleFont", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x57), FontInfoCoder);
			var x58 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.AxisBase), "x");
			// Visible defaults to true. Then the Axis and CustomAxis branches are each opened and
			// closed with no properties of their own, so both use only the AxisBase list. End
			// produces AxisBaseCoder.
			AxisBaseCoder = builder57.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.AxisBase, bool>>(Expression.Property(x58, typeof(GrapeCity.ActiveReports.Chart.AxisBase).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x58), Coders.BoolDefTrue).SubClass<GrapeCity.ActiveReports.Chart.Axis>("Axis").EndSubclass().SubClass<GrapeCity.ActiveReports.Chart.CustomAxis>("CustomAxis").EndSubclass().End();
			// WallRange starts with a property named AdjacentAxes, a string collection read
			// through GetAdjacentAxisNames and written through SetWallRangeAxes.
			var builder58 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.WallRange>().Prop<IEnumerable>("AdjacentAxes", GetAdjacentAxisNames, SetWallRangeAxes, Coders.Collection(Coders.String));
			var x59 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.WallRange), "x");
			// Backdrop uses BackdropCoder.
			var builder59 = builder58.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.WallRange, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x59, typeof(GrapeCity.ActiveReports.Chart.WallRange).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x59), BackdropCoder);
			var x60 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.WallRange), "x");
			var builder60 = builder59.Prop<GrapeCity.ActiveReports.Chart.Border>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.WallRange, GrapeCity.ActiveReports.Chart.Border>>(Expression.Property(x60, typeof(GrapeCity.ActiveReports.Chart.WallRange).GetMethod("get_Border", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x60), ChartBorderCoder);
			var x61 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.WallRange), "x");
			// EndValue defaults to zero. The chain then adds a property named PrimaryAxis through
			// GetPrimaryAxisName and SetPrimaryAxisName with an optional string coder.
			var builder61 = builder60.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.WallRange, double>>(Expression.Property(x61, typeof(GrapeCity.ActiveReports.Chart.WallRange).GetMethod("get_EndValue", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x61), Coders.DoubleDefZero).Prop<string>("PrimaryAxis", GetPrimaryAxisName, SetPrimaryAxisName, Coders.OptionalString);
			var x62 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.WallRange), "x");
			// DrawOnTopOfGridLines defaults to false.
			var builder62 = builder61.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.WallRange, bool>>(Expression.Property(x62, typeof(GrapeCity.ActiveReports.Chart.WallRange).GetMethod("get_DrawOnTopOfGridLines", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x62), Coders.BoolDefFalse);
			var x63 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.WallRange), "x");
			// StartValue, like EndValue, defaults to zero. For example, a range with StartValue 10
			// and EndValue 20 differs from both defaults.
			var builder63 = builder62.Prop<double>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.WallRange, double>>(Expression.Property(x63, typeof(GrapeCity.ActiveReports.Chart.WallRange).GetMethod("get_StartValue", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x63), Coders.DoubleDefZero);
			var x64 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.WallRange), "x");
			// Visible defaults to true. End produces WallRangeCoder, which ChartArea.WallRanges
			// uses.
			WallRangeCoder = builder63.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.WallRange, bool>>(Expression.Property(x64, typeof(GrapeCity.ActiveReports.Chart.WallRange).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x64), Coders.BoolDefTrue).End();
			// Point3d has X, Y and Z, each a float defaulting to zero. For example, the point (0,
			// 0, 0) matches every default, while (1, 0, 0) differs only in X.
			var builder64 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Graphics.Point3d>();
			var x65 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Point3d), "x");
			var builder65 = builder64.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Point3d, float>>(Expression.Property(x65, typeof(GrapeCity.ActiveReports.Chart.Graphics.Point3d).GetMethod("get_X", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x65), Coders.FloatDefZero);
			var x66 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Point3d), "x");
			var builder66 = builder65.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Point3d, float>>(Expression.Property(x66, typeof(GrapeCity.ActiveReports.Chart.Graphics.Point3d).GetMethod("get_Y", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x66), Coders.FloatDefZero);
			var x67 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Point3d), "x");
			Point3dCoder = builder66.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Point3d, float>>(Expression.Property(x67, typeof(GrapeCity.ActiveReports.Chart.Graphics.Point3d).GetMethod("get_Z", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x67), Coders.FloatDefZero).End();
			// Point2d has X and Y, each defaulting to zero. It is needed later by the annotation
			// branches.
			var builder67 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Graphics.Point2d>();
			var x68 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Point2d), "x");
			var builder68 = builder67.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Point2d, float>>(Expression.Property(x68, typeof(GrapeCity.ActiveReports.Chart.Graphics.Point2d).GetMethod("get_X", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x68), Coders.FloatDefZero);
			var x69 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Point2d), "x");
			// End produces Point2dCoder.
			Point2dCoder = builder68.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Graphics.Point2d, float>>(Expression.Property(x69, typeof(GrapeCity.ActiveReports.Chart.Graphics.Point2d).GetMethod("get_Y", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x69), Coders.FloatDefZero).End();
			// ChartArea starts with a property named Axes, read through GetChartAreaAxes and
			// written through SetChartAreaAxes. Each element goes through AxisBaseCoder, so that
			// coder must already be assigned.
			var builder69 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.ChartArea>().Prop<IEnumerable>("Axes", GetChartAreaAxes, SetChartAreaAxes, Coders.Collection(AxisBaseCoder));
			var x70 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// The area's Backdrop is a BackdropItem and therefore uses BackdropItemCoder, not
			// BackdropCoder.
			var builder70 = builder69.Prop<GrapeCity.ActiveReports.Chart.BackdropItem>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.BackdropItem>>(Expression.Property(x70, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x70), BackdropItemCoder);
			var x71 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// Border uses ChartBorderCoder.
			var builder71 = builder70.Prop<GrapeCity.ActiveReports.Chart.Border>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Border>>(Expression.Property(x71, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_Border", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x71), ChartBorderCoder);
			var x72 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// Padding uses the delegate-based PaddingCoder.
			var builder72 = builder71.Prop<GrapeCity.ActiveReports.Chart.Padding>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Padding>>(Expression.Property(x72, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_Padding", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x72), PaddingCoder);
			var x73 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			Expression<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Light>> option0 = Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Light>>(Expression.Property(x73, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_Light", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x73);
			var builder73 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Light>();
			var x74 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Light), "x");
			// DirectionalRatio defaults to 0.5f.
			var builder74 = builder73.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Light, float>>(Expression.Property(x74, typeof(GrapeCity.ActiveReports.Chart.Light).GetMethod("get_DirectionalRatio", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x74), Coders.Default(Coders.Float, 0.5f));
			var x75 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Light), "x");
			// Source is a Point3d and uses Point3dCoder.
			var builder75 = builder74.Prop<GrapeCity.ActiveReports.Chart.Graphics.Point3d>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Light, GrapeCity.ActiveReports.Chart.Graphics.Point3d>>(Expression.Property(x75, typeof(GrapeCity.ActiveReports.Chart.Light).GetMethod("get_Source", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x75), Point3dCoder);
			var x76 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Light), "x");
			// The ChartArea chain resumes from builder72 with the Light property. Its coder is the
			// Light chain finished inline with Type defaulting to the zero LightType value, and
			// this coder is not kept in any field.
			var builder76 = builder72.Prop<GrapeCity.ActiveReports.Chart.Light>(option0, builder75.Prop<GrapeCity.ActiveReports.Chart.LightType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Light, GrapeCity.ActiveReports.Chart.LightType>>(Expression.Property(x76, typeof(GrapeCity.ActiveReports.Chart.Light).GetMethod("get_Type", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x76), Coders.Enum(default(GrapeCity.ActiveReports.Chart.LightType))).End());
			var x77 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// This uses the GetMethod overload that takes only a name and parameter types, which
			// searches public methods only. It also uses the getter declared on
			// DrawCustomizableComponent, so the ChartArea parameter must be assignable to that
			// type.
			var builder77 = builder76.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, string>>(Expression.Property(x77, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableComponent).GetMethod("get_Name", new Type[] {  })), x77), Coders.OptionalString);
			var x78 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			Expression<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Projection>> option1 = Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Projection>>(Expression.Property(x78, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_Projection", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x78);
			// A separate chain for Projection. The variables builder78 to builder82 do not extend
			// the ChartArea chain, which stays at builder77.
			var builder78 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Projection>();
			var x79 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Projection), "x");
			// ProjectionType defaults to Orthogonal.
			var builder79 = builder78.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Projection, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType>>(Expression.Property(x79, typeof(GrapeCity.ActiveReports.Chart.Projection).GetMethod("get_ProjectionType", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x79), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType.Orthogonal));
			var x80 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Projection), "x");
			// ProjectionDX and ProjectionDY both default to 0.1f.
			var builder80 = builder79.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Projection, float>>(Expression.Property(x80, typeof(GrapeCity.ActiveReports.Chart.Projection).GetMethod("get_ProjectionDX", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x80), Coders.Default(Coders.Float, 0.1f));
			var x81 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Projection), "x");
			var builder81 = builder80.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Projection, float>>(Expression.Property(x81, typeof(GrapeCity.ActiveReports.Chart.Projection).GetMethod("get_ProjectionDY", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x81), Coders.Default(Coders.Float, 0.1f));
			var x82 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Projection), "x");
			// HorizontalRotation defaults to zero.
			var builder82 = builder81.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Projection, float>>(Expression.Property(x82, typeof(GrapeCity.ActiveReports.Chart.Projection).GetMethod("get_HorizontalRotation", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x82), Coders.FloatDefZero);
			var x83 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Projection), "x");
			// The ChartArea chain resumes from builder77 with the Projection property. The inline
			// Projection coder is closed with VerticalRotation defaulting to zero, and it is not
			// stored in a field.
			var builder83 = builder77.Prop<GrapeCity.ActiveReports.Chart.Projection>(option1, builder82.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Projection, float>>(Expression.Property(x83, typeof(GrapeCity.ActiveReports.Chart.Projection).GetMethod("get_VerticalRotation", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x83), Coders.FloatDefZero).End());
			var x84 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// SeriesLine uses LineCoder.
			var builder84 = builder83.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x84, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_SeriesLine", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x84), LineCoder);
			var x85 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// SwapAxesDirection defaults to false.
			var builder85 = builder84.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, bool>>(Expression.Property(x85, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_SwapAxesDirection", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x85), Coders.BoolDefFalse);
			var x86 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// WallRanges is a collection, and each element goes through WallRangeCoder.
			var builder86 = builder85.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, IEnumerable>>(Expression.Property(x86, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_WallRanges", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x86), Coders.Collection(WallRangeCoder));
			var x87 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// WallXZ, WallXY and WallYZ are three separate properties that share the one WallCoder
			// instance.
			var builder87 = builder86.Prop<GrapeCity.ActiveReports.Chart.PlaneItem>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.PlaneItem>>(Expression.Property(x87, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_WallXZ", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x87), WallCoder);
			var x88 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			var builder88 = builder87.Prop<GrapeCity.ActiveReports.Chart.PlaneItem>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.PlaneItem>>(Expression.Property(x88, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_WallXY", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x88), WallCoder);
			var x89 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			var builder89 = builder88.Prop<GrapeCity.ActiveReports.Chart.PlaneItem>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, GrapeCity.ActiveReports.Chart.PlaneItem>>(Expression.Property(x89, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_WallYZ", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x89), WallCoder);
			var x90 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.ChartArea), "x");
			// ZDepthRatio defaults to 1f. The finished class coder is passed to Coders.Pipe with
			// SetChartAreaAxesSerialized and DecodeChartArea, and the result becomes
			// ChartAreaCoder.
			ChartAreaCoder = Coders.Pipe(builder89.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.ChartArea, float>>(Expression.Property(x90, typeof(GrapeCity.ActiveReports.Chart.ChartArea).GetMethod("get_ZDepthRatio", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x90), Coders.Default(Coders.Float, 1f)).End(), SetChartAreaAxesSerialized, DecodeChartArea);
			// LabelInfo has six properties: Alignment defaulting to Center, AntiAliasMode,
			// Backdrop, Border, Font and Format.
			var builder90 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.LabelInfo>();
			var x91 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.LabelInfo), "x");
			// Alignment defaults to Center here, while Title uses Top for the same enum.
			var builder91 = builder90.Prop<GrapeCity.ActiveReports.Chart.Alignment>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.LabelInfo, GrapeCity.ActiveReports.Chart.Alignment>>(Expression.Property(x91, typeof(GrapeCity.ActiveReports.Chart.LabelInfo).GetMethod("get_Alignment", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x91), Coders.Enum(GrapeCity.ActiveReports.Chart.Alignment.Center));
			var x92 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.LabelInfo), "x");
			// The inherited DrawCustomizableItem getter with default Auto.
			var builder92 = builder91.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.LabelInfo, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x92, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x92), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto));
			var x93 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.LabelInfo), "x");
			// Backdrop uses BackdropCoder.
			var builder93 = builder92.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.LabelInfo, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x93, typeof(GrapeCity.ActiveReports.Chart.LabelInfo).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x93), BackdropCoder);
			var x94 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.LabelInfo), "x");
			// LabelInfo.Border is typed Line, not Border, so it uses LineCoder rather than
			// ChartBorderCoder.
			var builder94 = builder93.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.LabelInfo, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x94, typeof(GrapeCity.ActiveReports.Chart.LabelInfo).GetMethod("get_Border", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x94), LineCoder);
			var x95 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.LabelInfo), "x");
			// Font reuses FontInfoCoder.
			var builder95 = builder94.Prop<GrapeCity.ActiveReports.Chart.FontInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.LabelInfo, GrapeCity.ActiveReports.Chart.FontInfo>>(Expression.Property(x95, typeof(GrapeCity.ActiveReports.Chart.LabelInfo).GetMethod("get_Font", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x95), FontInfoCoder);
			var x96 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.LabelInfo), "x");
			// Format defaults to "{Value}". End produces LabelInfoCoder, which Marker.Label needs
			// next.
			LabelInfoCoder = builder95.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.LabelInfo, string>>(Expression.Property(x96, typeof(GrapeCity.ActiveReports.Chart.LabelInfo).GetMethod("get_Format", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x96), Coders.Default(Coders.String, "{Value}")).End();
			// Marker has seven properties, built in the order they are listed on MarkerCoder's
			// field.
			var builder96 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Marker>();
			var x97 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// Backdrop uses BackdropCoder.
			var builder97 = builder96.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x97, typeof(GrapeCity.ActiveReports.Chart.Marker).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x97), BackdropCoder);
			var x98 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// Label reads LabelInfoCoder, which was assigned just above.
			var builder98 = builder97.Prop<GrapeCity.ActiveReports.Chart.LabelInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, GrapeCity.ActiveReports.Chart.LabelInfo>>(Expression.Property(x98, typeof(GrapeCity.ActiveReports.Chart.Marker).GetMethod("get_Label", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x98), LabelInfoCoder);
			var x99 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// Line uses LineCoder.
			var builder99 = builder98.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x99, typeof(GrapeCity.ActiveReports.Chart.Marker).GetMethod("get_Line", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x99), LineCoder);
			var x100 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// Size gets plain Coders.Int32 with no Default wrapper, unlike the other int
			// properties in the constructor.
			var builder100 = builder99.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, int>>(Expression.Property(x100, typeof(GrapeCity.ActiveReports.Chart.Marker).GetMethod("get_Size", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x100), Coders.Int32);
			var x101 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// Style defaults to MarkerStyle.Square.
			var builder101 = builder100.Prop<GrapeCity.ActiveReports.Chart.MarkerStyle>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, GrapeCity.ActiveReports.Chart.MarkerStyle>>(Expression.Property(x101, typeof(GrapeCity.ActiveReports.Chart.Marker).GetMethod("get_Style", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x101), Coders.Enum(GrapeCity.ActiveReports.Chart.MarkerStyle.Square));
			var x102 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// LabelDistanceFactor defaults to zero.
			var builder102 = builder101.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, float>>(Expression.Property(x102, typeof(GrapeCity.ActiveReports.Chart.Marker).GetMethod("get_LabelDistanceFactor", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x102), Coders.FloatDefZero);
			var x103 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Marker), "x");
			// The inherited AntiAliasMode getter with default Auto. End produces MarkerCoder.
			MarkerCoder = builder102.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Marker, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x103, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x103), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto)).End();
			// The two CustomProperties coders are built side by side from different delegate
			// pairs. Which pair a property gets depends only on which field it is given below.
			PointPropertiesCoder = new Coder<GrapeCity.ActiveReports.Chart.CustomProperties>(EncodeCustomProperties, DecodeCustomProperties);
			SeriesPropertiesCoder = new Coder<GrapeCity.ActiveReports.Chart.CustomProperties>(EncodeStyleProperties, DecodeStyleProperties);
			// DoubleArray is handled entirely by its delegate pair.
			DoubleArrayCoder = new Coder<GrapeCity.ActiveReports.Chart.DoubleArray>(EncodeDoubleArray, DecodeDoubleArray);
			// NullableBoolean is handled entirely by its delegate pair.
			NullableBool = new Coder<GrapeCity.ActiveReports.Chart.NullableBoolean>(EncodeNullableBool, DecodeNullableBool);
			// DataPoint has six properties: DisplayInLegend, IsEmpty, LegendText, Properties,
			// XValue and YValues.
			var builder103 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.DataPoint>();
			var x104 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.DataPoint), "x");
			// DisplayInLegend is a NullableBoolean on a point, so it uses NullableBool with no
			// Default wrapper.
			var builder104 = builder103.Prop<GrapeCity.ActiveReports.Chart.NullableBoolean>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.DataPoint, GrapeCity.ActiveReports.Chart.NullableBoolean>>(Expression.Property(x104, typeof(GrapeCity.ActiveReports.Chart.DataPoint).GetMethod("get_DisplayInLegend", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x104), NullableBool);
			var x105 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.DataPoint), "x");
			// IsEmpty defaults to false.
			var builder105 = builder104.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.DataPoint, bool>>(Expression.Property(x105, typeof(GrapeCity.ActiveReports.Chart.DataPoint).GetMethod("get_IsEmpty", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x105), Coders.BoolDefFalse);
			var x106 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.DataPoint), "x");
			// LegendText uses the optional string coder.
			var builder106 = builder105.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.DataPoint, string>>(Expression.Property(x106, typeof(GrapeCity.ActiveReports.Chart.DataPoint).GetMethod("get_LegendText", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x106), Coders.OptionalString);
			var x107 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.DataPoint), "x");
			// Properties uses PointPropertiesCoder, not SeriesPropertiesCoder.
			var builder107 = builder106.Prop<GrapeCity.ActiveReports.Chart.CustomProperties>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.DataPoint, GrapeCity.ActiveReports.Chart.CustomProperties>>(Expression.Property(x107, typeof(GrapeCity.ActiveReports.Chart.DataPoint).GetMethod("get_Properties", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x107), PointPropertiesCoder);
			var x108 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.DataPoint), "x");
			// XValue is typed object. It goes through Coders.AsString with a null default, given
			// the explicit object type argument so null binds to object.
			var builder108 = builder107.Prop<object>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.DataPoint, object>>(Expression.Property(x108, typeof(GrapeCity.ActiveReports.Chart.DataPoint).GetMethod("get_XValue", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x108), Coders.Default<object>(Coders.AsString, null));
			var x109 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.DataPoint), "x");
			// YValues uses DoubleArrayCoder. End produces PointCoder, which Series.Points needs.
			PointCoder = builder108.Prop<GrapeCity.ActiveReports.Chart.DoubleArray>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.DataPoint, GrapeCity.ActiveReports.Chart.DoubleArray>>(Expression.Property(x109, typeof(GrapeCity.ActiveReports.Chart.DataPoint).GetMethod("get_YValues", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x109), DoubleArrayCoder).End();
			// Annotation is abstract with "Type", like AxisBase. Only AntiAliasMode is shared; the
			// rest is split between the Line and TextBar branches.
			var builder109 = JsonCoders.Abstract<GrapeCity.ActiveReports.Chart.Annotations.Annotation>("Type");
			var x110 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.Annotation), "x");
			// After the shared AntiAliasMode property, SubClass opens the AnnotationLine branch
			// under the name "Line". From here until EndSubclass the lambdas are typed on
			// AnnotationLine.
			var builder110 = builder109.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.Annotation, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x110, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x110), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto)).SubClass<GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine>("Line");
			var x111 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine), "x");
			// EndPoint uses Point2dCoder.
			var builder111 = builder110.Prop<GrapeCity.ActiveReports.Chart.Graphics.Point2d>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine, GrapeCity.ActiveReports.Chart.Graphics.Point2d>>(Expression.Property(x111, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine).GetMethod("get_EndPoint", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x111), Point2dCoder);
			var x112 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine), "x");
			// Line uses LineCoder.
			var builder112 = builder111.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x112, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine).GetMethod("get_Line", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x112), LineCoder);
			var x113 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine), "x");
			// StartPoint uses Point2dCoder. Then come two properties, StartConnection and
			// EndConnection, each going through its own getter and setter delegates with an
			// optional string coder.
			var builder113 = builder112.Prop<GrapeCity.ActiveReports.Chart.Graphics.Point2d>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine, GrapeCity.ActiveReports.Chart.Graphics.Point2d>>(Expression.Property(x113, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine).GetMethod("get_StartPoint", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x113), Point2dCoder).Prop<string>("StartConnection", GetStartConnectionName, SetStartConnectionName, Coders.OptionalString).Prop<string>("EndConnection", GetEndConnectionName, SetEndConnectionName, Coders.OptionalString);
			var x114 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine), "x");
			// StartConnectionIndex defaults to 0.
			var builder114 = builder113.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine, int>>(Expression.Property(x114, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine).GetMethod("get_StartConnectionIndex", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x114), Coders.Default(Coders.Int32, 0));
			var x115 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine), "x");
			// EndConnectionIndex defaults to 0. EndSubclass closes the Line branch, and SubClass
			// opens the AnnotationTextBar branch named "TextBar".
			var builder115 = builder114.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine, int>>(Expression.Property(x115, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationLine).GetMethod("get_EndConnectionIndex", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x115), Coders.Default(Coders.Int32, 0)).EndSubclass().SubClass<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar>("TextBar");
			var x116 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// AnchorPlacement defaults to the zero value of AnchorPlacementType.
			var builder116 = builder115.Prop<GrapeCity.ActiveReports.Chart.Annotations.AnchorPlacementType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, GrapeCity.ActiveReports.Chart.Annotations.AnchorPlacementType>>(Expression.Property(x116, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_AnchorPlacement", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x116), Coders.Enum(default(GrapeCity.ActiveReports.Chart.Annotations.AnchorPlacementType)));
			var x117 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// Backdrop uses BackdropCoder.
			var builder117 = builder116.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x117, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x117), BackdropCoder);
			var x118 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// Line uses LineCoder.
			var builder118 = builder117.Prop<GrapeCity.ActiveReports.Chart.Graphics.Line>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, GrapeCity.ActiveReports.Chart.Graphics.Line>>(Expression.Property(x118, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_Line", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x118), LineCoder);
			var x119 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// AnchorPoint uses Point2dCoder.
			var builder119 = builder118.Prop<GrapeCity.ActiveReports.Chart.Graphics.Point2d>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, GrapeCity.ActiveReports.Chart.Graphics.Point2d>>(Expression.Property(x119, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_AnchorPoint", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x119), Point2dCoder);
			var x120 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// Width, Height and RotationAngle all default to zero.
			var builder120 = builder119.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, float>>(Expression.Property(x120, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_Width", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x120), Coders.FloatDefZero);
			var x121 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			var builder121 = builder120.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, float>>(Expression.Property(x121, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_Height", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x121), Coders.FloatDefZero);
			var x122 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			var builder122 = builder121.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, float>>(Expression.Property(x122, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_RotationAngle", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x122), Coders.FloatDefZero);
			var x123 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// Font reuses FontInfoCoder.
			var builder123 = builder122.Prop<GrapeCity.ActiveReports.Chart.FontInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, GrapeCity.ActiveReports.Chart.FontInfo>>(Expression.Property(x123, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_Font", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x123), FontInfoCoder);
			var x124 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// Text uses Coders.Default over Coders.String with a null default, rather than
			// Coders.OptionalString.
			var builder124 = builder123.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, string>>(Expression.Property(x124, typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar).GetMethod("get_Text", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x124), Coders.Default(Coders.String, null));
			var x125 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar), "x");
			// Name is read through the public getter declared on MouseEnabledComponent, found with
			// the public-only GetMethod overload. EndSubclass closes the TextBar branch, and End
			// produces AnnotationCoder.
			AnnotationCoder = builder124.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Annotations.AnnotationTextBar, string>>(Expression.Property(x125, typeof(GrapeCity.ActiveReports.Chart.MouseEnabledComponent).GetMethod("get_Name", new Type[] {  })), x125), Coders.OptionalString).EndSubclass().End();
			// Series has fourteen properties, ending with Points, and the result is then wrapped
			// by Pipe.
			var builder125 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Series>();
			var x126 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// Annotations is a collection, and each element goes through AnnotationCoder and its
			// two subclass branches.
			var builder126 = builder125.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, IEnumerable>>(Expression.Property(x126, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_Annotations", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x126), Coders.Collection(AnnotationCoder));
			var x127 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// The inherited AntiAliasMode getter with default Auto.
			var builder127 = builder126.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x127, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x127), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto));
			var x128 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			var builder128 = builder127.Prop<GrapeCity.ActiveReports.Chart.ColorPalette>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, GrapeCity.ActiveReports.Chart.ColorPalette>>(Expression.Property(x128, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_ColorPalette", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x128), Coders.Enum(GrapeCity.ActiveReports.Chart.ColorPalette.Default));
			var x129 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// Series.DisplayInLegend is a plain bool defaulting to true, unlike the
			// NullableBoolean on DataPoint.
			var builder129 = builder128.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, bool>>(Expression.Property(x129, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_DisplayInLegend", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x129), Coders.BoolDefTrue);
			var x130 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// LegendItemsMode defaults to Auto.
			var builder130 = builder129.Prop<GrapeCity.ActiveReports.Chart.LegendMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, GrapeCity.ActiveReports.Chart.LegendMode>>(Expression.Property(x130, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_LegendItemsMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x130), Coders.Enum(GrapeCity.ActiveReports.Chart.LegendMode.Auto));
			var x131 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			var builder131 = builder130.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, string>>(Expression.Property(x131, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_LegendText", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x131), Coders.OptionalString);
			var x132 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// Name is read through MouseEnabledComponent's public getter with a null string
			// default.
			var builder132 = builder131.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, string>>(Expression.Property(x132, typeof(GrapeCity.ActiveReports.Chart.MouseEnabledComponent).GetMethod("get_Name", new Type[] {  })), x132), Coders.Default(Coders.String, null));
			var x133 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// Properties uses SeriesPropertiesCoder, the style delegate pair.
			var builder133 = builder132.Prop<GrapeCity.ActiveReports.Chart.CustomProperties>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, GrapeCity.ActiveReports.Chart.CustomProperties>>(Expression.Property(x133, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_Properties", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x133), SeriesPropertiesCoder);
			var x134 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// Type uses Coders.Enum called with only a type argument and no default value, unlike
			// the other enum properties.
			var builder134 = builder133.Prop<GrapeCity.ActiveReports.Chart.ChartType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, GrapeCity.ActiveReports.Chart.ChartType>>(Expression.Property(x134, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_Type", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x134), Coders.Enum<GrapeCity.ActiveReports.Chart.ChartType>());
			var x135 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// ValueMemberX and ValueMembersY both use the optional string coder.
			var builder135 = builder134.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, string>>(Expression.Property(x135, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_ValueMemberX", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x135), Coders.OptionalString);
			var x136 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			var builder136 = builder135.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, string>>(Expression.Property(x136, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_ValueMembersY", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x136), Coders.OptionalString);
			var x137 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			var builder137 = builder136.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, bool>>(Expression.Property(x137, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x137), Coders.BoolDefTrue);
			var x138 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// ZOrder is a float defaulting to float.NaN; the same equality caveat applies as for
			// the NaN defaults on AxisBase.
			var builder138 = builder137.Prop<float>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, float>>(Expression.Property(x138, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_ZOrder", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x138), Coders.Default(Coders.Float, float.NaN));
			var x139 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Series), "x");
			// Points is a collection of PointCoder values. The closed class coder is passed to
			// Pipe with SetSeriesAnnotations and DecodeSeriesAnnotations to give SeriesCoder.
			SeriesCoder = Coders.Pipe(builder138.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Series, IEnumerable>>(Expression.Property(x139, typeof(GrapeCity.ActiveReports.Chart.Series).GetMethod("get_Points", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x139), Coders.Collection(PointCoder)).End(), SetSeriesAnnotations, DecodeSeriesAnnotations);
			// Title has nine properties. Legend reuses it for its Footer and Header, and the chart
			// control reuses it for its Titles collection.
			var builder139 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Title>();
			var x140 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Title alignment defaults to Top, while Legend and LabelInfo use Center.
			var builder140 = builder139.Prop<GrapeCity.ActiveReports.Chart.Alignment>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, GrapeCity.ActiveReports.Chart.Alignment>>(Expression.Property(x140, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Alignment", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x140), Coders.Enum(GrapeCity.ActiveReports.Chart.Alignment.Top));
			var x141 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Backdrop uses BackdropCoder.
			var builder141 = builder140.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x141, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x141), BackdropCoder);
			var x142 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Border uses ChartBorderCoder. It is followed by a property named DockArea, which
			// goes through GetTitleDockAreaName and SetTitleDockAreaName.
			var builder142 = builder141.Prop<GrapeCity.ActiveReports.Chart.Border>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, GrapeCity.ActiveReports.Chart.Border>>(Expression.Property(x142, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Border", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x142), ChartBorderCoder).Prop<string>("DockArea", GetTitleDockAreaName, SetTitleDockAreaName, Coders.OptionalString);
			var x143 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Docking defaults to DockType.Top.
			var builder143 = builder142.Prop<GrapeCity.ActiveReports.Chart.DockType>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, GrapeCity.ActiveReports.Chart.DockType>>(Expression.Property(x143, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Docking", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x143), Coders.Enum(GrapeCity.ActiveReports.Chart.DockType.Top));
			var x144 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Font reuses FontInfoCoder.
			var builder144 = builder143.Prop<GrapeCity.ActiveReports.Chart.FontInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, GrapeCity.ActiveReports.Chart.FontInfo>>(Expression.Property(x144, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Font", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x144), FontInfoCoder);
			var x145 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Name is read through MouseEnabledComponent's public getter with a null default.
			var builder145 = builder144.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, string>>(Expression.Property(x145, typeof(GrapeCity.ActiveReports.Chart.MouseEnabledComponent).GetMethod("get_Name", new Type[] {  })), x145), Coders.Default(Coders.String, null));
			var x146 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Text uses a null string default.
			var builder146 = builder145.Prop<string>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, string>>(Expression.Property(x146, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Text", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x146), Coders.Default(Coders.String, null));
			var x147 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Title), "x");
			// Visible defaults to true. End produces TitleCoder, which the Legend chain reads
			// next.
			TitleCoder = builder146.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Title, bool>>(Expression.Property(x147, typeof(GrapeCity.ActiveReports.Chart.Title).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x147), Coders.BoolDefTrue).End();
			// Legend starts with its own DockArea property through GetLegendDockAreaName and
			// SetLegendDockAreaName. This delegate pair is separate from the one used by Title.
			var builder147 = JsonCoders.Class<GrapeCity.ActiveReports.Chart.Legend>().Prop<string>("DockArea", GetLegendDockAreaName, SetLegendDockAreaName, Coders.OptionalString);
			var x148 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// Footer and Header both use TitleCoder, so each carries the full Title property list.
			var builder148 = builder147.Prop<GrapeCity.ActiveReports.Chart.Title>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Chart.Title>>(Expression.Property(x148, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_Footer", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x148), TitleCoder);
			var x149 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			var builder149 = builder148.Prop<GrapeCity.ActiveReports.Chart.Title>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Chart.Title>>(Expression.Property(x149, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_Header", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x149), TitleCoder);
			var x150 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// Backdrop is a BackdropItem and uses BackdropItemCoder.
			var builder150 = builder149.Prop<GrapeCity.ActiveReports.Chart.BackdropItem>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Chart.BackdropItem>>(Expression.Property(x150, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x150), BackdropItemCoder);
			var x151 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// MarginY and MarginX get plain Coders.Int32 with no default value.
			var builder151 = builder150.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, int>>(Expression.Property(x151, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_MarginY", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x151), Coders.Int32);
			var x152 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			var builder152 = builder151.Prop<int>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, int>>(Expression.Property(x152, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_MarginX", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x152), Coders.Int32);
			var x153 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// Alignment defaults to Center.
			var builder153 = builder152.Prop<GrapeCity.ActiveReports.Chart.Alignment>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Chart.Alignment>>(Expression.Property(x153, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_Alignment", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x153), Coders.Enum(GrapeCity.ActiveReports.Chart.Alignment.Center));
			var x154 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// The inherited AntiAliasMode getter with default Auto.
			var builder154 = builder153.Prop<GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode>>(Expression.Property(x154, typeof(GrapeCity.ActiveReports.Chart.DrawCustomizableItem).GetMethod("get_AntiAliasMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x154), Coders.Enum(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Auto));
			var x155 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// Border uses ChartBorderCoder.
			var builder155 = builder154.Prop<GrapeCity.ActiveReports.Chart.Border>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Chart.Border>>(Expression.Property(x155, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_Border", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x155), ChartBorderCoder);
			var x156 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// Visible uses plain Coders.Bool rather than BoolDefTrue or BoolDefFalse, so no
			// default is supplied here; the same holds for DockInsideArea.
			var builder156 = builder155.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, bool>>(Expression.Property(x156, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_Visible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x156), Coders.Bool);
			var x157 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			var builder157 = builder156.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, bool>>(Expression.Property(x157, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_DockInsideArea", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x157), Coders.Bool);
			var x158 = Expression.Parameter(typeof(GrapeCity.ActiveReports.Chart.Legend), "x");
			// LabelsFont reuses FontInfoCoder. End produces LegendCoder, the last coder needed
			// before the root.
			LegendCoder = builder157.Prop<GrapeCity.ActiveReports.Chart.FontInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.Chart.Legend, GrapeCity.ActiveReports.Chart.FontInfo>>(Expression.Property(x158, typeof(GrapeCity.ActiveReports.Chart.Legend).GetMethod("get_LabelsFont", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x158), FontInfoCoder).End();
			// The root chain starts here. It is passed in turn through ReportControlCoders.Control
			// with "Chart", then Location, then Border, and each helper takes the previous builder
			// and returns the next.
			var builder158 = JsonCoders.Class<GrapeCity.ActiveReports.SectionReportModel.ChartControl>();
			var builder159 = ReportControlCoders.Control<GrapeCity.ActiveReports.SectionReportModel.ChartControl>(builder158, "Chart");
			var builder160 = ReportControlCoders.Location<GrapeCity.ActiveReports.SectionReportModel.ChartControl>(builder159);
			var builder161 = ReportControlCoders.Border<GrapeCity.ActiveReports.SectionReportModel.ChartControl>(builder160);
			var x159 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// Backdrop uses BackdropCoder.
			var builder162 = builder161.Prop<GrapeCity.ActiveReports.Chart.Graphics.Backdrop>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, GrapeCity.ActiveReports.Chart.Graphics.Backdrop>>(Expression.Property(x159, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_Backdrop", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x159), BackdropCoder);
			var x160 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// BlackAndWhiteMode defaults to false.
			var builder163 = builder162.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, bool>>(Expression.Property(x160, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_BlackAndWhiteMode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x160), Coders.BoolDefFalse);
			var x161 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			var builder164 = builder163.Prop<GrapeCity.ActiveReports.Chart.Border>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, GrapeCity.ActiveReports.Chart.Border>>(Expression.Property(x161, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_ChartBorder", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x161), ChartBorderCoder);
			var x162 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// GridLayout uses GridLayoutCoder.
			var builder165 = builder164.Prop<GrapeCity.ActiveReports.Chart.GridLayout>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, GrapeCity.ActiveReports.Chart.GridLayout>>(Expression.Property(x162, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_GridLayout", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x162), GridLayoutCoder);
			var x163 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// Legends, ChartAreas, Series and Titles are four collections. Each wraps the matching
			// element coder built above in Coders.Collection.
			var builder166 = builder165.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, IEnumerable>>(Expression.Property(x163, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_Legends", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x163), Coders.Collection(LegendCoder));
			var x164 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			var builder167 = builder166.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, IEnumerable>>(Expression.Property(x164, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_ChartAreas", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x164), Coders.Collection(ChartAreaCoder));
			var x165 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			var builder168 = builder167.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, IEnumerable>>(Expression.Property(x165, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_Series", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x165), Coders.Collection(SeriesCoder));
			var x166 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			var builder169 = builder168.Prop<IEnumerable>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, IEnumerable>>(Expression.Property(x166, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_Titles", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x166), Coders.Collection(TitleCoder));
			var x167 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// AutoRefresh defaults to false.
			var builder170 = builder169.Prop<bool>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, bool>>(Expression.Property(x167, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_AutoRefresh", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x167), Coders.BoolDefFalse);
			var x168 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// ColorPalette defaults to Default.
			var builder171 = builder170.Prop<GrapeCity.ActiveReports.Chart.ColorPalette>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, GrapeCity.ActiveReports.Chart.ColorPalette>>(Expression.Property(x168, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_ColorPalette", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x168), Coders.Enum(GrapeCity.ActiveReports.Chart.ColorPalette.Default));
			var x169 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// UIOptions defaults to None. It is followed by a property named ImageType, read
			// through GetChartControlName and written through SetChartControlImageType.
			var builder172 = builder171.Prop<GrapeCity.ActiveReports.Chart.UIOptions>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, GrapeCity.ActiveReports.Chart.UIOptions>>(Expression.Property(x169, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_UIOptions", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x169), Coders.Enum(GrapeCity.ActiveReports.Chart.UIOptions.None)).Prop<string>("ImageType", GetChartControlName, SetChartControlImageType, Coders.OptionalString);
			var x170 = Expression.Parameter(typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl), "x");
			// Culture goes through CultureInfoMap.Instance with a null default. The closed root
			// coder is passed to Pipe with ApplyChartControlSettings and DecodeChartControl and
			// stored as Instance, the last assignment, after every coder it embeds.
			Instance = Coders.Pipe(builder172.Prop<System.Globalization.CultureInfo>(Expression.Lambda<Func<GrapeCity.ActiveReports.SectionReportModel.ChartControl, System.Globalization.CultureInfo>>(Expression.Property(x170, typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl).GetMethod("get_Culture", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {  }, null)), x170), Coders.Default<System.Globalization.CultureInfo>(CultureInfoMap.Instance, null)).End(), ApplyChartControlSettings, DecodeChartControl);
		}
	}
}

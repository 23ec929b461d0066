/*
 * Builds, once per type initialization, a tree of Coder objects that map the chart model behind a
 * ChartControl to named entries. Each private field describes one model type as a chain of Prop
 * selectors. Each selector gets an entry name through WithName and, where its value is itself a
 * model object, the coder for that object through WithCoder. The public Instance field is the
 * root, and other coders are reached only through those WithCoder links. Because every field is a
 * static readonly initializer, they run in textual order when the class is first used.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.Json.Nodes;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Annotations;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.SectionReportModel;
using Image = GrapeCity.ActiveReports.Chart.Drawing.Image;
using Line = GrapeCity.ActiveReports.Chart.Graphics.Line;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static partial class ChartCoders
    {
        #region Coders section

        /// <summary>
        /// A font becomes three flat entries: family, size and style. Labels, annotations, titles
        /// and the legend share this coder.
        /// </summary>
        private static readonly Coder<FontInfo> FontInfoCoder = dw.New<FontInfo>()
            .Prop(c => c.Family).WithName("fontFamily")
            .Prop(c => c.Size).WithName("fontSize")
            .Prop(c => c.Style).WithName("fontStyle");

        /// <summary>
        /// Image content is written as its AsBase64String text under "value", with mimeType kept
        /// beside it so the text can be read back as the right kind of image.
        /// </summary>
        private static readonly Coder<Image> ImageCoder = dw.New<Image>()
            .Prop(c => c.MimeType).WithName("mimeType")
            .Prop(c => c.AsBase64String).WithName("value");

        /// <summary>
        /// The image goes through ImageCoder, so an image fill appears as a child object holding
        /// mimeType and value rather than as loose fields.
        /// </summary>
        private static readonly Coder<Backdrop> BackdropCoder = dw.New<Backdrop>()
            .Prop(c => c.FillStyle).WithName("fillStyle")
            .Prop(c => c.Image).WithCoder(ImageCoder!).WithName("image");

        /// <summary>
        /// Pairs a fill and a border for one item. Walls, the chart area, the legend and the
        /// control's own backdrop reuse this coder.
        /// </summary>
        private static readonly Coder<BackdropItem> BackdropItemCoder = dw.New<BackdropItem>()
            .Prop(c => c.Backdrop).WithCoder(BackdropCoder!).WithName(dcn.Fill)
            .Prop(c => c.Border).WithCoder(LineCoder!).WithName(dcn.Border);

        /// <summary>
        /// A line is written as color, style and width. ChartBorderCoder uses the same three names,
        /// so a plain Line and a Border produce the same shape.
        /// </summary>
        private static readonly Coder<Line> LineCoder = dw.New<Line>()
            .Prop(c => c.Color).WithName(dcn.Color)
            .Prop(c => c.Style).WithName(dcn.LineStyle)
            .Prop(c => c.Width).WithName(dcn.Width);

        /// <summary>
        /// The selectors reach through Border.Line, so the line's fields sit directly on the border
        /// entry instead of under a nested object. The null-forgiving operator only quiets the
        /// compiler and adds no null check.
        /// </summary>
        private static readonly Coder<Border> ChartBorderCoder = dw.New<Border>()
            .Prop(c => c.Line!.Color).WithName(dcn.Color)
            .Prop(c => c.Line!.Style).WithName(dcn.LineStyle)
            .Prop(c => c.Line!.Width).WithName(dcn.Width);

        /// <summary>
        /// Rows and Cols map to the names dcn.Rows and dcn.Columns, so the model's Cols becomes a
        /// columns entry.
        /// </summary>
        private static readonly Coder<GridLayout> GridLayoutCoder = dw.New<GridLayout>()
            .Prop(c => c.Rows).WithName(dcn.Rows)
            .Prop(c => c.Cols).WithName(dcn.Columns);

        /// <summary>
        /// Each of the four sides gets one entry. Instance uses this coder for the plot area
        /// padding.
        /// </summary>
        private static readonly Coder<Padding> PaddingCoder = dw.New<Padding>()
            .Prop(c => c.Top).WithName(dcn.Top)
            .Prop(c => c.Bottom).WithName(dcn.Bottom)
            .Prop(c => c.Left).WithName(dcn.Left)
            .Prop(c => c.Right).WithName(dcn.Right);

        /// <summary>
        /// A wall carries two BackdropItem values, Background and TypeProp, and each is encoded
        /// with BackdropItemCoder under its own name.
        /// </summary>
        private static readonly Coder<PlaneItem> WallCoder = dw.New<PlaneItem>()
            .Prop(c => c.Background).WithCoder(BackdropItemCoder!).WithName(dcn.Background)
            .Prop(c => c.TypeProp).WithCoder(BackdropItemCoder!).WithName(dcn.TypeProperty);

        /// <summary>
        /// Tick Values is a DoubleArray and goes through DoubleArrayCoder. Labels, Name, Entity and
        /// IsDateTime are written as plain values.
        /// </summary>
        private static readonly Coder<Tick> TickCoder = dw.New<Tick>()
            .Prop(c => c.Entity).WithName(dcn.Entity)
            .Prop(c => c.IsDateTime).WithName(dcn.IsDateTime)
            .Prop(c => c.Labels).WithName(dcn.LabelsText)
            .Prop(c => c.Name).WithName(dcn.Name)
            .Prop(c => c.Values).WithCoder(DoubleArrayCoder!).WithName(dcn.Values);

        /// <summary>
        /// Axis limits come in pairs: Min and Max hold the manual values, and MinAuto and MaxAuto
        /// are written beside them. The Gridline and Unit members are reached through nested
        /// selectors and land as separate major and minor entries at this level.
        /// </summary>
        private static readonly Coder<AxisBase> AxisBaseCoder = dw.New<AxisBase>()
            .Prop(c => c.Gridline.Major).WithName(dcn.MajorGridLine)
            .Prop(c => c.Gridline.Minor).WithName(dcn.MinorGridLine)
            .Prop(c => c.Label).WithName(dcn.LabelLocation)
            .Prop(c => c.Min).WithName(dcn.ManualMin)
            .Prop(c => c.MinAuto).WithName(dcn.MinAuto)
            .Prop(c => c.Max).WithName(dcn.ManualMax)
            .Prop(c => c.MaxAuto).WithName(dcn.MaxAuto)
            .Prop(c => c.Unit.Major).WithName(dcn.MajorTick)
            .Prop(c => c.Unit.Minor).WithName(dcn.MinorTick);

        /// <summary>
        /// The same AxisBaseCoder serves the X, Y and Z axes, so all three share one entry layout.
        /// </summary>
        private static readonly Coder<WallRange> WallRangeCoder = dw.New<WallRange>()
            .Prop(c => c.X).WithCoder(AxisBaseCoder!).WithName(dcn.XAxis)
            .Prop(c => c.Y).WithCoder(AxisBaseCoder!).WithName(dcn.YAxis)
            .Prop(c => c.Z).WithCoder(AxisBaseCoder!).WithName(dcn.ZAxis);

        /// <summary>
        /// Each coordinate becomes its own entry named from dcn.X, dcn.Y and dcn.Z.
        /// </summary>
        private static readonly Coder<Point3d> Point3dCoder = dw.New<Point3d>()
            .Prop(c => c.X).WithName(dcn.X)
            .Prop(c => c.Y).WithName(dcn.Y)
            .Prop(c => c.Z).WithName(dcn.Z);

        private static readonly Coder<Point2d> Point2dCoder = dw.New<Point2d>()
            .Prop(c => c.X).WithName(dcn.X)
            .Prop(c => c.Y).WithName(dcn.Y);

        /// <summary>
        /// LayoutBounds Left and Top are renamed to X and Y. The three orientation angles sit
        /// beside them, so the area's box and rotation share one flat level.
        /// </summary>
        private static readonly Coder<ChartArea> ChartAreaCoder = dw.New<ChartArea>()
            .Prop(c => c.Background).WithName(dcn.Background).WithCoder(BackdropItemCoder)
            .Prop(c => c.Name).WithName(dcn.Name)
            .Prop(c => c.LayoutBounds.Left).WithName(dcn.X)
            .Prop(x => x.LayoutBounds.Top).WithName(dcn.Y)
            .Prop(x => x.LayoutBounds.Width).WithName(dcn.Width)
            .Prop(x => x.LayoutBounds.Height).WithName(dcn.Height)
            .Prop(c => c.Orientation.RotationX).WithName(dcn.RotationX)
            .Prop(c => c.Orientation.RotationY).WithName(dcn.RotationY)
            .Prop(c => c.Orientation.Elevation).WithName(dcn.Elevation);

        /// <summary>
        /// Point labels and series labels both use this coder, and the label font goes through
        /// FontInfoCoder.
        /// </summary>
        private static readonly Coder<LabelInfo> LabelInfoCoder = dw.New<LabelInfo>()
            .Prop(c => c.Format).WithName(dcn.Format!)
            .Prop(c => c.Visible).WithName(dcn.Visible!)
            .Prop(c => c.Angle).WithName(dcn.Angle)
            .Prop(c => c.Font).WithCoder(FontInfoCoder!).WithName(dcn.Font);

        /// <summary>
        /// The marker border goes through LineCoder, so it carries color, style and width entries.
        /// </summary>
        private static readonly Coder<Marker> MarkerCoder = dw.New<Marker>()
            .Prop(c => c.Border).WithCoder(LineCoder!).WithName(dcn.Border)
            .Prop(c => c.FillColor).WithName(dcn.FillColor)
            .Prop(c => c.Size).WithName(dcn.Size)
            .Prop(c => c.Type).WithName(dcn.Type)
            .Prop(c => c.Visible).WithName(dcn.Visible);

        /// <summary>
        /// There are two separate CustomProperties coders, one for point data and one for series
        /// data. Both are built with asProduct: true and list no Prop entries here.
        /// </summary>
        private static readonly Coder<CustomProperties> PointPropertiesCoder = dw.New<CustomProperties>(asProduct: true);

        private static readonly Coder<CustomProperties> SeriesPropertiesCoder = dw.New<CustomProperties>(asProduct: true);

        /// <summary>
        /// The whole array is written as a single "values" entry taken from AsJArray.
        /// </summary>
        private static readonly Coder<DoubleArray> DoubleArrayCoder = dw.New<DoubleArray>()
            .Prop(c => c.AsJArray).WithName("values");

        /// <summary>
        /// A NullableBoolean is written as two fields, hasValue and value, so an unset flag stays
        /// distinct from false.
        /// </summary>
        private static readonly Coder<NullableBoolean> NullableBool = dw.New<NullableBoolean>()
            .Prop(c => c.HasValue).WithName("hasValue")
            .Prop(c => c.Value).WithName("value");

        /// <summary>
        /// ShowInLegend goes through NullableBool, so an unset value on a point remains distinct
        /// from false. ExplosionOffset is written under the name offsetPercent.
        /// </summary>
        private static readonly Coder<DataPoint> PointCoder = dw.New<DataPoint>()
            .Prop(c => c.Arguments).WithName("arguments")
            .Prop(c => c.CustomPropertiesData).WithName(dcn.CustomPoperties).WithCoder(PointPropertiesCoder)
            .Prop(c => c.ExplosionOffset).WithName("offsetPercent")
            .Prop(c => c.Label).WithName("label").WithCoder(LabelInfoCoder)
            .Prop(c => c.Marker).WithName("marker").WithCoder(MarkerCoder)
            .Prop(c => c.Name).WithName("name")
            .Prop(c => c.ShowInLegend).WithCoder(NullableBool).WithName("showInLegend")
            .Prop(c => c.Y).WithName("y");

        /// <summary>
        /// Font is given a coder but no WithName here, unlike Text, TextAlign, XValue and YValue.
        /// XValue and YValue are written as dcn.X and dcn.Y.
        /// </summary>
        private static readonly Coder<Annotation> AnnotationCoder = dw.New<Annotation>()
            .Prop(c => c.Font).WithCoder(FontInfoCoder)
            .Prop(c => c.Text).WithName(dcn.Text)
            .Prop(c => c.TextAlign).WithName("textAlign")
            .Prop(c => c.XValue).WithName(dcn.X)
            .Prop(c => c.YValue).WithName(dcn.Y);

        /// <summary>
        /// Points nest through PointCoder, so each point carries its own label, marker and custom
        /// properties. Here ShowInLegend is written as a plain value rather than through
        /// NullableBool. Visible becomes isVisible and Selectable becomes allowSelection.
        /// </summary>
        private static readonly Coder<Series> SeriesCoder = dw.New<Series>()
            .Prop(c => c.CustomPropertiesData).WithCoder(SeriesPropertiesCoder)
            .Prop(c => c.DataPoints).WithName("points").WithCoder(PointCoder)
            .Prop(c => c.Label).WithName("label").WithCoder(LabelInfoCoder)
            .Prop(c => c.Marker).WithName("marker").WithCoder(MarkerCoder)
            .Prop(c => c.Name).WithName(dcn.Name)
            .Prop(c => c.Selectable).WithName("allowSelection")
            .Prop(c => c.ShowInLegend).WithName(dcn.ShowInLegend)
            .Prop(c => c.Visible).WithName("isVisible");

        /// <summary>
        /// A title is its alignment, font, text and visibility, and the font goes through
        /// FontInfoCoder.
        /// </summary>
        private static readonly Coder<Title> TitleCoder = dw.New<Title>()
            .Prop(c => c.Alignment).WithName(dcn.Alignment)
            .Prop(c => c.Font).WithCoder(FontInfoCoder).WithName(dcn.Font)
            .Prop(c => c.Text).WithName(dcn.Text)
            .Prop(c => c.Visible).WithName(dcn.Visible);

        /// <summary>
        /// The legend border uses ChartBorderCoder, and Position X and Y become flat entries.
        /// Docked is written under bIsDocked, and Anchor is written under dcn.Location.
        /// </summary>
        private static readonly Coder<Legend> LegendCoder = dw.New<Legend>()
            .Prop(c => c.Background).WithCoder(BackdropItemCoder)
            .Prop(c => c.Border).WithCoder(ChartBorderCoder).WithName(dcn.Border)
            .Prop(c => c.Docked).WithName("bIsDocked")
            .Prop(c => c.Anchor).WithName(dcn.Location)
            .Prop(c => c.Font).WithCoder(FontInfoCoder).WithName(dcn.Font)
            .Prop(c => c.Position.X).WithName(dcn.X)
            .Prop(c => c.Position.Y).WithName(dcn.Y)
            .Prop(c => c.ShowMarkerInLegend).WithName("showMarker")
            .Prop(c => c.ShowPointData).WithName("showPointData")
            .Prop(c => c.ShowSeriesName).WithName("showSeriesName")
            .Prop(c => c.TextColor).WithName("textColor")
            .Prop(c => c.Visible).WithName(dcn.Visible);

        /// <summary>
        /// Most selectors read through c.Chart and its PlotArea or Orientation, so chart-level
        /// settings land beside the control's own Annotations and Backdrop. Subtitles is written
        /// twice: once as the array through TitleCoder and once as its Length under "subtitles".
        /// PlotArea Position and Size both go through Point2dCoder, so each is written as an X and
        /// Y pair.
        /// </summary>
        public static readonly Coder<ChartControl> Instance = dw.New<ChartControl>()
            .Prop(c => c.Annotations).WithCoder(AnnotationCoder).WithName(dcn.Annotations)
            .Prop(c => c.Backdrop).WithCoder(BackdropItemCoder).WithName("backdrops")
            .Prop(c => c.Chart.ApplyPaletteColors).WithName("appPalette")
            .Prop(c => c.Chart.Backdrop).WithCoder(WallCoder).WithName("backdrops")
            .Prop(c => c.Chart.Layout).WithName("layout")
            .Prop(c => c.Chart.Orientation.Dimensions).WithName("dimension")
            .Prop(c => c.Chart.Orientation!.RenderType).WithName("renderType")
            .Prop(c => c.Chart.Orientation.Webgl).WithName(dw.N.Webgl)
            .Prop(c => c.Chart.PlotArea.Ticks).WithCoder(TickCoder).WithName(dcn.Ticks)
            .Prop(c => c.Chart.PlotArea.Background).WithCoder(WallCoder).WithName("walls")
            .Prop(c => c.Chart.Palette).WithName("palette")
            .Prop(c => c.Chart.PlotArea.Range).WithCoder(WallRangeCoder).WithName("range")
            .Prop(c => c.Chart.Subtitles).WithCoder(TitleCoder).WithName(dcn.Subtitles)
            .Prop(c => c.Chart.Border).WithCoder(ChartBorderCoder).WithName(dcn.Border)
            .Prop(c => c.Chart.Legend).WithCoder(LegendCoder).WithName(dcn.Legend)
            .Prop(c => c.Chart.PlotArea.ChartArea).WithCoder(ChartAreaCoder).WithName(dcn.ChartArea)
            .Prop(c => c.Chart.PlotArea.Position).WithCoder(Point2dCoder!).WithName(dcn.ChartArea)
            .Prop(c => c.Chart.PlotArea.Size).WithCoder(Point2dCoder!).WithName(dcn.ChartArea)
            .Prop(c => c.Chart.RunTimeState).WithName("runTimeState")
            .Prop(c => c.Chart.Subtitles.Length).WithName("subtitles")
            .Prop(c => c.Chart.PlotArea.Padding).WithCoder(PaddingCoder).WithName("padding");
        #endregion
    }
}

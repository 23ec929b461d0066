// Stand-in for the enumerations of GrapeCity.Documents.Drawing (the maker's document library is not served): the
// values the report library names.
namespace GrapeCity.Documents.Drawing
{
    public enum FillMode { Alternate, Winding }
    public enum DashStyle { Solid, Dash, Dot, DashDot, DashDotDot, Custom }
    public enum PenLineCap { Flat, Square, Round }
    public enum PenLineJoin { Miter, Bevel, Round }
    public enum FigureEnd { Open, Closed, Close = Closed }
    public enum InterpolationMode { NearestNeighbor, Linear, Cubic, Downscale }
    public enum ArcSize { Small, Large }
    public enum ImageAlignKind { Default, StretchImage, ScaleImage }
    public enum ImageAlignHorz { Left, Center, Right }
    public enum ImageAlignVert { Top, Center, Bottom }
    public enum SweepDirection { Counterclockwise, Clockwise, CounterClockwise = Counterclockwise }
    public enum HatchStyle
    {
        Horizontal, Vertical, ForwardDiagonal, BackwardDiagonal, Cross, DiagonalCross,
        Percent05, Percent10, Percent20, Percent25, Percent30, Percent40, Percent50, Percent60, Percent70, Percent75, Percent80, Percent90,
        LightDownwardDiagonal, LightUpwardDiagonal, DarkDownwardDiagonal, DarkUpwardDiagonal, WideDownwardDiagonal, WideUpwardDiagonal,
        LightVertical, LightHorizontal, NarrowVertical, NarrowHorizontal, DarkVertical, DarkHorizontal, DashedDownwardDiagonal,
        DashedUpwardDiagonal, DashedHorizontal, DashedVertical, SmallConfetti, LargeConfetti, ZigZag, Wave, DiagonalBrick,
        HorizontalBrick, Weave, Plaid, Divot, DottedGrid, DottedDiamond, Shingle, Trellis, Sphere, SmallGrid, SmallCheckerBoard,
        LargeCheckerBoard, OutlinedDiamond, SolidDiamond,
        // The names the section chart canvas maps to
        X = Cross, ThickBackwardDiagonal = DarkDownwardDiagonal, ThickForwardDiagonal = DarkUpwardDiagonal, ThickHorizontal = DarkHorizontal,
        ThickVertical = DarkVertical, LightBackwardDiagonal = LightDownwardDiagonal, LightForwardDiagonal = LightUpwardDiagonal
    }
}

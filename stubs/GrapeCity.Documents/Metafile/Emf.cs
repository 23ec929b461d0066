// Stand-in for GrapeCity.Documents.Metafile.Emf and .Tools (the maker's document library is not served): the record,
// object and mode numbers of the EMF and EMF+ formats as the Microsoft [MS-EMF]/[MS-EMFPLUS] specifications number them.
using System;

namespace GrapeCity.Documents.Metafile.Emf
{
    public enum EmfRecordType
    {
        EmfHeader = 1, PolyBezier = 2, Polygon = 3, PolyLine = 4, PolyBezierTo = 5, PolyLineTo = 6, PolyPolyLine = 7, PolyPolygon = 8,
        SetWindowExtEx = 9, SetWindowOrgEx = 10, SetViewPortExtEx = 11, SetViewPortOrgEx = 12, SetBrushOrgEx = 13, EOF = 14,
        SetPixelV = 15, SetMapperFlags = 16, SetMapMode = 17, SetBKMode = 18, SetPolyFillMode = 19, SetROP2 = 20,
        SetStretchBltMode = 21, SetTextAlign = 22, SetColorAdjustment = 23, SetTextColor = 24, SetBKColor = 25, OffsetClipRgn = 26,
        MoveToEx = 27, SetMetaRgn = 28, ExcludeClipRect = 29, IntersectClipRect = 30, ScaleViewPortExtEx = 31, ScaleWindowExtEx = 32,
        SaveDC = 33, RestoreDC = 34, SetWorldTransform = 35, ModifyWorldTransform = 36, SelectObject = 37, CreatePen = 38,
        CreateBrushIndirect = 39, DeleteObject = 40, AngleArc = 41, Ellipse = 42, Rectangle = 43, RoundRect = 44, Arc = 45, Chord = 46,
        Pie = 47, SelectPalette = 48, CreatePalette = 49, SetPaletteEntries = 50, ResizePalette = 51, RealizePalette = 52,
        ExtFloodFill = 53, LineTo = 54, ArcTo = 55, PolyDraw = 56, SetArcDirection = 57, SetMiterLimit = 58, BeginPath = 59,
        EndPath = 60, CloseFigure = 61, FillPath = 62, StrokeAndFillPath = 63, StrokePath = 64, FlattenPath = 65, WidenPath = 66,
        SelectClipPath = 67, AbortPath = 68, GDIComment = 70, FillRgn = 71, FrameRgn = 72, InvertRgn = 73, PaintRgn = 74,
        ExtSelectClipRgn = 75, BitBlt = 76, StretchBlt = 77, MaskBlt = 78, PlgBlt = 79, SetDIBitsToDevice = 80, StretchDIBits = 81,
        ExtCreateFontIndirectW = 82, ExtTextOutA = 83, ExtTextOutW = 84, PolyBezier16 = 85, Polygon16 = 86, PolyLine16 = 87,
        PolyBezierTo16 = 88, PolyLineTo16 = 89, PolyPolyLine16 = 90, PolyPolyGon16 = 91, PolyDraw16 = 92, CreateMonoBrush = 93,
        CreateDIBPatternBrushPT = 94, ExtCreatePen = 95, PolyTextOutA = 96, PolyTextOutW = 97, SetICMMode = 98,
        CreateColorSpace = 99, SetColorSpace = 100, DeleteColorSpace = 101, SmallTextOut = 108, AlphaBlend = 114, SetLayout = 115,
        TransparentBlt = 116, GradientFill = 118, SetTextJustification = 120, CreateColorSpaceW = 122
    }

    /// <summary>The identifier at the start of an EMR_COMMENT record's data.</summary>
    public enum EmrCommentIdentifier : uint
    {
        EMR_COMMENT_EMFSPOOL = 0x00000000,
        EMR_COMMENT_EMFPLUS = 0x2B464D45,
        EMR_COMMENT_PUBLIC = 0x43494447,
        EMR_COMMENT_PRIVATE = 0xFFFFFFFF
    }

    public enum DibColorTableType { DIB_RGB_COLORS = 0, DIB_PAL_COLORS = 1, DIB_PAL_INDICES = 2 }
}

namespace GrapeCity.Documents.Metafile.Emf.EmfPlus
{
    public enum EmfPlusRecordType
    {
        EmfPlusHeader = 0x4001, EmfPlusEndOfFile = 0x4002, EmfPlusComment = 0x4003, EmfPlusGetDC = 0x4004,
        EmfPlusMultiFormatStart = 0x4005, EmfPlusMultiFormatSection = 0x4006, EmfPlusMultiFormatEnd = 0x4007,
        EmfPlusObject = 0x4008, EmfPlusClear = 0x4009, EmfPlusFillRects = 0x400A, EmfPlusDrawRects = 0x400B,
        EmfPlusFillPolygon = 0x400C, EmfPlusDrawLines = 0x400D, EmfPlusFillEllipse = 0x400E, EmfPlusDrawEllipse = 0x400F,
        EmfPlusFillPie = 0x4010, EmfPlusDrawPie = 0x4011, EmfPlusDrawArc = 0x4012, EmfPlusFillRegion = 0x4013,
        EmfPlusFillPath = 0x4014, EmfPlusDrawPath = 0x4015, EmfPlusFillClosedCurve = 0x4016, EmfPlusDrawClosedCurve = 0x4017,
        EmfPlusDrawCurve = 0x4018, EmfPlusDrawBeziers = 0x4019, EmfPlusDrawImage = 0x401A, EmfPlusDrawImagePoints = 0x401B,
        EmfPlusDrawString = 0x401C, EmfPlusSetRenderingOrigin = 0x401D, EmfPlusSetAntiAliasMode = 0x401E,
        EmfPlusSetTextRenderingHint = 0x401F, EmfPlusSetTextContrast = 0x4020, EmfPlusSetInterpolationMode = 0x4021,
        EmfPlusSetPixelOffsetMode = 0x4022, EmfPlusSetCompositingMode = 0x4023, EmfPlusSetCompositingQuality = 0x4024,
        EmfPlusSave = 0x4025, EmfPlusRestore = 0x4026, EmfPlusBeginContainer = 0x4027, EmfPlusBeginContainerNoParams = 0x4028,
        EmfPlusEndContainer = 0x4029, EmfPlusSetWorldTransform = 0x402A, EmfPlusResetWorldTransform = 0x402B,
        EmfPlusMultiplyWorldTransform = 0x402C, EmfPlusTranslateWorldTransform = 0x402D, EmfPlusScaleWorldTransform = 0x402E,
        EmfPlusRotateWorldTransform = 0x402F, EmfPlusSetPageTransform = 0x4030, EmfPlusResetClip = 0x4031,
        EmfPlusSetClipRect = 0x4032, EmfPlusSetClipPath = 0x4033, EmfPlusSetClipRegion = 0x4034, EmfPlusOffsetClip = 0x4035,
        EmfPlusDrawDriverString = 0x4036, EmfPlusStrokeFillPath = 0x4037, EmfPlusSerializableObject = 0x4038,
        EmfPlusSetTSGraphics = 0x4039, EmfPlusSetTSClip = 0x403A
    }

    public enum EmfPlusObjectType
    {
        ObjectTypeInvalid = 0, ObjectTypeBrush = 1, ObjectTypePen = 2, ObjectTypePath = 3, ObjectTypeRegion = 4,
        ObjectTypeImage = 5, ObjectTypeFont = 6, ObjectTypeStringFormat = 7, ObjectTypeImageAttributes = 8, ObjectTypeCustomLineCap = 9
    }

    /// <summary>EmfPlusImage's type, with the metafile kinds of an ImageDataTypeMetafile image after it.</summary>
    public enum EmfPlusImageDataType
    {
        ImageDataTypeUnknown = 0, ImageDataTypeBitmap = 1, ImageDataTypeMetafile = 2,
        ImageDataTypeMetafile_WMF = 3, ImageDataTypeMetafile_EMF_Earlier = 4, ImageDataTypeMetafile_EMF = 5, ImageDataTypeMetafile_EMFPlus = 6
    }

    public enum EmfPlusMetafileDataType
    {
        MetafileDataTypeWmf = 1, MetafileDataTypeWmfPlaceable = 2, MetafileDataTypeEmf = 3, MetafileDataTypeEmfPlusOnly = 4, MetafileDataTypeEmfPlusDual = 5
    }

    public enum EmfPlusGraphicsVersion { GraphicsVersion1 = 1, GraphicsVersion1_1 = 2 }
}

namespace GrapeCity.Documents.Metafile.Tools
{
    public enum ROP2
    {
        BLACK = 1, NOTMERGEPEN = 2, MASKNOTPEN = 3, NOTCOPYPEN = 4, MASKPENNOT = 5, NOT = 6, XORPEN = 7, NOTMASKPEN = 8,
        MASKPEN = 9, NOTXORPEN = 10, NOP = 11, MERGENOTPEN = 12, COPYPEN = 13, MERGEPENNOT = 14, MERGEPEN = 15, WHITE = 16
    }

    public enum MapMode { Text = 1, LoMetric = 2, HiMetric = 3, LoEnglish = 4, HiEnglish = 5, Twips = 6, Isotropic = 7, AnIsotropic = 8 }

    [Flags]
    public enum GdiTextAlign
    {
        TA_TOP = 0, TA_NOUPDATECP = 0, TA_LEFT = 0, TA_UPDATECP = 1, TA_RIGHT = 2, TA_CENTER = 6, TA_BOTTOM = 8, TA_BASELINE = 24,
        TA_RTLREADING = 256
    }

    public enum GdiBackgroundFillMode { Transparent = 1, Opaque = 2 }

    public enum GdiPolyFillMode { Alternate = 1, Winding = 2 }

    public enum GdiRasterOperation : uint
    {
        Blackness = 0x00000042, NotSrcErase = 0x001100A6, NotSrcCopy = 0x00330008, SrcErase = 0x00440328, DstInvert = 0x00550009,
        PatInvert = 0x005A0049, SrcInvert = 0x00660046, SrcAnd = 0x008800C6, MergePaint = 0x00BB0226, MergeCopy = 0x00C000CA,
        SrcCopy = 0x00CC0020, SrcPaint = 0x00EE0086, PatCopy = 0x00F00021, PatPaint = 0x00FB0A09, Whiteness = 0x00FF0062
    }

    public enum Win32BrushStyle
    {
        Solid = 0, Null = 1, Hatched = 2, Pattern = 3, Indexed = 4, DibPattern = 5, DibPatternPt = 6, Pattern8x8 = 7,
        DibPattern8x8 = 8, MonoPattern = 9
    }

    public enum Win32HatchStyle { Horizontal = 0, Vertical = 1, FDiagonal = 2, BDiagonal = 3, Cross = 4, DiagCross = 5 }

    [Flags]
    public enum Win32PenStyles : uint
    {
        StyleSolid = 0, StyleDash = 1, StyleDot = 2, StyleDashDot = 3, StyleDashDotDot = 4, StyleNull = 5, StyleInsideFrame = 6,
        StyleUserStyle = 7, StyleAlternate = 8, StyleMask = 0x0000000F, TypeCosmetic = 0, TypeGeometric = 0x00010000
    }
}

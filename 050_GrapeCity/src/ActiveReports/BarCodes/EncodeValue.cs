using System.ComponentModel;

namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// Provides options for rotating a text string.
    /// <para />
    /// Eg. The following text string rotate left (anticlockwise) 90 degrees.
    /// '<para />
    /// +  --  -  -
    /// -+-    -    -
    /// -  +---- -
    /// -
    /// +
    /// '
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Left to right (Horizontal).
        /// '||--- ---
        /// '+--+   -
        /// </summary>
        LeftToRight,
        /// <summary>
        /// Right to left (Horizontal).
        /// '--- ---||
        /// '-   +--+
        /// </summary>
        RightToLeft,
        /// <summary>
        /// Top to bottom (Rotate 90 degrees right).
        /// '  ---+
        /// '--- -
        /// '   --+
        /// </summary>
        TopToBottom,
        /// <summary>
        /// Bottom to top (Rotate 90 degrees left).
        /// '---   -
        /// '--- ---
        /// '+--+--+
        /// </summary>
        BottomToTop
    }

    /// <summary>
    /// Symbology of DataBarLimited (Wide Version of Linear)
    /// </summary>
    public enum GS1CompositeType
    {
        /// <summary>
        /// Plain symbology
        /// </summary>
        None,
        /// <summary>
        /// Composite Component (Type A)
        /// Worldwide : Non Cashpoint
        /// US        : Supplemental
        /// </summary>
        CCA,
        /// <summary>
        /// Composite Component (Type B)
        /// Worldwide : Default
        /// US        : CashPoint
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        CCB
    }

    /// <summary>
    /// Provides options for MaxiCode Symbol Version.
    /// </summary>
    public enum MaxiCodeMode
    {
        /// <summary>
        /// Structured Carrier
        /// </summary>
        Mode2 = 2,
        /// <summary>
        /// Structured Carrier
        /// </summary>
        Mode3 = 3,
        /// <summary>
        /// Standard
        /// </summary>
        Mode4 = 4,
        /// <summary>
        /// Full
        /// </summary>
        Mode5 = 5,
        /// <summary>
        /// Reader Programming
        /// </summary>
        Mode6 = 6
    }

    /// <summary>
    /// Member values are implicit, so Default is 0, Center 1, Left 2, Right 3 and Even 4. Default
    /// is also what an unassigned MessagePos field holds. Adding a member anywhere but the end
    /// renumbers the members after it, which changes any value stored or compared as an int.
    /// </summary>
    internal enum MessagePos
    {
        /// <summary>
        /// For linear barcodes, the normal position. For 2D barcodes, the same as Center.
        /// </summary>
        Default,
        Center,
        Left,
        Right,
        Even
    }

    /// <summary>
    /// Provides options for MicroPDF417 compaction mode.
    /// </summary>
    public enum MicroPDF417SymbolCompactionMode
    {
        /// <summary>
        /// Best compaction mode is automatically selected to represent whole data.
        /// </summary>
        Auto,
        /// <summary>
        /// Text Compaction Mode is used to represent input data.
        /// </summary>
        TextCompactionMode,
        /// <summary>
        /// Numeric Compaction Mode is used to represent input data.
        /// </summary>
        NumericCompactionMode,
        /// <summary>
        /// Byte Compaction Mode is used to represent input data.
        /// </summary>
        ByteCompactionMode
    }

    /// <summary>
    /// Provides options for MicroPDF417 Symbol Version.
    /// </summary>
    public enum MicroPDF417SymbolVersion
    {
        /// <summary>
        /// Column-priority-to-increase
        /// </summary>
        ColumnPriorAuto,
        /// <summary>
        /// Row-priority-to-increase
        /// </summary>
        RowPriorAuto,
        /// <summary>
        /// Size of 11 by 1
        /// </summary>
        Version1X11,
        /// <summary>
        /// Size of 14 by 1
        /// </summary>
        Version1X14,
        /// <summary>
        /// Size of 17 by 1
        /// </summary>
        Version1X17,
        /// <summary>
        /// Size of 20 by 1
        /// </summary>
        Version1X20,
        /// <summary>
        /// Size of 24 by 1
        /// </summary>
        Version1X24,
        /// <summary>
        /// Size of 28 by 1
        /// </summary>
        Version1X28,
        /// <summary>
        /// Size of 8 by 2
        /// </summary>
        Version2X8,
        /// <summary>
        /// Size of 11 by 2
        /// </summary>
        Version2X11,
        /// <summary>
        /// Size of 14 by 2
        /// </summary>
        Version2X14,
        /// <summary>
        /// Size of 17 by 2
        /// </summary>
        Version2X17,
        /// <summary>
        /// Size of 20 by 2
        /// </summary>
        Version2X20,
        /// <summary>
        /// Size of 23 by 2
        /// </summary>
        Version2X23,
        /// <summary>
        /// Size of 26 by 2
        /// </summary>
        Version2X26,
        /// <summary>
        /// Size of 6 by 3
        /// </summary>
        Version3X6,
        /// <summary>
        /// Size of 8 by 3
        /// </summary>
        Version3X8,
        /// <summary>
        /// Size of 10 by 3
        /// </summary>
        Version3X10,
        /// <summary>
        /// Size of 12 by 3
        /// </summary>
        Version3X12,
        /// <summary>
        /// Size of 15 by 3
        /// </summary>
        Version3X15,
        /// <summary>
        /// Size of 20 by 3
        /// </summary>
        Version3X20,
        /// <summary>
        /// Size of 26 by 3
        /// </summary>
        Version3X26,
        /// <summary>
        /// Size of 32 by 3
        /// </summary>
        Version3X32,
        /// <summary>
        /// Size of 38 by 3
        /// </summary>
        Version3X38,
        /// <summary>
        /// Size of 44 by 3
        /// </summary>
        Version3X44,
        /// <summary>
        /// Size of 4 by 4
        /// </summary>
        Version4X4,
        /// <summary>
        /// Size of 6 by 4
        /// </summary>
        Version4X6,
        /// <summary>
        /// Size of 8 by 4
        /// </summary>
        Version4X8,
        /// <summary>
        /// Size of 10 by 4
        /// </summary>
        Version4X10,
        /// <summary>
        /// Size of 12 by 4
        /// </summary>
        Version4X12,
        /// <summary>
        /// Size of 15 by 4
        /// </summary>
        Version4X15,
        /// <summary>
        /// Size of 20 by 4
        /// </summary>
        Version4X20,
        /// <summary>
        /// Size of 26 by 4
        /// </summary>
        Version4X26,
        /// <summary>
        /// Size of 32 by 4
        /// </summary>
        Version4X32,
        /// <summary>
        /// Size of 38 by 4
        /// </summary>
        Version4X38,
        /// <summary>
        /// Size of 44 by 4
        /// </summary>
        Version4X44
    }

    /// <summary>
    /// Provides options for MicroQRCode Error level.
    /// </summary>
    public enum MicroQRCodeErrorLevel
    {
        /// <summary>
        /// None = -1 lies outside the range of the real levels. L = 1, M = 0 and Q = 3 are not in
        /// letter order because they equal the two-bit error correction indicators of the QR Code
        /// standard (L 01, M 00, Q 11, H 10). Micro QR has no level H, so 2 is left unused here.
        /// Keep the numbers as they are so they stay equal to those indicators. Because M is 0,
        /// default(MicroQRCodeErrorLevel) is M, not None, so an unassigned field means level M.
        /// </summary>
        None = -1,
        /// <summary>
        /// Level L:  7% error recovery.
        /// </summary>
        L = 1,
        /// <summary>
        /// Level M: 15% error recovery. Good default choice.
        /// </summary>
        M = 0,
        /// <summary>
        /// Level Q: 25% error recovery.
        /// </summary>
        Q = 3
    }

    /// <summary>
    /// Provides options for MicroQRCode Mask Type.
    /// </summary>
    public enum MicroQRCodeMask
    {
        /// <summary>
        /// Automatic.
        /// </summary>
        Auto = -1,
        /// <summary>
        /// Mask 00.
        /// </summary>
        Mask00 = 0,
        /// <summary>
        /// Mask 01.
        /// </summary>
        Mask01 = 1,
        /// <summary>
        /// Mask 10.
        /// </summary>
        Mask10 = 2,
        /// <summary>
        /// Mask 11.
        /// </summary>
        Mask11 = 3
    }

    /// <summary>
    /// Provides options for MicroQRCode Symbol Version.
    /// </summary>
    public enum MicroQRVersion
    {
        /// <summary>
        /// Automatically selected to represent value.
        /// </summary>
        Auto = -1,
        /// <summary>
        /// Version M1
        /// </summary>
        M1 = 1,
        /// <summary>
        /// Version M2
        /// </summary>
        M2 = 2,
        /// <summary>
        /// Version M3
        /// </summary>
        M3 = 3,
        /// <summary>
        /// Version M4
        /// </summary>
        M4 = 4
    }

    /// <summary>
    /// Provides options for PDF417 Symbol Type
    /// </summary>
    public enum PDF417Type
    {
        /// <summary>
        /// Creates a symbol using standard
        /// </summary>
        Normal,

        /// <summary>
        /// Creates a symbol using compact
        /// </summary>
        Simple,
    }

    /// <summary>
    /// Provides options for QRCode Error level.
    /// </summary>
    public enum QRCodeErrorLevel
    {
        /// <summary>
        /// Level L:  7% error recovery.
        /// </summary>
        L = 1,
        /// <summary>
        /// Level M: 15% error recovery.
        /// </summary>
        M = 0,
        /// <summary>
        /// Level Q: 25% error recovery.
        /// </summary>
        Q = 3,
        /// <summary>
        /// Level H: 30% error recovery. Good default choice.
        /// </summary>
        H = 2,
    }

    /// <summary>
    /// Provides options for QRCode Mask Type.
    /// </summary>
    public enum QRCodeMask
    {
        /// <summary>
        /// Automatic.
        /// </summary>
        Auto = -1,
        /// <summary>
        /// Mask 000.
        /// </summary>
        Mask000 = 0,
        /// <summary>
        /// Mask 001.
        /// </summary>
        Mask001 = 1,
        /// <summary>
        /// Mask 010.
        /// </summary>
        Mask010 = 2,
        /// <summary>
        /// Mask 011.
        /// </summary>
        Mask011 = 3,
        /// <summary>
        /// Mask 100.
        /// </summary>
        Mask100 = 4,
        /// <summary>
        /// Mask 101.
        /// </summary>
        Mask101 = 5,
        /// <summary>
        /// Mask 110.
        /// </summary>
        Mask110 = 6,
        /// <summary>
        /// Mask 111.
        /// </summary>
        Mask111 = 7
    }

    /// <summary>
    /// Provides options for QRCode Model.
    /// </summary>
    public enum QRCodeModel
    {
        /// <summary>
        /// Model 1
        /// </summary>
        Model1 = 1,
        /// <summary>
        /// Model 2
        /// </summary>
        Model2 = 2
    }

    /// <summary>
    /// Provides options for measurement of image.
    /// </summary>
    internal enum Unit
    {
        /// <summary>
        /// Millimetric
        /// </summary>
        MilliMetric = 1,
        /// <summary>
        /// Inch
        /// </summary>
        Inch = 2,
        /// <summary>
        /// Point
        /// </summary>
        Point = 3,
        /// <summary>
        /// Twips
        /// </summary>
        Twips = 4,
        /// <summary>
        /// Pixel
        /// </summary>
        Pixel = 5
    }

}

using System;
namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Represents the type of ArDesigner mode of work
    /// </summary>
    public enum DesignMode
    {
        /// <summary>
        /// Standard Mode
        /// </summary>
        Standard,
        /// <summary>
        /// Multi Section Mode
        /// </summary>
        MultiSection,
        /// <summary>
        /// Dashboard Mode
        /// </summary>
        Dashboard
    }

    /// <summary>
    /// Flags enum: values combine bitwise, so test with HasFlag or a mask.
    /// </summary>
    [Flags]
    internal enum DecorationViewOptions
    {
        /// <summary>
        /// None must stay zero so an options value with no bits set reads as no decoration.
        /// </summary>
        None = 0,
        DimensionLines = 0x1,
        Boundaries = 0x2,
        /// <summary>
        /// All is DimensionLines | Boundaries (0x1 | 0x2 = 0x3); a new flag needs a new bit and an
        /// updated All, or All will not include it.
        /// </summary>
        All = 0x3,
        /// <summary>
        /// A moved control other than the first: boundaries only.
        /// </summary>
        Default = Boundaries,
        /// <summary>
        /// The first of the moved controls: its boundaries and dimension lines.
        /// </summary>
        FirstDraggedControl = All,
        OnlyResizeable = 0x4,
        EnableNudging = 0x8,
        EnableSnapMarkers = 0x10
    }

    /// <summary>
    /// Determines type pf Context menu
    /// </summary>
    public enum ContextMenuTypes
    {
        /// <summary>
        /// Section type
        /// </summary>
        Section,
        /// <summary>
        /// Control type
        /// </summary>
        Control,
        /// <summary>
        /// Report type
        /// </summary>
        Report,
        /// <summary>
        /// Rich text type
        /// </summary>
        RichText,
        /// <summary>
        /// Page type
        /// </summary>
        Page,
        /// <summary>
        /// Page tab type
        /// </summary>
        PageTab
    }

    /// <summary>
    /// Specifies the current mode of work of the <see cref="DebugHost"/>
    /// </summary>
    public enum DebugMode
    {
        /// <summary>
        /// Design mode
        /// </summary>
        Design,
        /// <summary>
        /// Break mode
        /// </summary>
        Break,
        /// <summary>
        /// Run mode
        /// </summary>
        Run
    }
}

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// How a picture is anchored: moved and sized with its cells (two-cell anchor) or moved only
    /// (one-cell anchor). The sheet sets the first names, the Open XML writer reads the second.
    /// </summary>
    internal enum AnchorType
    {
        MoveAndSize = 0,
        TwoCellAnchor = MoveAndSize,
        MoveDoNotSize = 1,
        OneCellAnchor = MoveDoNotSize
    }
}

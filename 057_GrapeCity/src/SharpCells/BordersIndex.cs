namespace GrapeCity.SharpCells
{
    using System.ComponentModel;



    /// <summary>
    /// Address of one border; the values are used as positions, so the order must not change.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum BordersIndex
    {

        //Note: the order of BordersIndex enum values
        //is important and has to be:
        //EdgeTop, EdgeBottom, EdgeLeft, EdgeRight, InsideHorizontal, InsideVertical
        //for proper interaction with Border class

        EdgeTop = 0,
        EdgeBottom = 1,
        EdgeLeft = 2,
        EdgeRight = 3,
        InsideHorizontal = 4,
        InsideVertical = 5,
        DiagonalDown = 6,
        DiagonalUp = 7,

        /// <summary>
        /// Number of border positions, not a border; it sizes arrays indexed by this enum.
        /// </summary>
        Count = 8
    }
}

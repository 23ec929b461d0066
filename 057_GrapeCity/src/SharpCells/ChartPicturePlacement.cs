namespace GrapeCity.SharpCells
{
    /// <summary>
    /// Represents the chart picture placement
    /// </summary>
    internal enum ChartPicturePlacement
    {
        /// <summary>
        /// Which faces of a 3D chart element show the picture.
        /// </summary>
        AllFaces = 0,
        End = 1,
        EndSides = 2,
        Front = 3,
        FrontEnd = 4,
        FrontSides = 5,
        Sides = 6,
    }
}

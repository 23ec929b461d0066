namespace GrapeCity.SharpCells
{
    internal enum FillWith
    {
        /// <summary>
        /// Which parts of a source range are copied when ranges are filled.
        /// </summary>
        All = 0, // blank
        Contents = 1, // blank
        Formats = 2, // nothing
    }
}

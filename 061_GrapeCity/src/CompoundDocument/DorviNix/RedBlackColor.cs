namespace GrapeCity.CompoundDocument.DorviNix
{
    /// <summary>
    /// Colour of a compound file directory entry in the red-black tree of its storage.
    /// </summary>
    internal enum RedBlackColor : byte
    {
        Red = 0,
        Black = 1
    }
}

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgMemArea / ptgMemFunc / ptgMemAreaN: the size in bytes (Size) of the sub-expression
    /// that follows. ptgMemArea also keeps its precomputed cell rectangles after the formula's
    /// tokens (Rectangles, 8 bytes each, as stored). Read and written by MemoryAreaTokenSerializer.
    /// </summary>
    internal class MemoryAreaToken : FormulaToken
    {
        public MemoryAreaToken(FormulaTokenId id, ushort size)
            : base(id)
        {
            Size = size;
        }

        public ushort Size { get; set; }

        public byte[] Rectangles { get; set; }
    }
}

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// Id of a BIFF8 formula token (the "ptg" byte). Written from its callers: the formula reader
    /// casts the stream byte to it, the writer casts it back, and the serializer table folds the
    /// class bits of the number (0x20/0x40) to find the serializer, so any id read from a file is
    /// kept; no caller names a single id.
    /// </summary>
    internal enum FormulaTokenId : byte
    {
    }
}

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 formula attribute (tAttr) kinds. Written from its callers: the formula serializer
    /// writes <c>(byte)AttrType</c> after the attribute token 0x19, so the values are the type byte.
    /// </summary>
    internal static class FormulaAttributes
    {
        internal enum AttrType : byte
        {
            If = 0x02,
            Goto = 0x08
        }
    }
}

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// A BIFF8 ptgAttr that is neither IF, CHOOSE nor a space (for example volatile or SUM): its
    /// type byte and its 16-bit data word. Read and written by AttributeTokenSerializer.
    /// </summary>
    internal class AttributeToken : FormulaToken
    {
        public AttributeToken(FormulaTokenId id, byte attribute, ushort data)
            : base(id)
        {
            Attribute = attribute;
            Data = data;
        }

        public byte Attribute { get; set; }

        public ushort Data { get; set; }
    }
}

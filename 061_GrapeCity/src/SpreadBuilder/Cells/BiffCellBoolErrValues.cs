namespace GrapeCity.SpreadBuilder.Cells
{
    /// <summary>
    /// Value of a BOOLERR cell: the BIFF8 error codes, which are written as one byte, and the two
    /// booleans, which go to a boolean cell instead.
    /// </summary>
    public enum BiffCellBoolErrValues
    {
        Null = 0x00,
        Div0 = 0x07,
        Value = 0x0F,
        Ref = 0x17,
        Name = 0x1D,
        Num = 0x24,
        NA = 0x2A,
        False = 0x100,
        True = 0x101
    }
}

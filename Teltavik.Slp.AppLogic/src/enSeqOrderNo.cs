namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Sort option of a scheduled PLU production export (PLUProd.m_nSortby); any other value
    /// sorts by PLU number.
    /// </summary>
    public enum enSeqOrderNo : int
    {
        PluNoOrder = 0,
        DescOrder = 1,
        DeptOrder = 2,
        GroupOrder = 3,
    }
}

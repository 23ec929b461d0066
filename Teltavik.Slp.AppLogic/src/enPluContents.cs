namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Report a scheduled PLU production export writes (PLUProd.m_nPluContents, read by
    /// TextExportPluProd.DoInitialSettings); -1, the default, is none of them.
    /// </summary>
    public enum enPluContents : int
    {
        PluTotals = 0,
        MinusPluTotals = 1,
        TopLowestPluSalesTotals = 2,
    }
}

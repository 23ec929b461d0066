namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Totals a scheduled PLU production export takes (PLUProd.m_nExportType): production and
    /// sales added together, production only or sales only.
    /// </summary>
    public enum enExportType : int
    {
        ProductionandSalesTotals = 0,
        ProductionTotalsonly = 1,
        SalesTotalsonly = 2,
    }
}

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Description lines a scheduled PLU production export writes (PLUProd.m_nShowPluLines).
    /// </summary>
    public enum enShowPluLines : int
    {
        AllLines = 0,
        FirstLineOnly = 1,
    }
}

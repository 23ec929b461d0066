namespace GrapeCity.ActiveReports.SpreadBuilder.Formatting
{
    /// <summary>
    /// Holds no state; it only gives fill kinds a shared base type.
    /// </summary>
    internal abstract class FillBase
    {
        protected FillBase()
        {
        }
    }
}

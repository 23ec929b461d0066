namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// A page break: only the common layout.
    /// </summary>
    internal interface AccessPageBreakControl : IControl
    {
    }
}

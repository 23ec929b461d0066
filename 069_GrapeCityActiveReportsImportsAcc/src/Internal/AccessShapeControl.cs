namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// A rectangle: the common layout with its back colour and fill style.
    /// </summary>
    internal interface AccessShapeControl : IBackgroundControl
    {
    }
}

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// The argument of <see cref="ISampleRunner.RunSample"/>. Nothing in the designer implements
    /// or calls that interface, so the request carries no members.
    /// </summary>
    internal sealed class SampleRequest
    {
    }
}

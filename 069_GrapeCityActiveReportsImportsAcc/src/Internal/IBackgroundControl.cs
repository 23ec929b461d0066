/*
 * Adds background color and back style readings to the common control contract.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IBackgroundControl : IControl
    {
        int BackColor { get; }

        byte BackStyle { get; }
    }
}

/*
 * Exposes a collection of designer verbs.
 */
using System.ComponentModel.Design;
namespace GrapeCity.ActiveReports.Design.DesignerHost
{
    internal interface IVerbsProvider
    {
        DesignerVerbCollection Verbs { get; }
    }
}

/*
 * Declares a parameterless factory delegate whose only output is an object.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal delegate object ObjectFactory();
}

/*
 * Three severities in rising order: information, warning and error.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities
{
    internal enum ErrorLevel
    {
        Info,
        Warning,
        Error,
    }
}

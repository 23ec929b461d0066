/*
 * Declares small internal enumerations for the Crystal import: comparison operators, data provider
 * kinds, join kinds with explicit values 0 to 2, log output formats and two message severity
 * levels.
 */
namespace GrapeCity.ActiveReports.Imports.Crystal
{
    internal enum ConditionType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual
    }

    internal enum DataProvider
    {
        UNKNOWN,
        SQL,
        OLEDB,
        ODBC,
        XML
    }

    internal enum JoinType
    {
        Inner = 0,
        Left = 1,
        Right = 2
    }

     internal enum LogFormats
        {
            Rdl,
            RDLX,
            RPX,
            Page
        }

    internal enum MessageSeverity
    {
        Warning,
        Error
    }
}

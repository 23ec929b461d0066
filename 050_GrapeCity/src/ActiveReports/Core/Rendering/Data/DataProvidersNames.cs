namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Contains the list of recognized data provider names.
    /// </summary>
    public static class DataProvidersNames
    {
        /// <summary>
        /// Specifies the Microsoft SQL Server data provider.
        /// </summary>
        public const string MsSql = "SQL";

        /// <summary>
        /// Specifies the SQLite data provider.
        /// </summary>
        public const string SqLite = "SQLITE";

        /// <summary>
        /// Specifies the Microsoft SQLite data provider.
        /// </summary>
        public const string MsSqLite = "MSSQLITE";

        /// <summary>
        /// Specifies the Odbc data provider.
        /// </summary>
        public const string Odbc = "ODBC";

        /// <summary>
        /// Specifies the OleDb data provider.
        /// </summary>
        public const string OleDb = "OLEDB";

        /// <summary>
        /// Specifies the MySql data provider.
        /// </summary>
        public const string MySql = "MYSQL";

        /// <summary>
        /// Specifies the PostgreSql data provider.
        /// </summary>
        public const string Npgsql = "POSTGRESQL";

        /// <summary>
        /// Specifies the Oracle data provider.
        /// </summary>
        public const string Oracle = "ORACLE";

        /// <summary>
        /// Specifies the Csv data provider.
        /// </summary>
        public const string Csv = "CSV";

        /// <summary>
        /// Specifies the Json data provider.
        /// </summary>
        public const string Json = "JSON";

        /// <summary>
        /// Specifies the Xml data provider.
        /// </summary>
        public const string Xml = "XML";

        /// <summary>
        /// Specifies the Object data provider.
        /// </summary>
        public const string Object = "OBJECT";

        /// <summary>
        /// Specifies the Dataset data provider.
        /// </summary>
        public const string Dataset = "DATASET";

        /// <summary>
        /// Specifies the Testing data provider.
        /// </summary>
        public const string Testing = "TESTING";

        /// <summary>
        /// Specifies the Excel data provider.
        /// </summary>
        public const string Excel = "EXCEL";
    }
}

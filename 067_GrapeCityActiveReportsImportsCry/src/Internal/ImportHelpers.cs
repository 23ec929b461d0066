/*
 * Converts parts of a Crystal report definition into the page-report model: page size, embedded
 * picture bytes, field expressions, and a data source with its connection string and SQL query.
 * DataSourceBuilder.BuildDataSourceInfo reads connection attributes to choose a provider. It then
 * quotes a lone stored procedure name, hands XML sources to a converter, or has QueryBuilder
 * collect used fields and table links into a SqlQuery. SqlQuery renders the SELECT text and a
 * field map keyed "Table_Field", and ReportHelpers.ConvertToExpression later looks up that same
 * key to build field expressions. PictureExtractor falls back to the native print engine when a
 * picture object carries no data, and ImportLogger gathers warnings as ImportMessage entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using GrapeCity.Enterprise.Data.Expressions;
using ByteArray = CrystalDecisions.ReportAppServer.CommonObjectModel.ByteArray;
using CrTableJoinTypeEnum = CrystalDecisions.ReportAppServer.DataDefModel.CrTableJoinTypeEnum;
using ISCRPictureObject = CrystalDecisions.ReportAppServer.ReportDefModel.ISCRPictureObject;
using ISCRReportObject = CrystalDecisions.ReportAppServer.ReportDefModel.ISCRReportObject;
using ISCRTable = CrystalDecisions.ReportAppServer.DataDefModel.ISCRTable;
using ISCRTableLink = CrystalDecisions.ReportAppServer.DataDefModel.ISCRTableLink;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using PaperSizesProvider = GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider;
namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    /// <summary>
    /// Plain data holder for one line object. The constructor gives every field except LineWeight
    /// an explicit start value, so the string fields are empty rather than null and each element
    /// gets its own Border instance.
    /// </summary>
    internal class LineElement
	{
		public string SectionStart;

		public string SectionEnd;

		public float X1;

		public float X2;

		public float Y1;

		public float Y2;

		public string Name;

		public bool Visible;

		public float LineWeight;

		public Color LineColor;

		public GrapeCity.ActiveReports.SectionReportModel.LineStyle LineStyle;

		public Border Border;

		public bool GrowToSection;

		public float Height;

		public LineElement()
		{
			this.SectionStart = "";
			this.SectionEnd = "";
			this.X1 = 0;
			this.X2 = 0;
			this.Y1 = 0;
			this.Y2 = 0;
			this.Name = "";
			this.Visible = true;
			this.LineColor = Color.Black;
			this.Border = new Border();
			this.LineStyle = GrapeCity.ActiveReports.SectionReportModel.LineStyle.Solid;
			this.GrowToSection = false;
			this.Height = 0;
		}
	}
    internal static class PictureExtractor
    {
		/// <summary>
		/// Returns null when the picture is null or the path is empty. Otherwise it prefers the
		/// bytes already held in PictureData and only opens the report file through the print
		/// engine when they are missing; index is passed unchanged as the object's position within
		/// its section.
		/// </summary>
		internal static byte[] GetPictureBytes(ISCRPictureObject picture, string reportPath, short index)
        {
            if (picture == null || string.IsNullOrEmpty(reportPath))
                return null;

            ByteArray pictureData = picture.PictureData;
            if (pictureData?.ByteArray != null)
            {
                return pictureData.ByteArray;
            }

            return GetPictureBytesFromPrintEngine(reportPath, picture, index);
        }

        private static byte[] GetPictureBytesFromPrintEngine(string reportPath, ISCRReportObject reportObject, short index)
        {
            // Every later native call needs this job id, and the finally block closes the job even
            // when a lookup throws or finds no picture.
            short jobId = PrintEngineNative.OpenPrintJob(reportPath);
            try
            {
            short objectId = PrintEngineNative.GetNthObjectInSection(jobId, (short)reportObject.SectionCode, index);

            PrintEngineNative.PictureObjectStruct info = new PrintEngineNative.PictureObjectStruct();
            // The struct carries its own marshalled size, which must be set before the native call
            // fills in the rest.
            info.StructSize = (short)Marshal.SizeOf(typeof(PrintEngineNative.PictureObjectStruct));

            PrintEngineNative.GetPictureObjectInfo(jobId, objectId, ref info);
            // A zero handle means the engine gave no picture data, so the caller gets null, as it
            // does for a null picture.
            if (info.Handle == IntPtr.Zero)
            {
                return null;
            }

            // The first 14 bytes are kept free for the header and the native data is copied after
            // them; for Length 1000 the array is 1014 bytes with data at 14 through 1013.
            byte[] bytes = new byte[14 + info.Length];
            Marshal.Copy(info.Handle, bytes, 14, info.Length);
            WriteBitmapHeader(bytes, 14);
            return bytes;
            }
            finally
            {
                PrintEngineNative.ClosePrintJob(jobId);
            }
        }

        /// <summary>
        /// Fills the first 14 bytes of h in place: two fixed marker bytes, the total array length,
        /// four bytes left at zero, and a final offset field. i is where the copied data begins.
        /// </summary>
        private static void WriteBitmapHeader(byte[] h, int i)
        {
            int j = 0;

            h[j++] = 66;
            h[j++] = 77;

            // The length written is the whole array including the header, for example 1014.
            j = WriteInt32(h, j, h.Length);

            // These four bytes are skipped and keep the zeros they got when the array was
            // allocated.
            j += 4;

            // k is the little-endian Int32 at the start of the copied data, and the offset field
            // becomes i + k; if the data begins with 40, the field holds 54.
            int k = BitConverter.ToInt32(h, i);
            WriteInt32(h, j, i + k);
        }

        /// <summary>
        /// Writes j in little-endian order, lowest byte first, and returns the index just past it.
        /// For example, 1014 is written as 246, 3, 0, 0.
        /// </summary>
        private static int WriteInt32(byte[] h, int i, int j)
        {
            h[i] = (byte)j;
            h[i + 1] = (byte)(j >> 8);
            h[i + 2] = (byte)(j >> 16);
            h[i + 3] = (byte)(j >> 24);

            return i + 4;
        }

        /// <summary>
        /// P/Invoke bindings to exported print-engine functions; each EntryPoint names the export,
        /// and the C# name is only a local alias.
        /// </summary>
        private static class PrintEngineNative
        {
			[DllImport("crpe32.dll", EntryPoint = "PEOpenPrintJob")]
            public static extern short OpenPrintJob(string name);
			[DllImport("crpe32.dll", EntryPoint = "PEClosePrintJob")]
            public static extern bool ClosePrintJob(short printJob);
			[DllImport("crpe32.dll", EntryPoint = "PEGetNthObjectInSection")]
            public static extern short GetNthObjectInSection(short reportId, short sectionCode, short elementIndex);
			[DllImport("crpe32.dll", EntryPoint = "PEGetPictureObjectInfo", CharSet = CharSet.Unicode)]
            public static extern bool GetPictureObjectInfo(short reportId, int pictureId, ref PictureObjectStruct info);

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct PictureObjectStruct
            {
                /// <summary>
                /// With sequential layout, the field order and types must match the native
                /// structure for the call to fill Handle and Length correctly.
                /// </summary>
                public short StructSize;
                public short Unknown2;
                public IntPtr Handle;
                public int Length;
            };
        }
    }
    internal static class ReportHelpers
    {
		public static ExpressionInfo ConvertToExpression(FieldDefinition field, Dictionary<string, string> fieldMap, ImportLogger logger)
        {
            if (field is DatabaseFieldDefinition dbField)
            {
                string d;
                if (fieldMap.TryGetValue(dbField.TableName + "_" + dbField.Name, out d))
                {
                    if (d.StartsWith("@"))
                    {
                        return ExpressionInfo.FromString("=Fields.Item(\"" + d + "\").Value");
                    }
                    else
                    {
                        return ExpressionInfo.FromString("=Fields!" + d + ".Value");
                    }
                }
                return ExpressionInfo.FromString("=Fields!" + field.Name + ".Value");
            }

            logger.LogImportMessage(MessageSeverity.Warning, string.Format(AssemblyResources.CrystalReportsImportResources.UnexpectedFieldFormat, field.Name));
            return ExpressionInfo.FromString("=Fields!" + field.Name + ".Value");
        }

		/// <summary>
		/// First drops everything before the first letter, then replaces each remaining character
		/// outside the allowed categories with an underscore. For example, "1st Total$" becomes "st
		/// Total$" and then "st_Total_". Input with no letter returns an empty string, and because
		/// ".*" stops at a newline, text after the first line break is dropped.
		/// </summary>
		public static string RemoveInvalidNameCharacters(string sourceString)
        {
            // IgnorePatternWhitespace is needed here because the verbatim pattern starts with a
            // newline and tabs; without it they would become part of what must be matched.
            var startRegex = new Regex(@"
				[\p{Lu}\p{Ll}\p{Lt}\p{Lo}].*",
                    RegexOptions.IgnorePatternWhitespace);

            var trimmed = startRegex.Match(sourceString).ToString();
            var invalidRegex = new Regex(@"
				[^\p{Lu}\p{Ll}\p{Lt}\p{Lm}\p{Lo}\p{Nl}\p{Nd}\p{Mn}\p{Mc}\p{Pc}]", RegexOptions.IgnorePatternWhitespace);
            return invalidRegex.Replace(trimmed, "_");
        }

        /// <summary>
        /// Reads the non-public instance property RasObject through reflection and casts it with
        /// "as", so a value of another type yields null rather than an exception.
        /// </summary>
        internal static T GetRasObject<T>(EngineObjectBase x) where T : class
        {
            return typeof(EngineObjectBase)
                .GetProperty("RasObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(x, null) as T;
        }
    }
    internal class ImportLogger
	{
		/// <summary>
		/// Messages are appended in call order with no de-duplication.
		/// </summary>
		public void LogImportMessage(MessageSeverity severity, string messageText)
		{
			this.Messages.Add(new ImportMessage(severity, messageText));
		}

		public List<ImportMessage> Messages = new List<ImportMessage>();
	}
    internal static class PageSizeExtensions
    {
		/// <summary>
		/// The default paper size leaves the report untouched. Otherwise the descriptor's width and
		/// height go on the report, and when isFpl is false they also go on the first section's
		/// page.
		/// </summary>
		public static void SetPageSize(this GrapeCity.ActiveReports.PageReportModel.Report report, bool isFpl, ReportDocument document)
        {
            if (document.PrintOptions.PaperSize == CrystalDecisions.Shared.PaperSize.DefaultPaperSize)
                return;

            PaperSizesProvider.PaperDescriptor d = GetPaperDescriptor(document.PrintOptions.PaperSize);
            Length pageWidthLength = d.Width;
            Length pageHeightLength = d.Height;

            if (!isFpl)
            {
                report.ReportSections[0].Page.PageWidth = pageWidthLength;
                report.ReportSections[0].Page.PageHeight = pageHeightLength;
            }
            report.PageWidth = pageWidthLength;
            report.PageHeight = pageHeightLength;
        }
        private static PaperSizesProvider.PaperDescriptor GetPaperDescriptor(CrystalDecisions.Shared.PaperSize paperSize)
        {
            if (paperSize == CrystalDecisions.Shared.PaperSize.DefaultPaperSize)
            {
                return LetterPageSize;
            }
            // The cast maps the Crystal enum to the provider's enum by numeric value, so the two
            // enums' values must line up.
            return PaperSizesProvider.GetActualPaperSize((PaperSizesProvider.PaperSizes)paperSize);
        }
        /// <summary>
        /// US Letter, 8.5in by 11in, used when the paper size is the default.
        /// </summary>
        private static readonly PaperSizesProvider.PaperDescriptor LetterPageSize = new PaperSizesProvider.PaperDescriptor(
            PaperSizesProvider.PaperSizes.Letter, "8.5in", "11in");
    }
    internal static class DataSourceBuilder
    {
        /// <summary>
        /// SetConnection runs first because its provider decides the branch. An UNKNOWN provider
        /// returns the info with only what SetConnection set. XML strips the "xmldoc=" prefix that
        /// SetConnection added to recover the file path. A single stored procedure becomes a quoted
        /// name with no FieldMap, and everything else goes through QueryBuilder.
        /// </summary>
        public static DataSourceInfo2 BuildDataSourceInfo(ConnectionInfo connectionInfo, IList<Table> crystalTables, TableLinks crystalTableLinks)
        {
            DataSourceInfo2 n = new DataSourceInfo2();
            SetConnection(n, connectionInfo);

            if (n.Provider != DataProvider.UNKNOWN)
            {
                if (n.Provider == DataProvider.XML)
                {
                    DataSourceInfo xs = CrystalDataSourceConverter.Convert(
                        n.ConnectionString.Replace("xmldoc=", ""), connectionInfo, crystalTables, crystalTableLinks);

                    n.Query = xs.Query;
                    n.FieldMap = xs.FieldMap;
                }
                else
                {
                    if (IsStoredProcedure(crystalTables))
                    {
                        n.Query = QuoteProcedureName(crystalTables[0].LogOnInfo.TableName);
                    }
                    else
                    {
                        SqlQuery kl = QueryBuilder.BuildQuery(crystalTables, crystalTableLinks, n.Provider);
                        n.Query = kl.GetQuery();
                        n.FieldMap = kl.GetFieldMap();
                    }
                }
            }
            return n;
        }
        /// <summary>
        /// Splits off an optional trailing ";number" and brackets the rest unless it already starts
        /// with "[" or ends with "]". For example, "dbo.GetOrders;1" becomes "[dbo.GetOrders];1",
        /// and "[GetOrders]" is returned unchanged. The lazy SPName group lets the optional
        /// SPNumber group claim the suffix.
        /// </summary>
        internal static string QuoteProcedureName(string j)
        {
            var mr = new Regex(@"^(?<SPName>[\w\W]+?)(?<SPNumber>;\d+)?$");
            var mm = mr.Match(j);
            string name = mm.Groups["SPName"].Value;
            string number = mm.Groups["SPNumber"].Value;
            return (name.StartsWith("[") || name.EndsWith("]")
                ? name : "[" + name + "]") + number;
        }
        /// <summary>
        /// Only a report with exactly one table can count as a procedure, judged by the class name
        /// of that table's underlying object.
        /// </summary>
        private static bool IsStoredProcedure(IList<Table> j)
        {
            if (j.Count != 1)
                return false;
            return ReportHelpers.GetRasObject<ISCRTable>(j[0]).ClassName == "CrystalReports.Procedure";
        }
        /// <summary>
        /// The provider is chosen from the QE_DatabaseType attribute. Cases are tried in order
        /// using substring checks, except ODBC, which needs an exact match. A null or unmatched
        /// type leaves ConnectionString and Provider as they were, so BuildDataSourceInfo then sees
        /// whatever Provider the new object started with.
        /// </summary>
        private static void SetConnection(this DataSourceInfo2 j, ConnectionInfo k)
        {
            string providerName = k.Attributes.Collection.Lookup("QE_DatabaseType")?.ToString();
            switch (providerName)
            {
                case null:
                    break;
                case string n when n.Contains("OLE DB (ADO)"):
                    j.ConnectionString = BuildOleDbConnectionString(k);
                    // BuildOleDbConnectionString leaves out Provider= for the native SQL Server
                    // providers and when no logon properties exist, so those cases are treated as
                    // SQL.
                    if (!j.ConnectionString.Contains("Provider="))
                        j.Provider = DataProvider.SQL;
                    else
                        j.Provider = DataProvider.OLEDB;
                    break;
                case string n when n.Contains("Access/Excel (DAO)"):
                    j.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+ k.DatabaseName+ ";Persist Security Info=False";
                    j.Provider = DataProvider.OLEDB;
                    break;
                case string n when n.Contains("ADO.NET"):
                    // The provider only becomes XML when a file path is found; otherwise this case
                    // changes nothing.
                    if (TryGetXmlFilePath(k, out var filePath))
                    {
                        j.ConnectionString = "xmldoc=" + filePath;
                        j.Provider = DataProvider.XML;
                    }
                    break;
                case string n when n.ToString() == "ODBC (RDO)":
                    // The middle part is the Dbq setting chosen by GetConnectionStringProperties.
                    j.ConnectionString = "Driver={Microsoft Access Driver (*.mdb)};" + GetConnectionStringProperties(k) + ";Uid=Admin;Pwd=;";
                    j.Provider = DataProvider.ODBC;
                    break;
            }
        }

        /// <summary>
        /// Returns the first ';'-separated part of the logon "Connection String" that starts with
        /// "dbq" in any case, unchanged, such as "DBQ=orders.mdb". With no such part, it builds
        /// "Dbq=" from DatabaseName.
        /// </summary>
        private static string GetConnectionStringProperties(ConnectionInfo j)
        {
            var cs = j.LogonProperties.Lookup("Connection String")?.ToString();
            if (!string.IsNullOrWhiteSpace(cs))
            {
                foreach (var part in cs.Split(';'))
                {
                    if (part.StartsWith("dbq", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return part;
                    }
                }
            }
            return "Dbq=" + j.DatabaseName;
        }

        /// <summary>
        /// Builds key=value pairs in a fixed order from the QE_LogonProperties collection and
        /// returns an empty string when that collection is missing. Integrated Security only has to
        /// be present, whatever its value, to add SSPI. Password and User ID are always written,
        /// even when empty, and Data Source comes last with no trailing semicolon.
        /// </summary>
        private static string BuildOleDbConnectionString(ConnectionInfo x)
        {
            string connectionString = "";
            if (x.Attributes.Collection.Lookup("QE_LogonProperties") is DbConnectionAttributes connection)
            {
                // Contains on an object array compares with Equals, so a provider string must
                // match one of these names exactly, including case.
                var nativeProviders = new object[] { "SQLOLEDB", "SQLNCLI", "SQLNCLI10", "SQLNCLI11", "MSOLEDBSQL" };

                var provider = connection.Collection.Lookup("Provider");
                if (provider != null && !nativeProviders.Contains(provider))
                {
                    connectionString += "Provider=" + provider?.ToString() + ";";
                }
                if (connection.Collection.Lookup("Integrated Security") != null)
                {
                    connectionString += "Integrated Security=SSPI;";
                }
                connectionString += "Password=" + x.Password + ";";
                connectionString += "User ID=" + x.UserID + ";";
                var catalog = connection.Collection.Lookup("Initial Catalog");
                if (catalog != null)
                {
                    connectionString += "Initial Catalog=" + catalog?.ToString() + ";";
                }
                var source = connection.Collection.Lookup("Data Source");
                if (source != null)
                {
                    connectionString += "Data Source=" + source?.ToString();
                }
            }
            return connectionString;
        }
        private static bool TryGetXmlFilePath(ConnectionInfo j, out string filePath)
        {
            bool xml = false;
            filePath = "";
            var connection = j.Attributes.Collection.Lookup("QE_LogonProperties") as DbConnectionAttributes;
            if (connection != null)
            {
                // The key looked up is exactly "File Path " with a trailing space; any other
                // spelling is not matched.
                var tmp = connection.Collection.Lookup("File Path ");
                if (tmp != null)
                {
                    filePath = tmp.ToString();
                    xml = true;
                }
            }
            return xml;
        }
    }
    internal sealed class ImportMessage
    {
        public MessageSeverity Severity { get; }
        public string Message { get; }

        public ImportMessage(MessageSeverity severity, string message)
        {
            Severity = severity;
            Message = message;
        }
    }
    internal static class QueryBuilder
    {
        /// <summary>
        /// Only tables with at least one field of UseCount &gt; 0 are added, and only those fields
        /// become columns. A field name already taken gets a "Table_Field" alias: if Orders.ID
        /// comes first, Customers.ID becomes Customers_ID. The alias is passed as null when it
        /// equals the field name, so no AS is written.
        /// </summary>
        public static SqlQuery BuildQuery(IList<Table> crystalTables, TableLinks crystalTableLinks, DataProvider provider)
        {
            SqlQuery query = new SqlQuery(provider, GetQualifiedPrefix(crystalTables));
            HashSet<string> usedNames = new HashSet<string>();
            foreach (Table table in crystalTables)
            {
                if (table.Fields.Cast<DatabaseFieldDefinition>().Any(x => x.UseCount > 0))
                {
                    query.AddTable(table.Name);
                    foreach (DatabaseFieldDefinition field in table.Fields)
                    {
                        if (field.UseCount > 0)
                        {
                            string alias = field.Name;
                            if (usedNames.Contains(alias))
                            {
                                alias = field.TableName + "_" + field.Name;
                            }
                            usedNames.Add(alias);
                            query.AddColumn(table.Name, field.Name, alias == field.Name ? null : alias);
                        }
                    }
                }
            }

            // Each Crystal link becomes one relation. The table's Location is used as the table
            // name and its Name as the alias, and both the join kind and the comparison are
            // derived from the same link join type.
            foreach (TableLink link in crystalTableLinks)
            {
                ISCRTableLink rasLink = ReportHelpers.GetRasObject<ISCRTableLink>(link);
                JoinType joinType = ConvertJoinType(rasLink.JoinType);
                // Conditions pair source and destination fields by position.
                List<RelationCondition> conditions = CreateConditions(link.SourceFields, link.DestinationFields, ConvertConditionType(rasLink.JoinType));
                query.AddRelation(link.SourceTable.Location, link.SourceTable.Name, link.DestinationTable.Location, link.DestinationTable.Name, joinType, conditions);
            }
            return query;
        }

        /// <summary>
        /// The prefix is the first table's qualified name minus its own name; "Sales.dbo.Orders"
        /// with name "Orders" gives "Sales.dbo.". That prefix is then applied to every table in the
        /// joins.
        /// </summary>
        private static string GetQualifiedPrefix(IList<Table> j)
        {
            ISCRTable k = ReportHelpers.GetRasObject<ISCRTable>(j.FirstOrDefault());
            return k.QualifiedName.Substring(0, k.QualifiedName.Length - k.Name.Length);
        }

        /// <summary>
        /// Zip stops at the shorter list, so extra fields on either side are ignored.
        /// </summary>
        private static List<RelationCondition> CreateConditions(DatabaseFieldDefinitions j, DatabaseFieldDefinitions k, ConditionType l)
        {
            return j.Cast<DatabaseFieldDefinition>().Zip(k.Cast<DatabaseFieldDefinition>(),
                (x, y) => new RelationCondition(x.Name, y.Name, l)).ToList();
        }

        /// <summary>
        /// Only the comparison join types map to operators; every other value, including the outer
        /// joins, compares with Equal.
        /// </summary>
        private static ConditionType ConvertConditionType(CrTableJoinTypeEnum j)
        {
            ConditionType k;
            switch (j)
            {
                case CrTableJoinTypeEnum.crTableJoinTypeNotEqualJoin:
                    k = ConditionType.NotEqual;
                    break;
                case CrTableJoinTypeEnum.crTableJoinTypeGreaterThanJoin:
                    k = ConditionType.Greater;
                    break;
                case CrTableJoinTypeEnum.crTableJoinTypeGreaterOrEqualJoin:
                    k = ConditionType.GreaterOrEqual;
                    break;
                case CrTableJoinTypeEnum.crTableJoinTypeLessThanJoin:
                    k = ConditionType.Less;
                    break;
                case CrTableJoinTypeEnum.crTableJoinTypeLessOrEqualJoin:
                    k = ConditionType.LessOrEqual;
                    break;
                default:
                    k = ConditionType.Equal;
                    break;
            }
            return k;
        }
        /// <summary>
        /// Left and right outer joins are kept; every other join type, including the comparison
        /// joins, becomes Inner.
        /// </summary>
        private static JoinType ConvertJoinType(CrTableJoinTypeEnum j)
        {
            JoinType k;
            switch (j)
            {
                case CrTableJoinTypeEnum.crTableJoinTypeLeftOuterJoin:
                    k = JoinType.Left;
                    break;
                case CrTableJoinTypeEnum.crTableJoinTypeRightOuterJoin:
                    k = JoinType.Right;
                    break;
                default:
                    k = JoinType.Inner;
                    break;
            }
            return k;
        }
    }
    /// <summary>
    /// A null FieldAlias means the column is selected under its own name.
    /// </summary>
    internal class ColumnInfo
    {
        public readonly string TableName;
        public readonly string FieldName;
        public readonly string FieldAlias;

        public ColumnInfo(string tableName, string fieldName, string fieldAlias)
        {
            TableName = tableName;
            FieldName = fieldName;
            FieldAlias = fieldAlias;
        }

        public override string ToString()
        {
            string j = "Table: " + TableName + ", Field: " + FieldName;
            if (FieldAlias != null)
            {
                j += ", FieldAlias: " + FieldAlias;
            }
            return j;
        }
    }
    internal class RelationCondition
    {
        public readonly string SourceField;
        public readonly string DestinationField;
        public readonly ConditionType ConditionType;

        public RelationCondition(string source, string destination, ConditionType condition)
        {
            SourceField = source;
            DestinationField = destination;
            this.ConditionType = condition;
        }

        public override string ToString()
        {
            return SourceField + " " + this.ConditionType.ToString() + " " + DestinationField;
        }
    }
    /// <summary>
    /// Parent and Nested are table names that take the qualified prefix; the aliases name them in
    /// the ON conditions.
    /// </summary>
    internal class TableRelation
    {
        public readonly string Parent;
        public readonly string ParentAlias;
        public readonly string Nested;
        public readonly string NestedAlias;
        public readonly JoinType JoinType;
        public readonly List<RelationCondition> Relations;
        public TableRelation(string parent, string parentAlias, string nested, string nestedAlias, JoinType joinType, List<RelationCondition> relations)
        {
            Parent = parent;
            ParentAlias = parentAlias;
            Nested = nested;
            NestedAlias = nestedAlias;
            JoinType = joinType;
            Relations = relations;
        }
        public override string ToString()
        {
            return JoinType + ": " + Parent + " - " + Nested + " [" + string.Join(";", Relations.Select(x => x.ToString())) + "]";
        }
    }
    internal class SqlQuery
    {
        /// <summary>
        /// Tables are only used in the FROM list when there are no relations; the set drops
        /// duplicate names.
        /// </summary>
        private readonly HashSet<string> _tables = new HashSet<string>();
        private readonly List<ColumnInfo> _columns = new List<ColumnInfo>();
        private readonly List<TableRelation> _relations = new List<TableRelation>();
        private readonly string _beginSymbol = string.Empty;
        private readonly string _qualifiedName = string.Empty;
        public SqlQuery(DataProvider provider, string qualifiedName = "")
        {
            // SQL providers quote names with double quotes and all others with backticks, and
            // Quote uses the same symbol.
            _beginSymbol = provider == DataProvider.SQL ? "\"" : "`";
            if (!string.IsNullOrEmpty(qualifiedName))
            {
                // Each dotted part is quoted separately and a trailing dot is kept, so
                // "Sales.dbo." becomes "Sales"."dbo". for SQL.
                _qualifiedName = string.Join(".", qualifiedName.TrimEnd('.').Split('.').Select(x => QuoteNamePart(x))) + ".";
            }
        }

        public void AddTable(string name)
        {
            _tables.Add(name);
        }

        public void AddColumn(string tableName, string fieldName, string fieldAlias)
        {
            var column = new ColumnInfo(tableName, fieldName, fieldAlias);
            _columns.Add(column);
        }

        public void AddRelation(string parent, string parentAlias, string nested, string nestedAlias,
            JoinType joinType, List<RelationCondition> relations)
        {
            var relation = new TableRelation(parent, parentAlias, nested, nestedAlias, joinType, relations);
            _relations.Add(relation);
        }

        private string Quote(string j)
        {
            // An embedded quote symbol is doubled, so a"b becomes "a""b", and null becomes an
            // empty quoted name.
            return _beginSymbol + (j ?? string.Empty).Replace(_beginSymbol, _beginSymbol + _beginSymbol) + _beginSymbol;
        }
        private string BuildJoin(TableRelation k)
        {
            // This produces, for example, LEFT JOIN "Sales"."dbo"."Customers" "Customers" ON plus
            // the conditions.
            string l = GetJoinKeyword(k.JoinType) + " " + _qualifiedName + Quote(k.Nested) + " " + Quote(k.NestedAlias) + " ON " + BuildJoinCondition(k);
            return l;
        }
        private string BuildJoinCondition(TableRelation j)
        {
            List<string> k = new List<string>();
            foreach (RelationCondition l in j.Relations)
            {
                string condition = Quote(j.ParentAlias) + "." + Quote(l.SourceField) +
                    GetOperator(l.ConditionType) + Quote(j.NestedAlias) + "." + Quote(l.DestinationField);
                k.Add(condition);
            }
            // A single condition is used as is; several are each wrapped in parentheses and joined
            // with AND.
            if (k.Count == 1)
                return k[0];
            else
                return string.Join(" AND ", from x in k select "(" + x + ")");
        }
        private static string GetJoinKeyword(JoinType j)
        {
            string k;
            switch (j)
            {
                case JoinType.Inner:
                    k = "INNER JOIN";
                    break;
                case JoinType.Left:
                    k = "LEFT JOIN";
                    break;
                case JoinType.Right:
                    k = "RIGHT JOIN";
                    break;
                // Unlisted join types fall back to LEFT JOIN.
                default:
                    k = "LEFT JOIN";
                    break;
            }
            return k;
        }
        private static string GetOperator(ConditionType j)
        {
            string k;
            switch (j)
            {
                case ConditionType.NotEqual:
                    k = "!=";
                    break;
                case ConditionType.Greater:
                    k = ">";
                    break;
                case ConditionType.Less:
                    k = "<";
                    break;
                case ConditionType.LessOrEqual:
                    k = "<=";
                    break;
                case ConditionType.GreaterOrEqual:
                    k = ">=";
                    break;
                default:
                    k = "=";
                    break;
            }
            return k;
        }
        /// <summary>
        /// The FROM clause starts at the first relation's parent table. For each relation except
        /// the last, an opening parenthesis is added after FROM and a closing one after its join,
        /// so three joins give FROM ((T a J1) J2) J3, nesting left to right. Without relations, the
        /// tables are listed plainly.
        /// </summary>
        public string GetQuery()
        {
            var s = "SELECT ";
            s += string.Join(", ", _columns.Select(FormatColumn));
            s += Environment.NewLine;
            if (_relations.Count > 0)
            {
                string tablesGroup = string.Empty;
                List<string> list = new List<string>();
                var firstRelation = _relations.FirstOrDefault();
                foreach (var relation in _relations)
                {
                    string qr = BuildJoin(relation);
                    // The check compares references with the last list element to decide whether
                    // this join gets a closing parenthesis.
                    if (relation != _relations.LastOrDefault())
                    {
                        tablesGroup += "(";
                        qr += ")";
                    }
                    list.Add(qr);
                }
                s += "FROM " + tablesGroup + _qualifiedName + Quote(firstRelation.Parent) + " " + Quote(firstRelation.ParentAlias);
                s += Environment.NewLine;
                s += string.Join(Environment.NewLine, list);
            }
            else
            {
                // In this branch, table names are neither quoted nor prefixed and are joined by
                // commas.
                s += "FROM " + string.Join(",", _tables);
            }
            return s;
        }

        /// <summary>
        /// Maps "Table_Field" to the alias, or to the field name when there is none, which is the
        /// shape ConvertToExpression expects. If two columns share a key, the first one wins.
        /// </summary>
        public Dictionary<string, string> GetFieldMap()
        {
            var map = new Dictionary<string, string>();
            foreach (ColumnInfo column in _columns)
            {
                var key = column.TableName + "_" + column.FieldName;
                if (!map.ContainsKey(key))
                {
                    map.Add(key, column.FieldAlias ?? column.FieldName);
                }
            }
            return map;
        }

        private string QuoteNamePart(string j)
        {
            return Quote(j);
        }

        private string FormatColumn(ColumnInfo j)
        {
            // An aliased column renders as "Customers"."ID" AS "Customers_ID"; an empty or null
            // alias adds nothing.
            return Quote(j.TableName) + "." + Quote(j.FieldName) + (!string.IsNullOrEmpty(j.FieldAlias) ? " AS " + Quote(j.FieldAlias) : "");
        }
    }
}

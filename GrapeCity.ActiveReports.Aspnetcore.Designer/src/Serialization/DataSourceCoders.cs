/*
 * Converts report data sources to and from JSON objects that carry a "Type" discriminator.
 * Encoding chooses a coder by the object's runtime class, and that coder writes a fixed type name.
 * Decoding reads "Type" first and hands the object to the matching coder. Any name it does not
 * recognise goes to the generic DbDataSource coder, which builds its source from that name. The
 * public Instance bundles both directions behind a null default.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    using System;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Aspnetcore.Viewer;
    using GrapeCity.ActiveReports.Data;

    internal static class DataSourceCoders {
        /// <summary>
        /// These are the discriminator strings written under "Type". The decoder compares against
        /// them exactly, so each must match what its coder writes.
        /// </summary>
        public const string Csv = "CSV";
        public const string Json = "JSON";
        public const string Xml = "XML";
        public const string OdbcTypeName = "ODBC";
        public const string Oledb = "OLEDB";
        public const string Sql = "SQL";
        /// <summary>
        /// The "Type" entry only writes the constant, and its decode action is empty. Decoder has
        /// already chosen this coder from that value, so nothing is stored back on the object.
        /// </summary>
        private static readonly Coder<CsvDataSource> CsvCoder = JsonCoders.Class<CsvDataSource>()
            .Prop("Type",
                b => JsonValue.String(Csv),
                (b, i) => { })
            .Prop<string>("ConnectionString", x => x.ConnectionString, Coders.String)
            .End();
        private static readonly Coder<JsonDataSource> JsonCoder = JsonCoders.Class<JsonDataSource>()
            .Prop("Type",
                b => JsonValue.String(Json),
                (b, i) => { })
            .Prop<string>("ConnectionString", x => x.ConnectionString, Coders.String)
            .Prop<string>("JsonPath", x => x.JsonPath, Coders.String)
            .End();
        private static readonly Coder<XMLDataSource> XmlCoder = JsonCoders.Class<XMLDataSource>()
            .Prop("Type",
                b => JsonValue.String(Xml),
                (b, i) => { })
            .Prop<string>("FileURL", x => x.FileURL, Coders.String)
            .Prop<string>("Pattern", x => x.RecordsetPattern, Coders.String)
            .End();
        private static readonly Coder<OleDBDataSource> OledbCoder = JsonCoders.Class<OleDBDataSource>()
            .Prop("Type",
                b => JsonValue.String(Oledb),
                (b, i) => { })
            .Prop<int>("CommandTimeout", x => x.CommandTimeout, Coders.Int32)
            .Prop<string>("ConnectionString", x => x.ConnectionString, Coders.String)
            .Prop<string>("CommandText", x => x.CommandText, Coders.String)
            .End();
        private static readonly Coder<OdbcDataSource> OdbcCoder = JsonCoders.Class<OdbcDataSource>()
            .Prop("Type",
                b => JsonValue.String(OdbcTypeName),
                (b, i) => { })
            .Prop<int>("CommandTimeout", x => x.CommandTimeout, Coders.Int32)
            .Prop<string>("ConnectionString", x => x.ConnectionString, Coders.String)
            .Prop<string>("CommandText", x => x.CommandText, Coders.String)
            .End();
        private static readonly Coder<SqlDBDataSource> SqlCoder = JsonCoders.Class<SqlDBDataSource>()
            .Prop("Type",
                b => JsonValue.String(Sql),
                (b, i) => { })
            .Prop<int>("CommandTimeout", x => x.CommandTimeout, Coders.Int32)
            .Prop<string>("ConnectionString", x => x.ConnectionString, Coders.String)
            .Prop<string>("CommandText", x => x.CommandText, Coders.String)
            .End();
        /// <summary>
        /// Unlike the other coders, this one creates its instance from the JSON itself: the "Type"
        /// string is passed to the DbDataSource constructor. On encoding, ProviderName is written
        /// under "Type".
        /// </summary>
        private static readonly Coder<DbDataSource> DbDataSourceCoder = JsonCoders.Class(b => new DbDataSource(Coders.String.Decode(((JsonObject)b).Props["Type"])))
            .Prop("Type",
                b => JsonValue.String(b.ProviderName),
                (b, i) => { })
            .Prop<int>("CommandTimeout", x => x.CommandTimeout, Coders.Int32)
            .Prop<string>("ConnectionString", x => x.ConnectionString, Coders.String)
            .Prop<string>("CommandText", x => x.CommandText, Coders.String)
            .End();
        /// <summary>
        /// Cases are tested from top to bottom, with the generic DbDataSource last. Any other
        /// object, including null, which matches no type pattern, encodes as JsonValue.Nothing.
        /// </summary>
        private static readonly Encoder<object> Encoder = b => {
            switch (b) {
                case CsvDataSource csvDataSource:
                    return CsvCoder.Encode(csvDataSource);
                case JsonDataSource jsonDataSource:
                    return JsonCoder.Encode(jsonDataSource);
                case XMLDataSource xmlDataSource:
                    return XmlCoder.Encode(xmlDataSource);
                case OleDBDataSource oleDBDataSource:
                    return OledbCoder.Encode(oleDBDataSource);
                case OdbcDataSource odbcDataSource:
                    return OdbcCoder.Encode(odbcDataSource);
                case SqlDBDataSource sqlDBDataSource:
                    return SqlCoder.Encode(sqlDBDataSource);
                case DbDataSource dbDataSource:
                    return DbDataSourceCoder.Encode(dbDataSource);
                default:
                    return JsonValue.Nothing;
            }
        };

        private static readonly Projection2<object> Decoder = b => {
            // The input is cast to JsonObject before "Type" is read, so a value that is not an
            // object fails here with an InvalidCastException. The == checks are ordinal and
            // case-sensitive, so "csv" matches none of them.
            string str = Coders.String.Decode(((JsonObject)b).Props["Type"]);
            if (str == Csv)
                return CsvCoder.Decode(b);
            else if (str == Json)
                return JsonCoder.Decode(b);
            else if (str == Xml)
                return XmlCoder.Decode(b);
            else if (str == Oledb)
                return OledbCoder.Decode(b);
            else if (str == OdbcTypeName)
                return OdbcCoder.Decode(b);
            else if (str == Sql)
                return SqlCoder.Decode(b);
            // Every remaining name, such as "csv" or a provider name, reaches the generic coder,
            // which builds a DbDataSource from it.
            return DbDataSourceCoder.Decode(b);
        };

        /// <summary>
        /// Both directions are wrapped by Coders.Default, with null as the default value.
        /// </summary>
        public static readonly Coder<object> Instance = Coders.Default<object>(new Coder<object>(Encoder, Decoder), null);
    }
}

/*
 * Maps ADO.NET DbType values and .NET types to CLR types and to client type names. The static
 * constructor fills three lookup tables. GetClientTypeName reads those tables and falls back to
 * the String name for any type or DbType it doesn't know. GetSystemType has no fallback and throws
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using GrapeCity.ActiveReports.Web.Designer.Utilities;
#nullable disable
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class DbTypeMapper
    {
        /// <summary>
        /// Holds DbType members only. Members left out, such as Binary and Object, make
        /// GetSystemType throw.
        /// </summary>
        private static Dictionary<DbType, Type> dbToSystem = new Dictionary<DbType, Type>();
        /// <summary>
        /// Keys are matched by exact Type equality, so a concrete class that implements IDataReader
        /// does not find the IDataReader entry and gets the String name.
        /// </summary>
        private static Dictionary<Type, ClientType> systemToClient = new Dictionary<Type, ClientType>();
        private static Dictionary<DbType, ClientType> dbToClient = new Dictionary<DbType, ClientType>();
        /// <summary>
        /// Runs once, before the first use of any member, so the tables are full before any lookup
        /// happens.
        /// </summary>
        static DbTypeMapper()
        {
            dbToSystem[DbType.String] = typeof(string);
            dbToSystem[DbType.Byte] = typeof(byte);
            dbToSystem[DbType.SByte] = typeof(sbyte);
            dbToSystem[DbType.Int16] = typeof(short);
            dbToSystem[DbType.UInt16] = typeof(ushort);
            dbToSystem[DbType.Int32] = typeof(int);
            dbToSystem[DbType.UInt32] = typeof(uint);
            dbToSystem[DbType.Int64] = typeof(long);
            dbToSystem[DbType.UInt64] = typeof(ulong);
            dbToSystem[DbType.Single] = typeof(float);
            // VarNumeric and Currency map to decimal here, like Decimal, so these two
            // keep their precision when turned into a system type.
            dbToSystem[DbType.VarNumeric] = typeof(decimal);
            dbToSystem[DbType.Currency] = typeof(decimal);
            dbToSystem[DbType.Double] = typeof(double);
            dbToSystem[DbType.Decimal] = typeof(decimal);
            dbToSystem[DbType.Boolean] = typeof(bool);
            dbToSystem[DbType.Time] = typeof(TimeSpan);
            dbToSystem[DbType.Date] = typeof(DateTime);
            dbToSystem[DbType.DateTime] = typeof(DateTime);
            dbToSystem[DbType.DateTime2] = typeof(DateTime);
            dbToSystem[DbType.DateTimeOffset] = typeof(DateTimeOffset);
            dbToSystem[DbType.StringFixedLength] = typeof(string);
            dbToSystem[DbType.Guid] = typeof(Guid);
            dbToSystem[DbType.Xml] = typeof(string);
            dbToSystem[DbType.AnsiString] = typeof(string);
            dbToSystem[DbType.AnsiStringFixedLength] = typeof(string);

            dbToClient[DbType.String] = ClientType.String;
            // Every integer width, signed or unsigned, becomes the same Integer client type.
            dbToClient[DbType.Byte] = ClientType.Integer;
            dbToClient[DbType.SByte] = ClientType.Integer;
            dbToClient[DbType.Int16] = ClientType.Integer;
            dbToClient[DbType.UInt16] = ClientType.Integer;
            dbToClient[DbType.Int32] = ClientType.Integer;
            dbToClient[DbType.UInt32] = ClientType.Integer;
            dbToClient[DbType.Int64] = ClientType.Integer;
            dbToClient[DbType.UInt64] = ClientType.Integer;
            dbToClient[DbType.Single] = ClientType.Float;
            dbToClient[DbType.VarNumeric] = ClientType.Float;
            dbToClient[DbType.Currency] = ClientType.Float;
            dbToClient[DbType.Double] = ClientType.Float;
            dbToClient[DbType.Decimal] = ClientType.Float;
            dbToClient[DbType.Boolean] = ClientType.Boolean;
            // Time maps to DateTime on the client, even though its CLR type is TimeSpan.
            dbToClient[DbType.Time] = ClientType.DateTime;
            dbToClient[DbType.Date] = ClientType.DateTime;
            dbToClient[DbType.DateTime] = ClientType.DateTime;
            dbToClient[DbType.DateTime2] = ClientType.DateTime;
            dbToClient[DbType.DateTimeOffset] = ClientType.DateTime;
            dbToClient[DbType.StringFixedLength] = ClientType.String;
            // Guid and Xml are shown to the client as strings.
            dbToClient[DbType.Guid] = ClientType.String;
            dbToClient[DbType.Xml] = ClientType.String;
            dbToClient[DbType.AnsiString] = ClientType.String;
            dbToClient[DbType.AnsiStringFixedLength] = ClientType.String;

            systemToClient[typeof(string)] = ClientType.String;
            // A char becomes a String client type, as a one-character string.
            systemToClient[typeof(char)] = ClientType.String;
            systemToClient[typeof(byte)] = ClientType.Integer;
            systemToClient[typeof(sbyte)] = ClientType.Integer;
            systemToClient[typeof(short)] = ClientType.Integer;
            systemToClient[typeof(ushort)] = ClientType.Integer;
            systemToClient[typeof(int)] = ClientType.Integer;
            systemToClient[typeof(uint)] = ClientType.Integer;
            systemToClient[typeof(long)] = ClientType.Integer;
            systemToClient[typeof(ulong)] = ClientType.Integer;
            systemToClient[typeof(float)] = ClientType.Float;
            systemToClient[typeof(double)] = ClientType.Float;
            systemToClient[typeof(decimal)] = ClientType.Float;
            systemToClient[typeof(bool)] = ClientType.Boolean;
            // System.Single is the same type as float, so this line writes the Float value again
            // under the same key. The second Guid line below does the same for Guid.
            systemToClient[typeof(System.Single)] = ClientType.Float;
            systemToClient[typeof(Guid)] = ClientType.String;
            systemToClient[typeof(TimeSpan)] = ClientType.DateTime;
            systemToClient[typeof(DateTime)] = ClientType.DateTime;
            systemToClient[typeof(DateTimeOffset)] = ClientType.DateTime;
            systemToClient[typeof(Guid)] = ClientType.String;
            // The only entry that gives the DataSet client type.
            systemToClient[typeof(IDataReader)] = ClientType.DataSet;
        }

        public static string GetClientTypeName(Type systemType)
        {
            // Returns the enum member's name, such as "Integer" for typeof(int), not a CLR type
            // name.
            if (systemToClient.ContainsKey(systemType)) return systemToClient[systemType].ToString();
            return ClientType.String.ToString();
        }

        public static string GetClientTypeName(DbType dbType)
        {
            if (dbToClient.ContainsKey(dbType)) return dbToClient[dbType].ToString();
            return ClientType.String.ToString();
        }
        public static Type GetSystemType(DbType dbType)
        {
            // A DbType with no table entry throws a plain Exception whose message names that
            // DbType.
            if (!dbToSystem.ContainsKey(dbType)) throw new Exception(string.Format("Unsupported parameter type:{0}", dbType.ToString()));
            return dbToSystem[dbType];
        }
    }
}

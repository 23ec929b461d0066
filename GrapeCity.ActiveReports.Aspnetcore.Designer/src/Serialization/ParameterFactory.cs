/*
 * Builds ADO.NET parameters for report queries, either from the parameters declared on a report
 * query or, for stored procedures, by having the provider derive them from the database. Every
 * parameter returned is created by the given provider factory, so it matches that provider's
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ParameterFactory
    {
        /// <summary>
        /// Looks up a public static DeriveParameters method on the command builder's type by
        /// reflection; a missing builder or method yields no parameters rather than an error.
        /// Derived parameters with no name, a name containing RETURN_VALUE, or type Binary or
        /// Object are dropped. Each one kept is copied into a fresh factory parameter with a
        /// placeholder value.
        /// </summary>
        public static IEnumerable<DbParameter> GetStoredProcedureParameters(DbProviderFactory dbFactory, DbConnection connection, string procName)
        {
            using var dbCommand = connection.CreateCommand();
            dbCommand.CommandText = procName;
            dbCommand.CommandType = CommandType.StoredProcedure;
            var commandBuilder = dbFactory.CreateCommandBuilder();
            var deriveParameters = commandBuilder?.GetType().GetMethod("DeriveParameters", BindingFlags.Public | BindingFlags.Static);
            if (deriveParameters == null)
                return Enumerable.Empty<DbParameter>();
            try
            {
                deriveParameters.Invoke(null, new[] { dbCommand });
            }
            catch (TargetInvocationException tie)
            {
                // Rethrows the provider's own exception instead of the reflection wrapper, so
                // callers see the database error.
                throw tie.InnerException;
            }
            return dbCommand.Parameters.OfType<DbParameter>()
                .Where(p => p.ParameterName != null && IsSupportType(p.DbType) && p.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0)
                .Select(p =>
                {
                    var par = dbFactory.CreateParameter();
                    par.IsNullable = p.IsNullable;
                    par.Value = CreateTestValue(p);
                    par.DbType = p.DbType;
                    par.ParameterName = p.ParameterName;
                    return par;
                });
        }

        /// <summary>
        /// Placeholder so the procedure can run: DBNull when nullable, the current time for
        /// DateTime, the default for other value types (0 for Int32), otherwise an empty string.
        /// </summary>
        private static object CreateTestValue(DbParameter p)
        {
            if (p.IsNullable)
                return DBNull.Value;
            var type = DbTypeMapper.GetSystemType(p.DbType);
            if (type == typeof(DateTime))
                return DateTime.Now;
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            return string.Empty;
        }

        /// <summary>
        /// Each value expression is evaluated as a constant; a VariantError or null becomes DBNull,
        /// and a parameter the factory cannot create is skipped. A NotSupportedException while
        /// setting up the sequence yields an empty list.
        /// </summary>
        public static IEnumerable<DbParameter> GetQueryParameters(DbProviderFactory dbFactory, Query query)
        {
            try
            {
                return query.QueryParameters.Select(param =>
                    {
                        var dbParam = dbFactory.CreateParameter();
                        if (dbParam == null) { return null; }
                        dbParam.ParameterName = param.Name;
                        var constValue = param.Value.EvalConst(false);
                        if (constValue is VariantError || constValue == null)
                            constValue = DBNull.Value;
                        dbParam.Value = constValue;
                        return dbParam;
                    })
                    .Where(p => p != null);
            }
            catch (NotSupportedException)
            {
                return Enumerable.Empty<DbParameter>();
            }
        }

        private static bool IsSupportType(DbType type)
        {
            switch (type)
            {
                case DbType.Binary:
                case DbType.Object:
                    return false;
            }

            return true;
        }
    }
}

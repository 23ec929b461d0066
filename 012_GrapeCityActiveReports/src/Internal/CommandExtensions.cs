/*
 * Extension methods that tell which ADO.NET provider made a command by matching text in its
 * runtime type's full name, without referencing the provider types.
 */
using System;
using System.Data;
using System.Linq;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class CommandExtensions
	{
		public static bool IsOledbCommand(this IDbCommand command) =>
			command.GetType().FullName.Contains("System.Data.OleDb.OleDbCommand");

		/// <summary>
		/// The text has no leading root namespace, so both System.Data.SqlClient.SqlCommand and
		/// Microsoft.Data.SqlClient.SqlCommand match.
		/// </summary>
		public static bool IsSqlCommand(this IDbCommand command) =>
			command.GetType().FullName.Contains(".Data.SqlClient.SqlCommand");

		public static bool IsOdbcCommand(this IDbCommand command) =>
			command.GetType().FullName.Contains("System.Data.Odbc.OdbcCommand");

	}
}

/*
 * Reaches OLE DB schema members through reflection on the connection's runtime type, so callers
 * work with a plain DbConnection.
 */
using System.Data;
using System.Data.Common;
using System.Reflection;
using System;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class OleDbSchemaReflection
	{

		internal static Guid GetOleDbSchemaGuidPropetyValue(DbConnection cn, string propertyName)
		{
			// The schema GUID type is looked up in the assembly that defines the connection's
			// type.
			Assembly asm = Assembly.GetAssembly(cn.GetType());
			Type dbSchemaGuideType = asm.GetType("System.Data.OleDb.OleDbSchemaGuid");
			FieldInfo field = dbSchemaGuideType.GetField(propertyName, BindingFlags.Static | BindingFlags.Public);
			return (Guid)field?.GetValue(null);
		}

		internal static DataTable InvokeGetOledbSchemaTable(DbConnection cn, object[] parameters)
		{
			// Binds the public instance method by name and passes the parameters array as given.
			MethodInfo mi = cn.GetType().GetMethod("GetOleDbSchemaTable", BindingFlags.Instance | BindingFlags.Public);
			return (DataTable)mi.Invoke(cn, parameters);
		}
	}
}

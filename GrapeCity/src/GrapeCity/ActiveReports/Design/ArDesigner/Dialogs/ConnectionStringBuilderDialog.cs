using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// The data source dialog's Build button: shows the system's Data Link Properties dialog (the "DataLinks" COM object)
	/// over the owner window. Written from its callers (declared in no file of the tree). Where the system has no such
	/// object (not Windows), or the user cancels, it returns false and the string is left as it was.
	/// </summary>
	internal static class ConnectionStringBuilderDialog
	{
		public static bool BuildConnectionString(IntPtr owner, ref string connectionString)
		{
			var dataLinksType = Type.GetTypeFromProgID("DataLinks");
			var connectionType = Type.GetTypeFromProgID("ADODB.Connection");
			if (dataLinksType == null || connectionType == null)
				return false;
			var dataLinks = Activator.CreateInstance(dataLinksType);
			dataLinksType.InvokeMember("hWnd", BindingFlags.SetProperty, null, dataLinks, new object[] { owner.ToInt32() });
			// An empty string starts a new link; otherwise the dialog edits a connection that holds it.
			object connection;
			if (string.IsNullOrEmpty(connectionString))
			{
				connection = dataLinksType.InvokeMember("PromptNew", BindingFlags.InvokeMethod, null, dataLinks, null);
				if (connection == null)
					return false;
			}
			else
			{
				connection = Activator.CreateInstance(connectionType);
				connectionType.InvokeMember("ConnectionString", BindingFlags.SetProperty, null, connection, new object[] { connectionString });
				var args = new object[] { connection };
				var edited = dataLinksType.InvokeMember("PromptEdit", BindingFlags.InvokeMethod, null, dataLinks, args);
				if (!(edited is bool ok) || !ok)
					return false;
			}
			connectionString = (string)connection.GetType().InvokeMember("ConnectionString", BindingFlags.GetProperty, null, connection, null);
			return true;
		}
	}
}

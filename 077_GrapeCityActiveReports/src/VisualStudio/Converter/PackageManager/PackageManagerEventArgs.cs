using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
	/// <summary>
	/// Arguments passed to DotNetPackageManager event handler.
	/// </summary>
	public class PackageManagerEventArgs : EventArgs
	{
		/// <summary>
		/// Related Project Name.
		/// </summary>
		public string ProjectName;

		/// <summary>
		/// Related Package Name.
		/// </summary>
		public string PackageName;

		/// <summary>
		/// Related Package version.
		/// </summary>
		public string PackageVersion;

		/// <summary>
		/// Index in progress for download Packages.
		/// </summary>
		public int Index;

		/// <summary>
		/// Total Package count for download.
		/// </summary>
		public int Total;

		/// <summary>
		/// Package download and instal EventArgs message.
		/// </summary>
		public string Message;

		/// <summary>
		/// Package download and instal EventArgs Exception.
		/// </summary>
		public Exception Error;

		/// <summary>
		/// Initializes a new instance of the PackageManagerEventArgs class.
		/// </summary>
		public PackageManagerEventArgs()
		{
		}

		public PackageManagerEventArgs(string prjName, string pkgName, string pkgVer = null, int index = 0, int total = 0)
		{
			ProjectName = prjName;
			PackageName = pkgName;
			PackageVersion = pkgVer;
			Index = index;
			Total = total;
		}

		/// <summary>
		/// Error must be set before calling, or this throws.
		/// </summary>
		public string GetErrorMessage()
		{
			Type vType = Error.GetType();
			string vResult = Error.Message + "\r\n";
			// Only a PackageReferenceRollbackException gets its log lines appended; it is matched
			// by type name alone, so the NuGet type is never referenced at compile time.
			if (vType.Name == "PackageReferenceRollbackException")
			{
				PropertyInfo vProp = vType.GetProperty("LogMessages");
				if (vProp != null)
				{
					// The log collection is read through reflection: Count bounds the loop and the
					// indexer "Item" fetches each entry by position.
					object vLogMessages = vProp.GetValue(Error);
					PropertyInfo vItemProp = vLogMessages.GetType().GetProperty("Item");
					int vCount = (int)vLogMessages.GetType().GetProperty("Count").GetValue(vLogMessages);
					for (int i = 0; i < vCount; i++)
					{
						object vLogMessage = vItemProp.GetValue(vLogMessages, new object[] { i });
						PropertyInfo vMsgProp = vLogMessage.GetType().GetProperty("Message");
						// A null Message adds just the line break, so each log entry still takes
						// one line.
						vResult = vResult + vMsgProp.GetValue(vLogMessage)?.ToString() + "\r\n";
					}
				}
				return vResult;
			}
			// Other exceptions return the bare message without the trailing line break.
			return Error.Message;
		}

		public string GetErrorStackTrace()
		{
			return Error.StackTrace;
		}
	}
}

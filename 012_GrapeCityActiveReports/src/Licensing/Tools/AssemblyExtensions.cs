/*
 * Extension helpers that read identity details from an assembly: its file version, its simple
 * name, and its public key token as text.
 */
using System;
using System.Reflection;
using System.Security;
using System.Text;

namespace GrapeCity.ActiveReports.Licensing.Tools
{
	internal static class AssemblyExtensions
	{
		internal static string GetAssemblyFileVersion(this Assembly assembly)
		{
			if (assembly != null)
			{
				object[] customAttributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
				if (customAttributes.Length > 0)
				{
					if (customAttributes[0] is AssemblyFileVersionAttribute assemblyFileVersionAttribute)
					{
						return assemblyFileVersionAttribute.Version;
					}
				}

				try
				{
					AssemblyName assemblyName = assembly.GetName();
					return assemblyName.Version.ToString();
				}
				catch (SecurityException)
				{
					// We don't really care about version if we're in partial trust
				}
			}

			return string.Empty;
		}

		internal static string GetAssemblyName(this Assembly assembly)
		{
			// FullName begins with the simple name followed by a comma, so the first piece of the
			// split is the name.
			return assembly.FullName.Split(',')[0];
		}

		public static string GetPublicKeyToken(this Assembly assembly)
		{
			byte[] publicKey = assembly.GetName().GetPublicKeyToken();
			// Only an 8-byte token is formatted; each byte becomes two lowercase hex digits,
			// giving 16 characters.
			if (publicKey == null || publicKey.Length != 8)
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder(16);
			foreach (byte b in publicKey)
			{
				sb.AppendFormat("{0:x2}", b);
			}

			return sb.ToString();
		}
	}
}

/*
 * Extension helpers that read identity data from an assembly: its file version with a fallback to
 * the assembly version, its simple name, and its public key token as lowercase hex.
 */
using System;
using System.Security;
using ReflectionAssembly = System.Reflection.Assembly;

namespace GrapeCity.ActiveReports.Internal
{
	internal
	static class AssemblyExtensions
	{
		internal static string GetAssemblyFileVersion(this ReflectionAssembly assembly)
		{
			if (assembly != null)
			{
				var attributes = assembly.GetCustomAttributes(
					typeof(System.Reflection.AssemblyFileVersionAttribute), true);

				if (attributes.Length > 0)
				{
					var attribute = attributes[0] as System.Reflection.AssemblyFileVersionAttribute;
					if (attribute != null)
					{
						return attribute.Version;
					}
				}

				// When there is no file-version attribute, the assembly version is used instead; a
				// SecurityException while reading it gives an empty string, and so does a null
				// assembly.
				try
				{
					return assembly.GetName().Version.ToString();
				}
				catch (SecurityException)
				{
				}
			}

			return string.Empty;
		}

		internal
		static string GetAssemblyName(this ReflectionAssembly assembly)
		{
			// The simple name is the text before the first comma of the full name.
			return assembly.FullName.Split(',')[0];
		}

		public
		static string GetPublicKeyToken(this ReflectionAssembly assembly)
		{
			var key = assembly.GetName().GetPublicKeyToken();
			// Only an 8-byte token is formatted, giving 16 hex digits at two per byte; a missing
			// or odd-length token gives an empty string.
			if (key == null || key.Length != 8)
			{
				return string.Empty;
			}

			var str = new System.Text.StringBuilder(16);
			foreach (var i in key)
			{
				str.AppendFormat("{0:x2}", i);
			}

			return str.ToString();
		}
	}
}

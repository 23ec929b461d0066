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
				// The file-version attribute is preferred; otherwise the assembly version is used,
				// or empty if reading it throws SecurityException.
				var customAttributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
				if (customAttributes.Length > 0)
				{
					var attribute = customAttributes[0] as AssemblyFileVersionAttribute;
					if (attribute != null)
					{
						return attribute.Version;
					}
				}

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

		internal static string GetAssemblyName(this Assembly assembly)
		{
			// FullName begins with the simple name, followed by a comma.
			return assembly.FullName.Split(new[] { ',' })[0];
		}


		/// <summary>
		/// Retrieve string representation (in lowercase hexadecimal) of public key token of the specified assembly.
		/// </summary>
		/// <returns>String represents hex-digits of public key token. If assembly is not strong named, empty string is returned.</returns>
		public static string GetPublicKeyToken(this Assembly assembly)
		{
			var bytes = assembly.GetName().GetPublicKeyToken();
			// Any token that is not 8 bytes long, including none, yields an empty string, so it
			// never matches a known token.
			if (bytes == null || bytes.Length != 8)
				return string.Empty;

			var builder = new StringBuilder(16);
			foreach (var num in bytes)
			{
				// Each byte becomes two lowercase hex digits, for example 0x0A becomes "0a",
				// giving 16 characters in total.
				builder.AppendFormat("{0:x2}", num);
			}
			return builder.ToString();
		}
	}
}

using System;
using System.Reflection;
using System.Security;
using System.Text;

namespace GrapeCity.ActiveReports.Licensing.Tools
{
	/// <summary>
	/// Helpers for reading version, name and public key token from an assembly.
	/// </summary>
	internal static class AssemblyExtensions
	{
		/// <summary>
		/// Returns assembly version number based on <see cref="AssemblyFileVersionAttribute"/> for the specified assembly.
		/// </summary>
		/// <param name="assembly">The assembly to get version from.</param>
		/// <returns>Returns string representation of assembly version number.</returns>
		internal static string GetAssemblyFileVersion(this Assembly assembly)
		{
			// A null assembly yields an empty string instead of an exception.
			if (assembly != null)
			{
				// get [AssemblyFileVersion] from the assembly (if any)
				var attribs = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
				// The file version attribute takes precedence. The assembly version is used only
				// when that attribute is absent.
				if (attribs.Length > 0)
				{
					var fileVersionAttribute = attribs[0] as AssemblyFileVersionAttribute;
					if (fileVersionAttribute != null)
					{
						return fileVersionAttribute.Version;
					}
				}
				// If reading the assembly name is denied by security, the method falls back to an
				// empty string.
				try
				{
					// get AssemblyName.Version from the assembly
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
			return assembly.FullName.Split(',')[0];
		}

		/// <summary>
		/// Returns public key token of the target assembly. 
		/// Public key token is a hexadecimal string of 16 digits which is a part of strong name of the assembly.
		/// </summary>
		/// <param name="assembly">The target assembly.</param>
		/// <returns>Public key token of the target assembly.</returns>
		public static string GetPublicKeyToken(this Assembly assembly)
		{
			var token = assembly.GetName().GetPublicKeyToken();

			// Strong-name tokens are 8 bytes. An unsigned assembly or any other length gives an
			// empty string.
			if (token == null || token.Length != 8)
			{
				return string.Empty;
			}

			var sb = new StringBuilder(/*8 * 2 = 16*/16);

			foreach (var b in token)
			{
				// Each byte becomes two lowercase hex digits, so 8 bytes give 16 characters.
				sb.AppendFormat("{0:x2}", b);
			}

			return sb.ToString();
		}
	}
}

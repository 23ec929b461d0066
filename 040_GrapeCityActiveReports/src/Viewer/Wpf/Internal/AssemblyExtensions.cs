/*
 * Reads an assembly's file version, simple name and public key token by reflection, returning an
 * empty string where the version or token can't be obtained.
 */
using System;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class AssemblyExtensions
    {
        internal static string GetAssemblyFileVersion(this Assembly assembly)
        {
            if (assembly != null)
            {
                var attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
                if (attributes.Length > 0)
                {
                    // Only the first attribute found is checked. Failing that, the assembly
                    // version is used, and a SecurityException there yields an empty string.
                    if (attributes[0] is AssemblyFileVersionAttribute fileAttribute)
                    {
                        return fileAttribute.Version;
                    }
                }
                try
                {
                    return assembly.GetName().Version!.ToString();
                }
                catch (System.Security.SecurityException)
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// FullName reads "Name, Version=..., ..."; the text before the first comma is the simple
        /// name.
        /// </summary>
        internal static string GetAssemblyName(this Assembly assembly) => assembly.FullName.Split(',')[0];

        public static string GetPublicKeyToken(this Assembly assembly)
        {
            var token = assembly.GetName().GetPublicKeyToken();
            // Tokens other than 8 bytes give an empty string. Each byte becomes two lowercase hex
            // digits, so 0x0A gives "0a" and a full token gives 16 characters.
            if (token == null || token.Length != 8)
            {
                return string.Empty;
            }
            var builder = new StringBuilder(16);
            foreach (var data in token)
            {
                builder.AppendFormat("{0:x2}", data);
            }
            return builder.ToString();
        }
    }
}

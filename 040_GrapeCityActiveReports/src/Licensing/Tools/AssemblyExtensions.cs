using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Licensing.Tools
{
    internal static class AssemblyExtensions
    {
        /// <summary>
        /// Get assembly version from FileVersionAttribute if is defined or assembly.Version.
        /// </summary>
        internal static string GetAssemblyFileVersion(this Assembly assembly)
        {
            if (assembly != null)
            {
                // The attribute takes precedence over the assembly version, so a file version can
                // differ from the binding version.
                object[] attr = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);

                if (attr.Length > 0)
                {
                    AssemblyFileVersionAttribute fva = attr[0] as AssemblyFileVersionAttribute;
                    if (fva != null)
                        return fva.Version;
                }
                // Reading the assembly name can be denied under partial trust; the method then
                // returns an empty string instead of throwing.
                try
                {
                    return assembly.GetName().Version.ToString();
                }
                catch (System.Security.SecurityException)
                {
                    // NOP
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the simple name of an assembly, that is to say without the encoded culture, version, public key.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>The simple assembly name.</returns>
        internal static string GetAssemblyName(this Assembly assembly)
        {
            // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so the
            // first comma-separated part is the simple name.
            string[] part = assembly.FullName.Split(new[] { ',' });

            return part[0];
        }

        public static string GetPublicKeyToken(this Assembly assembly)
        {
            byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
            // An unsigned assembly has no token, and an empty string is returned for it; a valid
            // token is always 8 bytes.
            if (publicKeyToken == null || publicKeyToken.Length != 8)
            {
                return string.Empty;
            }
            StringBuilder stringBuilder = new StringBuilder(16);
            byte[] array = publicKeyToken;
            foreach (byte item in array)
            {
                // Each byte becomes two lowercase hex digits, so 8 bytes give a 16-character token
                // such as "0123456789abcdef".
                stringBuilder.AppendFormat("{0:x2}", item);
            }
            return stringBuilder.ToString();
        }
    }
}

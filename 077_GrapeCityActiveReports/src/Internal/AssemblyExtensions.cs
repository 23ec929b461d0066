using System.Reflection;
using System.Security;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Extensions applicable to assembly.
    /// </summary>
    internal static class AssemblyExtensions
    {
        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Gets the value of the AssemblyFileVersion attribute if available. The property is not part
        /// of <see cref="AssemblyName"/>. Here the solution is to load this attribute. If this attribute
        /// is not avaiable <see cref="AssemblyName.Version"/> is returned.
        /// </summary>
        /// <param name="assembly"><see cref="Assembly"/> instance to get the AssemblyFileVersion from.</param>
        /// <returns>Returns the AssemblyFileVersion if available otherwise the
        /// <see cref="AssemblyName.Version"/> is returned.</returns>
        internal static string GetAssemblyFileVersion(this Assembly assembly)
        {
            if (assembly != null)
            {
                // Inherited attributes are included. Only the first match is used.
                object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
                if (attributes.Length > 0)
                {
                    if (attributes[0] is AssemblyFileVersionAttribute version)
                        return version.Version;
                }
                try
                {
                    // GetName can throw SecurityException under partial trust. That case falls
                    // through to the empty result.
                    return assembly.GetName().Version.ToString();
                }
                catch (SecurityException)
                {
                    // Ignore, just don't have the version info.
                }
            }
            // A null assembly, or a version that could not be read, both give an empty string,
            // never null.
            return string.Empty;
        }





        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Gets the assembly name from the full name of the <see cref="Assembly"/>.
        /// For example:
        /// <code>
        /// string assemblyName=myAssembly.GetAssemblyName();
        /// </code>
        /// </summary>
        /// <param name="assembly"><see cref="Assembly"/> instance to get the name.</param>
        /// <returns>Returns Assembly name.</returns>
        internal static string GetAssemblyName(this Assembly assembly)
        {
            return assembly.FullName.Split(',')[0];
        }

        public static string GetPublicKeyToken(this Assembly assembly)
        {
            byte[] token = assembly.GetName().GetPublicKeyToken();
            // Unsigned assemblies have no token. A token of any length other than 8 bytes is
            // treated as absent.
            if (token == null || token.Length != 8)
                return string.Empty;

            // Eight bytes give 16 lowercase hex characters, for example "b03f5f7f11d50a3a".
            StringBuilder sb = new StringBuilder(16);
            foreach (byte b in token)
                sb.AppendFormat("{0:x2}", b);
            return sb.ToString();
        }
    }
}

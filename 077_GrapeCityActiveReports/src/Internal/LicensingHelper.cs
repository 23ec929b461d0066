/*
 * Static helpers for the licence flow. IsAppToolsLicensingMode tells whether the entry assembly is
 * one of four listed assemblies with a given public key token and this library's major version.
 * RunActivateTool starts the activation executable if it is installed. GetMachineName reads the
 * machine name without throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
    internal class LicensingHelper
    {
        public static bool IsAppToolsLicensingMode
        {
            get
            {
                var args = Assembly.GetEntryAssembly();
                if (args != null)
                {
                    var key = AssemblyExtensions.GetPublicKeyToken(args);
                    var assemblyName = args.GetName();
                    var assemblyShortName = assemblyName.Name;
                    var comparer = StringComparer.InvariantCultureIgnoreCase;
                    // All three tests must pass: the token matches, the major version equals this
                    // library's, and the short name is one of the four listed, ignoring case. A
                    // different major version fails even with the right token and name.
                    return comparer.Equals("cc4967777c49a3ff", key) &&
                           assemblyName.Version.Major == ProductConstants.MajorVersion &&
                           (comparer.Equals(assemblyShortName, "ActiveReports.Viewer") ||
                            comparer.Equals(assemblyShortName, "ActiveReports.DesignerClassic") ||
                            comparer.Equals(assemblyShortName, "ActiveReports.WpfViewer") ||
                            comparer.Equals(assemblyShortName, "ActiveReports.Designer"));
                }

                return false;
            }
        }

        /// <summary>
        /// Returns false without starting anything when the executable is absent under the common
        /// application data folder. Otherwise it starts the executable and returns true without
        /// waiting for it.
        /// </summary>
        public static bool RunActivateTool()
        {
            var applicationDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var activateTool = Path.Combine(applicationDirectory, "GrapeCity", "gclm", "gclm.exe");
            if (!File.Exists(activateTool))
                return false;

            Process.Start(activateTool);
            return true;
        }

        /// <summary>
        /// Any failure yields an empty string. ShouldShowDialog treats an empty name as unknown and
        /// skips its machine comparison.
        /// </summary>
        internal static string GetMachineName()
        {
            var machineName = "";
            try
            {
                machineName = Environment.MachineName;
            }
            catch
            {
                // ignored
            }
            return machineName;
        }
    }
}

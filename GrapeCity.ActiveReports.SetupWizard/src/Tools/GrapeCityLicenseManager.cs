/*
 * Starts an external client program from the machine-wide application data folder, and does
 * nothing when its executable is not there.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace GrapeCity.ActiveReports.SetupWizard.Tools
{
    internal class GrapeCityLicenseManager
    {
        /// <summary>
        /// Returns null unless the client executable exists under CommonApplicationData\GARRITO.
        /// </summary>
        private static string GetSA3Path()
        {
            var commonAppDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The folder and the fixed relative part are joined into one string before
            // Path.Combine, so the result is the common application data path followed by that
            // part.
            var launcherPath = Path.Combine(commonAppDataFolderPath + @"\GARRITO\synenor-ui.exe");
            if (!File.Exists(launcherPath))
                return null;
            return launcherPath;
        }

        internal static void Launch()
        {
            var path = GetSA3Path();
            if (string.IsNullOrEmpty(path))
                return;
            // Starts through the shell, with the executable's own folder as the working directory.
            var process = new Process
            {
                StartInfo =
                {
                    UseShellExecute = true,
                    FileName = path,
                    WorkingDirectory = Path.GetDirectoryName(path)
                }
            };
            process.Start();
        }
    }
}

/*
 * Fills a combo box with OLE DB provider ProgIDs, read from the local machine registry when the
 * combo box is constructed. GetProviderList scans each class under the CLSID key and keeps the
 * classes that have both an OLE DB Provider subkey and a ProgID.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed partial class OleDbProviderComboBox : ComboBoxEx
    {
        /// <summary>
        /// This path is relative to HKEY_LOCAL_MACHINE and opened read-only. The other two
        /// constants are appended to each CLSID subkey name, so a class key {X} is probed as
        /// {X}\OLE DB Provider and as {X}\ProgID.
        /// </summary>
        private const string CLSIDRegistryName = @"Software\Classes\CLSID";
        private const string OLEDBProviderName = @"\OLE DB Provider";
        private const string ProgIDName = @"\ProgID";

        public OleDbProviderComboBox(IServiceProvider serviceProvider) : base (serviceProvider, null)
        {
            Items.AddRange(GetProviderList());
        }

        private string[] GetProviderList()
        {
            var classesRegistryKey = Registry.LocalMachine.OpenSubKey(CLSIDRegistryName, false);
            if (classesRegistryKey is null)
            {
                // A missing CLSID key yields an empty list instead of an exception.
                return Array.Empty<string>();
            }

            var providers = new List<string>();
            foreach (var key in classesRegistryKey.GetSubKeyNames())
            {
                var providerRegistryKey = classesRegistryKey.OpenSubKey(
                    string.Format("{0}{1}", key, OLEDBProviderName));
                if (providerRegistryKey is not null)
                {
                    var progIdRegistryKey = classesRegistryKey.OpenSubKey(
                        string.Format("{0}{1}", key, ProgIDName));
                    if (progIdRegistryKey is not null)
                    {
                        var progId = (string)progIdRegistryKey.GetValue("");
                        // Skips empty ProgIDs, exact duplicates, and any ProgID that starts with
                        // msdasql., compared without regard to case.
                        if (!string.IsNullOrEmpty(progId) && !providers.Contains(progId)
                            && !progId.StartsWith("msdasql.", StringComparison.InvariantCultureIgnoreCase))
                        {
                            providers.Add(progId);
                        }
                    }
                }
            }

            return providers.ToArray();
        }
    }
}

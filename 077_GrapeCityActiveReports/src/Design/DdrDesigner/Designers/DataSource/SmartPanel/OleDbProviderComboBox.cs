/*
 * Fills a combo box, when it is built, with OLE DB provider ProgIDs read from the local machine
 * registry. GetProviderList walks every subkey of the CLSID key. It keeps those that have an OLE
 * DB Provider subkey and reads the default value of their ProgID subkey.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    ///     Provides a combobox control that displays the names of the installed OLE DB providers.
    /// </summary>
    internal sealed class OleDbProviderComboBox : ComboBoxEx
    {
        private const string CLSIDRegistryName = @"Software\Classes\CLSID";
        private const string OLEDBProviderName = @"\OLE DB Provider";
        private const string ProgIDName = @"\ProgID";

        public OleDbProviderComboBox(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            Items.AddRange(GetProviderList());
        }

        private string[] GetProviderList()
        {
            var key = Registry.LocalMachine.OpenSubKey(CLSIDRegistryName, false);
            // A missing CLSID key yields an empty list rather than an error.
            if (key == null)
                return new string[0];

            var names = new List<string>();
            foreach (var clsid in key.GetSubKeyNames())
            {
                // Classes without the provider subkey are skipped.
                if (key.OpenSubKey($"{clsid}{OLEDBProviderName}") == null)
                    continue;
                var subKey = key.OpenSubKey($"{clsid}{ProgIDName}");
                if (subKey == null)
                    continue;
                // A null value name reads the key's default value.
                var name = (string) subKey.GetValue(null);
                // Empty names, repeats and ProgIDs starting with msdasql. (in any case) are
                // skipped, so each name appears once, in registry order.
                if (String.IsNullOrEmpty(name) || names.Contains(name) ||
                    name.StartsWith("msdasql.", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                names.Add(name);
            }

            return names.ToArray();
        }
    }
}

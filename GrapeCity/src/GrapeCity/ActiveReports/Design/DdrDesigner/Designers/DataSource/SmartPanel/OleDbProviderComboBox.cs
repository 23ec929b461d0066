/*
 * Fills a combo box with the ProgIDs of OLE DB providers found in the local machine registry. The
 * constructor calls GetProviderList once. That method walks every subkey of
 * HKLM\Software\Classes\CLSID and keeps those that have both an "OLE DB Provider" subkey and a
 * non-empty default ProgID value. It skips duplicates and names starting with "msdasql.", and
 * keeps the rest in registry enumeration order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class OleDbProviderComboBox : ComboBoxEx
    {
        private const string CLSIDRegistryName = @"Software\Classes\CLSID";
        private const string OLEDBProviderName = @"\OLE DB Provider";
        private const string ProgIDName = @"\ProgID";

        public OleDbProviderComboBox(IServiceProvider serviceProvider) : base(serviceProvider, null)
        {
            Items.AddRange(GetProviderList());
        }

        private string[] GetProviderList()
        {
            var clsidKey = Registry.LocalMachine.OpenSubKey(CLSIDRegistryName, false);
            if (clsidKey == null)
            {
                // With no readable CLSID key, the combo box simply stays empty.
                return new string[] { };
            }

            var result = new List<string>();
            foreach (var keyName in clsidKey.GetSubKeyNames())
            {
                if (clsidKey.OpenSubKey(string.Format("{0}{1}", keyName, OLEDBProviderName)) == null)
                {
                    continue;
                }

                var key = clsidKey.OpenSubKey(String.Format("{0}{1}", keyName, ProgIDName));
                if (key == null)
                {
                    continue;
                }

                var providerName = (string)key.GetValue("");
                // List.Contains compares case-sensitively, so two ProgIDs that differ only in case
                // are both kept.
                if (String.IsNullOrEmpty(providerName) || result.Contains(providerName))
                {
                    continue;
                }

                if (providerName.StartsWith("msdasql.", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                result.Add(providerName);
            }

            return result.ToArray();
        }
    }
}

/*
 * Fills a combo box at construction with the ProgID of each OLE DB provider registered under the
 * machine's CLSID registry key. A class counts as a provider when it has an OLE DB provider
 * subkey; empty, repeated and "msdasql." names are skipped. A missing CLSID key gives an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class OleDbProviderComboBox : ComboBoxEx
	{
		public OleDbProviderComboBox(IServiceProvider isp)
				: base(isp, null)
		{
			Items.AddRange(GetProviderList());
		}
		
		/// <summary>
		/// Returns Olebd provider list
		/// </summary>
		private string[] GetProviderList()
		{
			// Opened read-only under HKEY_LOCAL_MACHINE.
			RegistryKey subkey = Registry.LocalMachine.OpenSubKey(CLSIDRegistryName, false);
			if ((subkey == null))
			{
				return new string[0];
			}
			
			List<string> providers = new List<string>();
			foreach (string clsid in subkey.GetSubKeyNames())
			{
				//Provider determines by OLE DB Provider field in each CLSID folder.
				if ((subkey.OpenSubKey(string.Format("{0}{1}", clsid, OLEDBProviderName)) != null))
				{
					var progIdKey = subkey.OpenSubKey($"{clsid}{ProgIDName}");
					if (progIdKey != null)
					{
						// The ProgID is the key's default (unnamed) value.
						string name = (string)progIdKey.GetValue("");
						// Contains is case-sensitive, while the "msdasql." prefix test ignores
						// case.
						if (!string.IsNullOrEmpty(name) && !providers.Contains(name) && !name.StartsWith("msdasql.", StringComparison.InvariantCultureIgnoreCase))
						{
							providers.Add(name);
						}
					}
				}
			}
			
			return providers.ToArray();
		}
	}
}

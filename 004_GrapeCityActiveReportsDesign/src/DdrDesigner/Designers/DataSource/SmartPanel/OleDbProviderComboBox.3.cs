using System;
using Microsoft.Win32;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class OleDbProviderComboBox : ComboBoxEx
	{
		public OleDbProviderComboBox(IServiceProvider serviceProvider)
			: base(serviceProvider, null /*managerModeServices*/)
		{
			base.Items.AddRange(GetProviderList());
		}
		/// <summary>
		/// Lists OLE DB providers by ProgID from registered COM classes under HKEY_LOCAL_MACHINE.
		/// Returns an empty array when the key is missing.
		/// </summary>
		private string[] GetProviderList()
		{
			// Set name of registry subkey to search
			RegistryKey? regListProviders = Registry.LocalMachine.OpenSubKey(CLSIDRegistryName, false);
			if (regListProviders == null)
				return Array.Empty<string>();
			List<string> listProviders = new List<string>();
			string[] clsids = regListProviders.GetSubKeyNames();
			foreach (string clsid in clsids)
			{
				// Any OLE DB provider will add new subKey to your CLSID folder. So you can 
				// check if current key has correct subkey( normally OLE DB div is a child of CLSID).
				RegistryKey regOLEDB = regListProviders.OpenSubKey(string.Format("{0}{1}", clsid, OLEDBProviderName));
				if (regOLEDB != null)
				{
					// Get requested value ( name of OLE DB provider)
					RegistryKey regProgIDs = regListProviders.OpenSubKey(string.Format("{0}{1}", clsid, ProgIDName));
					if (regProgIDs != null)
					{
						string? progIDItemValue = (string?)regProgIDs.GetValue("");
						// Empty ProgIDs and duplicates are skipped, as are names starting with
						// "msdasql." in any case; list order follows registry enumeration.
						if (!string.IsNullOrEmpty(progIDItemValue) && !listProviders.Contains(progIDItemValue!) && (!progIDItemValue!.StartsWith("msdasql.", StringComparison.InvariantCultureIgnoreCase)))
							listProviders.Add(progIDItemValue!);
					}
				}
			}
			return listProviders.ToArray();
		}
	}
}

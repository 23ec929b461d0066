// Written for the build: the screen of the import from text file that SlpMain's menu opens. Its own screen is
// not in this tree: this one chooses the data the file holds and imports it into the database (TextImport).
using System;
using System.Collections;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the import from text file.
	/// </summary>
	public class SetupTextImport : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpSetupImport m_ImportSettings;
		public string m_sFilePathName;
		protected ComboBox m_comboData;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			m_comboData = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
			foreach (SlpDataTableId nTableId in Enum.GetValues(typeof(SlpDataTableId)))
			{
				if (m_SlpClient.GetTable(nTableId) != null && m_SlpClient.IsDataViewSupported(nTableId))
					m_comboData.Items.Add(new DataItem(nTableId));
			}
			foreach (DataItem item in m_comboData.Items)
			{
				if ((int)item.m_nTableId == DataId)
					m_comboData.SelectedItem = item;
			}
			ButtonEx buttonRun = new ButtonEx { Text = ResourceManage.GetString(RunText), AutoSize = true };
			buttonRun.Click += delegate { if (m_comboData.SelectedItem != null) Report(Run(((DataItem)m_comboData.SelectedItem).m_nTableId)); };
			panel.Controls.AddRange(new Control[] { new LabelEx { Text = m_sFilePathName, AutoSize = true }, m_comboData, buttonRun });
			Controls.Add(panel);
		}

		protected virtual int DataId
		{
			get { return m_ImportSettings.m_nImportData; }
		}

		protected virtual string RunText
		{
			get { return "Import"; }
		}

		protected virtual SlpErrCode Run(SlpDataTableId nTableId)
		{
			m_ImportSettings.m_sFilePath = m_sFilePathName;
			m_ImportSettings.m_nImportData = (int)nTableId;
			int nReqId;
			ArrayList aScaleIds, aCmds;
			return new TextImport(m_SlpClient, m_ImportSettings).DoImport(out nReqId, null, false, out aScaleIds, out aCmds);
		}

		private void Report(SlpErrCode nErrCode)
		{
			if (nErrCode != SlpErrCode.OK)
				ClientUtils.ShowErrorMessage(nErrCode);
			else
				MessageBox.Show(ResourceManage.GetString(RunText + " finished."), SlpApp.theApp.sSoftName);
		}

		/// <summary>A table of the list, shown by its name.</summary>
		protected class DataItem
		{
			public SlpDataTableId m_nTableId;

			public DataItem(SlpDataTableId nTableId)
			{
				m_nTableId = nTableId;
			}

			public override string ToString()
			{
				return SlpUtils.GetSlpDataTableName(m_nTableId);
			}
		}
	}
}

// Written for the build: the screen of the import from text file that SlpMain's menu opens. Its own screen is
// not in this tree: this one chooses the data and the operation of the import settings MainForm hands it and
// imports the file chosen through the program's TextImport, as the scheduled import does; the settings are
// kept in the setup for the next import.
using System;
using System.Collections;
using System.Linq;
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
		public ComboBox m_comboData = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
		public ComboBox m_comboOp = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
		public CheckBox m_checkSend = new CheckBox { AutoSize = true };

		/// <summary>The tables of the database the user may see (or change), each under its name.</summary>
		public static object[] Tables(SlpClient slpClient, bool bUpdate)
		{
			return Enum.GetValues(typeof(SlpDataTableId)).Cast<SlpDataTableId>().Where(n => (int)n < (int)SlpDataTableId.SlpChildTable_End).Distinct()
				.Where(n => bUpdate ? slpClient.IsDataUpdateSupported(n) : slpClient.IsDataViewSupported(n))
				.Select(n => (object)new TableItem(n)).ToArray();
		}

		/// <summary>A table of the list, shown under its name.</summary>
		public class TableItem
		{
			public readonly SlpDataTableId m_nTableId;
			public TableItem(SlpDataTableId nTableId) { m_nTableId = nTableId; }
			public override string ToString() { return SlpUtils.GetSlpDataTableName(m_nTableId); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_comboData.Items.AddRange(Tables(m_SlpClient, true));
			m_comboData.SelectedItem = m_comboData.Items.Cast<TableItem>().FirstOrDefault(k => (int)k.m_nTableId == m_ImportSettings.m_nImportData);
			m_comboOp.Items.AddRange(new object[] { DataOpType.Update, DataOpType.Add, DataOpType.Delete });
			m_comboOp.SelectedItem = m_ImportSettings.m_TextImportOpType;
			m_checkSend.Text = ResourceManage.GetString("Send to scales");
			m_checkSend.Checked = m_ImportSettings.m_bSendToScales;
			ButtonEx buttonImport = new ButtonEx { Text = ResourceManage.GetString("Import"), AutoSize = true };
			buttonImport.Click += buttonImport_Click;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { new Label { Text = m_sFilePathName, AutoSize = true }, m_comboData, m_comboOp, m_checkSend, buttonImport });
			Controls.Add(panel);
		}

		private void buttonImport_Click(object sender, EventArgs e)
		{
			if (m_comboData.SelectedItem == null)
			{
				MessageBox.Show(ResourceManage.GetString("Please select the data."), SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			m_ImportSettings.m_nImportData = (int)((TableItem)m_comboData.SelectedItem).m_nTableId;
			m_ImportSettings.m_TextImportOpType = (DataOpType)(m_comboOp.SelectedItem ?? DataOpType.Update);
			m_ImportSettings.m_bSendToScales = m_checkSend.Checked;
			m_ImportSettings.m_sFilePath = m_sFilePathName;
			Cursor.Current = Cursors.WaitCursor;
			int nReqId;
			ArrayList aScaleIds, aCmds;
			TextImport textImport = new TextImport(m_SlpClient, m_ImportSettings);
			SlpErrCode nErrCode = textImport.DoImport(out nReqId, null, false, out aScaleIds, out aCmds);
			Cursor.Current = Cursors.Default;
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode, m_sFilePathName);
				return;
			}
			m_SlpClient.PutSetupObject(SlpSetupType.TextImport, m_ImportSettings);
			MessageBox.Show(ResourceManage.GetString("Process Completed."), SlpApp.theApp.sSoftName);
		}
	}
}

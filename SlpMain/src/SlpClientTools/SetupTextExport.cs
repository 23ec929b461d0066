// Written for the build: the screen of the export to text file that SlpMain's menu opens. Its own screen is
// not in this tree: this one chooses the data of the export settings MainForm hands it and exports it, all its
// fields, into the file chosen through the program's TextExport, as the scheduled export does; the settings are
// kept in the setup for the next export.
using System;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the export to text file.
	/// </summary>
	public class SetupTextExport : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpSetupExport m_ExportSettings;
		public string m_sFilePathName;
		public ComboBox m_comboData = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_comboData.Items.AddRange(SetupTextImport.Tables(m_SlpClient, false));
			m_comboData.SelectedItem = m_comboData.Items.Cast<SetupTextImport.TableItem>().FirstOrDefault(k => (int)k.m_nTableId == m_ExportSettings.m_nExportData);
			ButtonEx buttonExport = new ButtonEx { Text = ResourceManage.GetString("Export"), AutoSize = true };
			buttonExport.Click += buttonExport_Click;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { new Label { Text = m_sFilePathName, AutoSize = true }, m_comboData, buttonExport });
			Controls.Add(panel);
		}

		private void buttonExport_Click(object sender, EventArgs e)
		{
			if (m_comboData.SelectedItem == null)
			{
				MessageBox.Show(ResourceManage.GetString("Please select the data."), SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			m_ExportSettings.m_nExportData = (int)((SetupTextImport.TableItem)m_comboData.SelectedItem).m_nTableId;
			m_ExportSettings.m_sFilePath = m_sFilePathName;
			m_ExportSettings.m_aFieldIds = null;
			Cursor.Current = Cursors.WaitCursor;
			SlpErrCode nErrCode = new TextExport(m_SlpClient, m_ExportSettings).DoExport(null);
			Cursor.Current = Cursors.Default;
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode, m_sFilePathName);
				return;
			}
			m_SlpClient.PutSetupObject(SlpSetupType.TextExport, m_ExportSettings);
			MessageBox.Show(ResourceManage.GetString("Process Completed."), SlpApp.theApp.sSoftName);
		}
	}
}

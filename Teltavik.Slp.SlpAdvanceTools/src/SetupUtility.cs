// Written for the build: the setup utility of the programs (092's Setup Utility, ConfigManager's
// Setup Utility menu). It locks the general settings of the server, lists their plain values
// (numbers, switches, texts and choices) for editing and puts them back on Save; the lock is
// given up when the window closes. Opened with bRefreshSetup (ConfigManager), it also refreshes
// the client's setup after a save; 092 refreshes it itself once the window is closed.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class SetupUtility : FormEx
	{
		public SlpClient m_SlpClient;

		private readonly bool m_bRefreshSetup;
		private SlpGeneralSetup m_GeneralSettings;
		private bool m_bLocked;
		private DataGridView gridSettings;
		private ButtonEx buttonSave;
		private ButtonEx buttonClose;

		public SetupUtility(bool bRefreshSetup)
		{
			m_bRefreshSetup = bRefreshSetup;
			gridSettings = new DataGridView();
			buttonSave = new ButtonEx();
			buttonClose = new ButtonEx();
			SuspendLayout();
			gridSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gridSettings.Location = new Point(12, 12);
			gridSettings.Size = new Size(520, 400);
			gridSettings.AllowUserToAddRows = false;
			gridSettings.AllowUserToDeleteRows = false;
			gridSettings.RowHeadersVisible = false;
			gridSettings.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			gridSettings.Columns.Add("Setting", ResourceManage.GetString("Setting"));
			gridSettings.Columns.Add("Value", ResourceManage.GetString("Value"));
			gridSettings.Columns[0].ReadOnly = true;
			buttonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonSave.Location = new Point(376, 422);
			buttonSave.Size = new Size(75, 25);
			buttonSave.Text = ResourceManage.GetString("Save");
			buttonSave.Click += new EventHandler(buttonSave_Click);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.Location = new Point(457, 422);
			buttonClose.Size = new Size(75, 25);
			buttonClose.Text = ResourceManage.GetString("Close");
			buttonClose.DialogResult = DialogResult.Cancel;
			CancelButton = buttonClose;
			ClientSize = new Size(544, 459);
			Controls.AddRange(new Control[] { gridSettings, buttonSave, buttonClose });
			MinimizeBox = false;
			Name = "SetupUtility";
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("SetupUtility");
			ResumeLayout(false);
		}

		/// <summary>The fields shown: instance fields of a plain type (number, switch, text, choice).</summary>
		private static bool IsEditable(FieldInfo field)
		{
			Type type = field.FieldType;
			return type == typeof(int) || type == typeof(bool) || type == typeof(string) || type.IsEnum;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			object setupObject;
			SlpErrCode nErr = m_SlpClient.GetSetupObject(SlpSetupType.GeneralSettings, true, out setupObject);
			if (nErr != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErr);
				buttonSave.Enabled = false;
				return;
			}
			m_bLocked = true;
			m_GeneralSettings = (SlpGeneralSetup)setupObject;
			foreach (FieldInfo field in typeof(SlpGeneralSetup).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!IsEditable(field))
					continue;
				int nRow = gridSettings.Rows.Add(field.Name, null);
				DataGridViewRow row = gridSettings.Rows[nRow];
				row.Tag = field;
				object oValue = field.GetValue(m_GeneralSettings);
				if (field.FieldType == typeof(bool))
				{
					row.Cells[1] = new DataGridViewCheckBoxCell();
					row.Cells[1].Value = oValue;
				}
				else if (field.FieldType.IsEnum)
				{
					DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
					cell.Items.AddRange(Enum.GetNames(field.FieldType));
					row.Cells[1] = cell;
					cell.Value = oValue.ToString();
				}
				else
				{
					row.Cells[1].Value = oValue == null ? "" : oValue.ToString();
				}
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			if (m_GeneralSettings == null)
				return;
			gridSettings.EndEdit();
			foreach (DataGridViewRow row in gridSettings.Rows)
			{
				FieldInfo field = (FieldInfo)row.Tag;
				object oCell = row.Cells[1].Value;
				try
				{
					if (field.FieldType == typeof(bool))
						field.SetValue(m_GeneralSettings, oCell is bool && (bool)oCell);
					else if (field.FieldType.IsEnum)
						field.SetValue(m_GeneralSettings, Enum.Parse(field.FieldType, Convert.ToString(oCell)));
					else if (field.FieldType == typeof(int))
						field.SetValue(m_GeneralSettings, int.Parse(Convert.ToString(oCell).Trim()));
					else
						field.SetValue(m_GeneralSettings, Convert.ToString(oCell) ?? "");
				}
				catch (Exception)
				{
					gridSettings.CurrentCell = row.Cells[1];
					MessageBox.Show(ResourceManage.GetString("MsgOutOfRange") + " " + field.Name, SlpApp.theApp.sSoftName);
					return;
				}
			}
			SlpErrCode nErr = m_SlpClient.PutSetupObject(SlpSetupType.GeneralSettings, m_GeneralSettings);
			if (nErr != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErr);
				return;
			}
			if (m_bRefreshSetup)
				m_SlpClient.RefreshSetup();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (m_bLocked)
			{
				m_SlpClient.LockSetupObject(SlpSetupType.GeneralSettings, false);
				m_bLocked = false;
			}
			base.OnFormClosed(e);
		}
	}
}

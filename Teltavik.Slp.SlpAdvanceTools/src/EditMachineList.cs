// Written for the build: edits the data distribution machine list of a Uni7 scale config
// (ScaleUni7ConfigDialog's machine page). m_MachineList holds one 8-byte record per machine
// (byte 0 the machine number, byte 1 the send flag value, bytes 4 to 7 the IP address in network
// order) and is changed in place; the column titles and the send flag names and values come from
// the caller.
using System;
using System.Collections;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class EditMachineList : FormEx
	{
		private const int MaxMachines = 32;

		public SlpArrayList m_MachineList;
		public string m_sIPAdd = "IP Address";
		public string m_sMachineNo = "Machine No.";
		public string m_sSendflag = "Send Flag";
		/// <summary>The names of the send flag values, in the order of m_aSelectedVal.</summary>
		public ArrayList m_aSelected = new ArrayList();
		public ArrayList m_aSelectedVal = new ArrayList();

		private ListView listMachines;
		private NumericUpDown numericMachineNo;
		private ComboBox comboSendFlag;
		private TextBox textIP;
		private ButtonEx buttonAdd;
		private ButtonEx buttonChange;
		private ButtonEx buttonDelete;
		private ButtonEx buttonClose;

		public EditMachineList()
		{
			listMachines = new ListView();
			numericMachineNo = new NumericUpDown();
			comboSendFlag = new ComboBox();
			textIP = new TextBox();
			buttonAdd = new ButtonEx();
			buttonChange = new ButtonEx();
			buttonDelete = new ButtonEx();
			buttonClose = new ButtonEx();
			SuspendLayout();
			listMachines.Location = new Point(12, 12);
			listMachines.Size = new Size(400, 300);
			listMachines.View = View.Details;
			listMachines.FullRowSelect = true;
			listMachines.HideSelection = false;
			listMachines.MultiSelect = false;
			listMachines.SelectedIndexChanged += new EventHandler(listMachines_SelectedIndexChanged);
			numericMachineNo.Location = new Point(12, 322);
			numericMachineNo.Size = new Size(90, 21);
			numericMachineNo.Minimum = 1;
			numericMachineNo.Maximum = 255;
			comboSendFlag.Location = new Point(110, 322);
			comboSendFlag.Size = new Size(130, 21);
			comboSendFlag.DropDownStyle = ComboBoxStyle.DropDownList;
			textIP.Location = new Point(248, 322);
			textIP.Size = new Size(164, 21);
			textIP.MaxLength = 15;
			buttonAdd.Location = new Point(424, 12);
			buttonAdd.Size = new Size(80, 25);
			buttonAdd.Text = ResourceManage.GetString("Add");
			buttonAdd.Click += new EventHandler(buttonAdd_Click);
			buttonChange.Location = new Point(424, 43);
			buttonChange.Size = new Size(80, 25);
			buttonChange.Text = ResourceManage.GetString("Change");
			buttonChange.Click += new EventHandler(buttonChange_Click);
			buttonDelete.Location = new Point(424, 74);
			buttonDelete.Size = new Size(80, 25);
			buttonDelete.Text = ResourceManage.GetString("Delete");
			buttonDelete.Click += new EventHandler(buttonDelete_Click);
			buttonClose.Location = new Point(424, 320);
			buttonClose.Size = new Size(80, 25);
			buttonClose.Text = ResourceManage.GetString("Close");
			buttonClose.DialogResult = DialogResult.OK;
			CancelButton = buttonClose;
			ClientSize = new Size(516, 357);
			Controls.AddRange(new Control[] { listMachines, numericMachineNo, comboSendFlag, textIP, buttonAdd, buttonChange, buttonDelete, buttonClose });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Machine List");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (m_MachineList == null)
				m_MachineList = new SlpArrayList();
			listMachines.Columns.Add(m_sMachineNo, 100);
			listMachines.Columns.Add(m_sSendflag, 130);
			listMachines.Columns.Add(m_sIPAdd, 150);
			foreach (object oName in m_aSelected)
				comboSendFlag.Items.Add(oName);
			if (comboSendFlag.Items.Count > 0)
				comboSendFlag.SelectedIndex = 0;
			RefreshList(0);
		}

		private void RefreshList(int nSelect)
		{
			listMachines.Items.Clear();
			foreach (byte[] aRecord in m_MachineList)
			{
				ListViewItem item = new ListViewItem(aRecord[0].ToString());
				item.SubItems.Add(GetSendFlagName(aRecord[1]));
				item.SubItems.Add(string.Format("{0}.{1}.{2}.{3}", aRecord[4], aRecord[5], aRecord[6], aRecord[7]));
				listMachines.Items.Add(item);
			}
			if (nSelect >= 0 && nSelect < listMachines.Items.Count)
				listMachines.Items[nSelect].Selected = true;
			buttonAdd.Enabled = m_MachineList.Count < MaxMachines;
		}

		private string GetSendFlagName(int nValue)
		{
			for (int i = 0; i < m_aSelectedVal.Count && i < m_aSelected.Count; i++)
			{
				if (Convert.ToInt32(m_aSelectedVal[i]) == nValue)
					return m_aSelected[i].ToString();
			}
			return nValue.ToString();
		}

		private void listMachines_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listMachines.SelectedIndices.Count != 1)
				return;
			byte[] aRecord = (byte[])m_MachineList[listMachines.SelectedIndices[0]];
			numericMachineNo.Value = Math.Max(numericMachineNo.Minimum, aRecord[0]);
			int nIndex = m_aSelectedVal.IndexOf((int)aRecord[1]);
			if (nIndex >= 0 && nIndex < comboSendFlag.Items.Count)
				comboSendFlag.SelectedIndex = nIndex;
			textIP.Text = string.Format("{0}.{1}.{2}.{3}", aRecord[4], aRecord[5], aRecord[6], aRecord[7]);
		}

		/// <summary>Writes the edit row into the record; false (after a message) when it is not valid.</summary>
		private bool FillRecord(byte[] aRecord, int nSkipIndex)
		{
			IPAddress address;
			string[] aParts = textIP.Text.Trim().Split('.');
			if (aParts.Length != 4 || !IPAddress.TryParse(textIP.Text.Trim(), out address))
			{
				MessageBox.Show(ResourceManage.GetString("Enter an IP address such as 192.168.0.10."), SlpApp.theApp.sSoftName);
				return false;
			}
			byte nMachineNo = (byte)numericMachineNo.Value;
			for (int i = 0; i < m_MachineList.Count; i++)
			{
				if (i != nSkipIndex && ((byte[])m_MachineList[i])[0] == nMachineNo)
				{
					MessageBox.Show(ResourceManage.GetString("This machine number is already in the list."), SlpApp.theApp.sSoftName);
					return false;
				}
			}
			aRecord[0] = nMachineNo;
			if (comboSendFlag.SelectedIndex >= 0 && comboSendFlag.SelectedIndex < m_aSelectedVal.Count)
				aRecord[1] = (byte)Convert.ToInt32(m_aSelectedVal[comboSendFlag.SelectedIndex]);
			byte[] aAddress = address.GetAddressBytes();
			Array.Copy(aAddress, 0, aRecord, 4, 4);
			return true;
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (m_MachineList.Count >= MaxMachines)
				return;
			byte[] aRecord = new byte[8];
			if (!FillRecord(aRecord, -1))
				return;
			m_MachineList.Add(aRecord);
			RefreshList(m_MachineList.Count - 1);
		}

		private void buttonChange_Click(object sender, EventArgs e)
		{
			if (listMachines.SelectedIndices.Count != 1)
				return;
			int nIndex = listMachines.SelectedIndices[0];
			byte[] aRecord = (byte[])((byte[])m_MachineList[nIndex]).Clone();
			if (!FillRecord(aRecord, nIndex))
				return;
			m_MachineList[nIndex] = aRecord;
			RefreshList(nIndex);
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			if (listMachines.SelectedIndices.Count != 1)
				return;
			int nIndex = listMachines.SelectedIndices[0];
			m_MachineList.RemoveAt(nIndex);
			RefreshList(Math.Min(nIndex, m_MachineList.Count - 1));
		}
	}
}

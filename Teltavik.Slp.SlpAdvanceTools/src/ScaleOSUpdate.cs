// Written for the build: updates the operating system of scales (ScaleProgramUpdate's OS update
// button). The user ticks scales and picks the OS image; like the socket firmware update, the
// image goes to the server as a work file and a FIRMWARE_UPDATE command to the ticked scales, with
// ScaleCommsProgress showing the transfer. RefreshScale re-reads the scale list; with
// m_bDoTestLink (the scale monitor has tested the links) only scales whose link answered can be
// ticked.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class ScaleOSUpdate : FormEx
	{
		public SlpClient m_SlpClient;
		public bool m_bDoTestLink = false;

		private ListView listScales;
		private Label labelFile;
		private TextBox textFile;
		private ButtonEx buttonBrowse;
		private ButtonEx buttonUpdate;
		private ButtonEx buttonClose;

		public ScaleOSUpdate()
		{
			listScales = new ListView();
			labelFile = new Label();
			textFile = new TextBox();
			buttonBrowse = new ButtonEx();
			buttonUpdate = new ButtonEx();
			buttonClose = new ButtonEx();
			SuspendLayout();
			listScales.Location = new Point(12, 12);
			listScales.Size = new Size(460, 260);
			listScales.View = View.Details;
			listScales.CheckBoxes = true;
			listScales.FullRowSelect = true;
			listScales.Columns.Add(ResourceManage.GetString("Scale"), 180);
			listScales.Columns.Add(ResourceManage.GetString("ID"), 60);
			listScales.Columns.Add(ResourceManage.GetString("Address"), 120);
			listScales.Columns.Add(ResourceManage.GetString("Link"), 90);
			listScales.ItemCheck += new ItemCheckEventHandler(listScales_ItemCheck);
			labelFile.Location = new Point(12, 284);
			labelFile.Size = new Size(70, 20);
			labelFile.Text = ResourceManage.GetString("OS file");
			textFile.Location = new Point(88, 282);
			textFile.Size = new Size(300, 20);
			buttonBrowse.Location = new Point(397, 280);
			buttonBrowse.Size = new Size(75, 23);
			buttonBrowse.Text = ResourceManage.GetString("Browse...");
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			buttonUpdate.Location = new Point(316, 316);
			buttonUpdate.Size = new Size(75, 25);
			buttonUpdate.Text = ResourceManage.GetString("Update");
			buttonUpdate.Click += new EventHandler(buttonUpdate_Click);
			buttonClose.Location = new Point(397, 316);
			buttonClose.Size = new Size(75, 25);
			buttonClose.Text = ResourceManage.GetString("Close");
			buttonClose.DialogResult = DialogResult.Cancel;
			CancelButton = buttonClose;
			ClientSize = new Size(484, 353);
			Controls.AddRange(new Control[] { listScales, labelFile, textFile, buttonBrowse, buttonUpdate, buttonClose });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Scale OS Update");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			RefreshScale();
		}

		/// <summary>Re-reads the enabled scales; the ticks of scales still listed are kept.</summary>
		public void RefreshScale()
		{
			if (m_SlpClient == null)
				return;
			ArrayList aChecked = GetCheckedScales();
			SlpArrayList aScaleSts;
			if (m_SlpClient.GetScaleStatusList(out aScaleSts) != SlpErrCode.OK || aScaleSts == null)
				aScaleSts = new SlpArrayList();
			listScales.BeginUpdate();
			listScales.Items.Clear();
			foreach (SlpScaleSts sts in aScaleSts)
			{
				if (!sts.m_bIsEnabled)
					continue;
				ListViewItem item = new ListViewItem(sts.m_sName);
				item.SubItems.Add(sts.m_nId.ToString());
				item.SubItems.Add(sts.m_sAddress);
				item.SubItems.Add(!m_bDoTestLink ? "" : ResourceManage.GetString(sts.m_bIsConnected ? "Connected" : "Not connected"));
				item.Tag = sts;
				if (!CanUpdate(sts))
					item.ForeColor = SystemColors.GrayText;
				listScales.Items.Add(item);
				item.Checked = CanUpdate(sts) && aChecked.Contains(sts.m_nId);
			}
			listScales.EndUpdate();
		}

		private bool CanUpdate(SlpScaleSts sts)
		{
			return !m_bDoTestLink || sts.m_bIsConnected;
		}

		private ArrayList GetCheckedScales()
		{
			ArrayList aScales = new ArrayList();
			foreach (ListViewItem item in listScales.CheckedItems)
				aScales.Add(((SlpScaleSts)item.Tag).m_nId);
			return aScales;
		}

		private void listScales_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			SlpScaleSts sts = listScales.Items[e.Index].Tag as SlpScaleSts;
			if (e.NewValue == CheckState.Checked && sts != null && !CanUpdate(sts))
				e.NewValue = CheckState.Unchecked;
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog fd = new OpenFileDialog())
			{
				fd.Filter = "OS files (*.bin)|*.bin|All files (*.*)|*.*";
				fd.CheckFileExists = true;
				if (fd.ShowDialog(this) == DialogResult.OK)
					textFile.Text = fd.FileName;
			}
		}

		private void buttonUpdate_Click(object sender, EventArgs e)
		{
			ArrayList aScales = GetCheckedScales();
			if (aScales.Count == 0)
			{
				MessageBox.Show(ResourceManage.GetString("MsgCannotOper"), SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (!File.Exists(textFile.Text))
			{
				MessageBox.Show(SlpUtils.GetErrorMessage(SlpErrCode.FtpFileNotExist), SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (MessageBox.Show(ResourceManage.GetString("MsgUpdateWarning"), ResourceManage.GetString("MsgCaption"),
				MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
			{
				return;
			}

			SlpErrCode err = DoOsUpdate(aScales, textFile.Text);
			if (err == SlpErrCode.OK)
				MessageBox.Show(ResourceManage.GetString("MsgUpdateSuccess"), SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else if (err != SlpErrCode.UserCancel)
				ClientUtils.ShowErrorMessage(err);
			RefreshScale();
		}

		private SlpErrCode DoOsUpdate(ArrayList aScales, string sFile)
		{
			SlpErrCode err;
			int nUploadFileId;
			try
			{
				err = m_SlpClient.SendFileToServer(sFile, out nUploadFileId);
				if (err != SlpErrCode.OK)
					return err;
				try
				{
					ArrayList aCmdsToSend = new ArrayList();
					aCmdsToSend.Add(new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UNSPECIFIED_DATA, nUploadFileId, nUploadFileId));
					int nRequestId;
					err = m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out nRequestId);
					if (err == SlpErrCode.OK)
					{
						using (ScaleCommsProgress progDlg = new ScaleCommsProgress())
						{
							progDlg.m_nRequestId = nRequestId;
							progDlg.m_SlpClient = m_SlpClient;
							progDlg.ShowDialog(this);
							switch (progDlg.m_Result)
							{
								case SlpScaleCmdStatus.Finished:
									err = SlpErrCode.OK;
									break;
								case SlpScaleCmdStatus.Cancelled:
									err = SlpErrCode.UserCancel;
									break;
								default:
									err = SlpErrCode.SCALE_ERROR;
									break;
							}
						}
					}
				}
				finally
				{
					m_SlpClient.RemoveWorkFile(nUploadFileId);
				}
			}
			catch (Exception exc)
			{
				err = SlpErrCode.ScaleConnectError;
				SlpClient.m_EventLog.LogException(exc);
			}
			return err;
		}
	}
}

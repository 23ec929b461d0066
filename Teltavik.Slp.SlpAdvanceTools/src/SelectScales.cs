// Written for the build: the scale selection dialog, from its callers (RemoteDiagnostics, the config
// dialogs, ConfigManager). It lists the enabled scales (of one model when a model is given); the
// ticked scales' ids and models are left in m_SelectScales and m_SelectScalesModel.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class SelectScales : FormEx
	{
		public SlpClient m_SlpClient;
		public ArrayList m_SelectScales = new ArrayList();
		public ArrayList m_SelectScalesModel = new ArrayList();
		public bool m_bMultiSelect = true;
		public bool m_bIsUserForUni3 = false;

		protected ArrayList m_aCandidates = new ArrayList();
		private readonly int m_nModel;
		private CheckedListBox listScales;
		private ButtonEx buttonOK;
		private ButtonEx buttonCancel;

		public SelectScales(SlpClient slpClient) : this(slpClient, -1)
		{
		}

		/// <param name="nModel">the scale model to list, or -1 for all models</param>
		public SelectScales(SlpClient slpClient, int nModel)
		{
			m_SlpClient = slpClient;
			m_nModel = nModel;
			listScales = new CheckedListBox();
			buttonOK = new ButtonEx();
			buttonCancel = new ButtonEx();
			SuspendLayout();
			listScales.Location = new Point(12, 12);
			listScales.Size = new Size(300, 220);
			listScales.CheckOnClick = true;
			listScales.ItemCheck += new ItemCheckEventHandler(listScales_ItemCheck);
			buttonOK.Location = new Point(156, 240);
			buttonOK.Size = new Size(75, 23);
			buttonOK.Text = ResourceManage.GetString("OK");
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Location = new Point(237, 240);
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.Text = ResourceManage.GetString("Cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			CancelButton = buttonCancel;
			ClientSize = new Size(324, 275);
			Controls.AddRange(new Control[] { listScales, buttonOK, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Select Scales");
			ResumeLayout(false);
			LoadScales();
		}

		private void LoadScales()
		{
			SlpArrayList aScaleSts;
			SlpErrCode err = m_nModel < 0
				? m_SlpClient.GetScaleStatusList(out aScaleSts)
				: m_SlpClient.GetScaleStatusList((SlpScaleModel)m_nModel, out aScaleSts);
			if (err != SlpErrCode.OK || aScaleSts == null)
			{
				return;
			}
			foreach (SlpScaleSts sts in aScaleSts)
			{
				if (sts.m_bIsEnabled)
				{
					m_aCandidates.Add(sts);
				}
			}
			SortCandidates();
			SetSelection(m_aCandidates);
		}

		protected virtual void SortCandidates()
		{
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			listScales.Items.Clear();
			foreach (SlpScaleSts sts in m_aCandidates)
			{
				if (!m_bIsUserForUni3 || sts.m_bUNI_3)
				{
					listScales.Items.Add(new ScaleItem(sts));
				}
			}
		}

		/// <summary>
		/// True when the user has a choice to make; with one scale or none, m_SelectScales already
		/// holds the answer.
		/// </summary>
		public bool IsSelectNeeded()
		{
			return m_aCandidates.Count > 1;
		}

		private void SetSelection(IEnumerable aScaleSts)
		{
			m_SelectScales.Clear();
			m_SelectScalesModel.Clear();
			foreach (SlpScaleSts sts in aScaleSts)
			{
				m_SelectScales.Add(sts.m_nId);
				m_SelectScalesModel.Add(sts.m_nModel);
			}
		}

		private void listScales_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (!m_bMultiSelect && e.NewValue == CheckState.Checked)
			{
				for (int i = 0; i < listScales.Items.Count; i++)
				{
					if (i != e.Index) listScales.SetItemChecked(i, false);
				}
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			ArrayList aChecked = new ArrayList();
			foreach (ScaleItem item in listScales.CheckedItems)
			{
				aChecked.Add(item.m_Sts);
			}
			if (aChecked.Count == 0)
			{
				return;
			}
			SetSelection(aChecked);
			DialogResult = DialogResult.OK;
		}

		private class ScaleItem
		{
			public readonly SlpScaleSts m_Sts;
			public ScaleItem(SlpScaleSts sts) { m_Sts = sts; }
			public override string ToString() { return m_Sts.m_nId + ": " + m_Sts.m_sName; }
		}
	}

	/// <summary>
	/// The scale selection dialog with the scales sorted by name.
	/// </summary>
	public class SelectScalesSortedList : SelectScales
	{
		public SelectScalesSortedList(SlpClient slpClient) : base(slpClient)
		{
		}

		public SelectScalesSortedList(SlpClient slpClient, int nModel) : base(slpClient, nModel)
		{
		}

		protected override void SortCandidates()
		{
			m_aCandidates.Sort(new NameComparer());
		}

		private class NameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.Compare(((SlpScaleSts)x).m_sName, ((SlpScaleSts)y).m_sName, StringComparison.CurrentCulture);
			}
		}
	}
}

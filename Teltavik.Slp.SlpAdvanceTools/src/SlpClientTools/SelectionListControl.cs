// Record list with command buttons of the Teltavik.Slp.SlpClientTools controls, written from its
// callers in this part. The owner fills the rows through GetItemData (called with 0, 1, 2, ...
// until it returns false) and handles the buttons through DoAdd, DoEdit, DoDelete, DoSelect and
// DoCancel; a button shows only when its handler is set. Add, Edit and Delete are enabled only
// when the client may update the table DataTableId.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>How a SelectionListControl is used: INITIAL for a plain list, YESNOCANCEL for a choice.</summary>
	[Flags]
	public enum SelectionListMode
	{
		INITIAL = 0,
		Copy = 1,
		Delete = 2,
		Edit = 4,
		YESNOCANCEL = 8
	}

	/// <summary>One column of a SelectionListControl: its share of the width in percent and its title.</summary>
	public class SelectionListCtrlColumn
	{
		public int m_nWidthPercent;
		public string m_sTitle;

		public SelectionListCtrlColumn(int nWidthPercent, string sTitle)
		{
			m_nWidthPercent = nWidthPercent;
			m_sTitle = sTitle;
		}
	}

	public class SelectionListControl : UserControl
	{
		public delegate bool GetItemDataDelegate(int nIdx, ref string[] aStrings, ref object listViewItemTag);
		public delegate bool DoAddDelegate(ref int nIdx, ref bool bIsNew);
		public delegate bool DoEditDelegate(ref int nIdx, ref bool bIsNew);
		public delegate bool DoDeleteDelegate(int nIdx);
		public delegate void DoCancelDelegate();
		public delegate void DoSelectDelegate();
		public delegate void DoSelectedIndexChangedDelegate(int nIdx);

		public GetItemDataDelegate GetItemData;
		public DoAddDelegate DoAdd;
		public DoEditDelegate DoEdit;
		public DoDeleteDelegate DoDelete;
		public DoCancelDelegate DoCancel;
		public DoSelectDelegate DoSelect;
		public DoSelectedIndexChangedDelegate DoSelectedIndexChanged;

		public ArrayList m_aColumns = new ArrayList();
		public SelectionListMode m_nSelectMode = SelectionListMode.INITIAL;
		public SlpClient m_SlpClient;
		/// <summary>Index of the selected row, -1 when none.</summary>
		public int m_nSelectionIdx = -1;

		public ListView listItem;
		public Button buttonAdd;
		public Button buttonEdit;
		public Button buttonDelete;
		public Button buttonSelect;
		public Button buttonCancel;
		private FlowLayoutPanel panelButtons;
		private bool m_bCanUpdate = true;

		public SelectionListControl()
		{
			listItem = new ListView();
			listItem.View = View.Details;
			listItem.FullRowSelect = true;
			listItem.HideSelection = false;
			listItem.MultiSelect = false;
			listItem.Dock = DockStyle.Fill;
			listItem.SelectedIndexChanged += listItem_SelectedIndexChanged;
			listItem.DoubleClick += listItem_DoubleClick;

			buttonAdd = CreateButton("Add", buttonAdd_Click);
			buttonEdit = CreateButton("Edit", buttonEdit_Click);
			buttonDelete = CreateButton("Delete", buttonDelete_Click);
			buttonSelect = CreateButton("OK", (s, e) => DoSelect?.Invoke());
			buttonCancel = CreateButton("Close", (s, e) => DoCancel?.Invoke());

			panelButtons = new FlowLayoutPanel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.FlowDirection = FlowDirection.RightToLeft;
			panelButtons.Height = 34;
			panelButtons.Controls.AddRange(new Control[] { buttonCancel, buttonSelect, buttonDelete, buttonEdit, buttonAdd });

			Controls.Add(listItem);
			Controls.Add(panelButtons);
		}

		public SlpDataTableId DataTableId { get; set; }

		private static Button CreateButton(string sText, EventHandler click)
		{
			Button button = new Button();
			button.Text = Teltavik.Slp.Resource.ResourceManage.GetString(sText);
			button.Size = new Size(80, 26);
			button.Click += click;
			return button;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			RefreshButtons();
		}

		/// <summary>Enables Add, Edit and Delete as far as the client may update the table.</summary>
		public void RefeshBtEnable()
		{
			m_bCanUpdate = m_SlpClient == null || m_SlpClient.IsDataUpdateSupported(DataTableId);
			RefreshButtons();
		}

		private void RefreshButtons()
		{
			bool bSelected = m_nSelectionIdx >= 0;
			buttonAdd.Visible = DoAdd != null;
			buttonEdit.Visible = DoEdit != null;
			buttonDelete.Visible = DoDelete != null;
			buttonSelect.Visible = DoSelect != null;
			buttonCancel.Visible = DoCancel != null;
			buttonCancel.Text = Teltavik.Slp.Resource.ResourceManage.GetString(
				(m_nSelectMode & SelectionListMode.YESNOCANCEL) != 0 ? "Cancel" : "Close");
			buttonAdd.Enabled = m_bCanUpdate;
			buttonEdit.Enabled = m_bCanUpdate && bSelected;
			buttonDelete.Enabled = m_bCanUpdate && bSelected;
			buttonSelect.Enabled = bSelected;
		}

		/// <summary>Rebuilds the columns and rows, keeping the selected row where it still exists.</summary>
		public void RefreshItems()
		{
			int nKeep = m_nSelectionIdx;
			listItem.BeginUpdate();
			try
			{
				listItem.Items.Clear();
				listItem.Columns.Clear();
				int nWidth = Math.Max(100, listItem.ClientSize.Width);
				foreach (SelectionListCtrlColumn column in m_aColumns)
					listItem.Columns.Add(column.m_sTitle, nWidth * column.m_nWidthPercent / 100);

				if (GetItemData != null)
				{
					for (int i = 0; ; i++)
					{
						string[] aStrings = new string[Math.Max(1, m_aColumns.Count)];
						object tag = null;
						if (!GetItemData(i, ref aStrings, ref tag)) break;
						ListViewItem item = new ListViewItem(aStrings[0] ?? "");
						for (int c = 1; c < aStrings.Length; c++) item.SubItems.Add(aStrings[c] ?? "");
						item.Tag = tag;
						listItem.Items.Add(item);
					}
				}
			}
			finally
			{
				listItem.EndUpdate();
			}
			m_nSelectionIdx = -1;
			if (nKeep >= 0 && nKeep < listItem.Items.Count) SelectItem(nKeep);
			RefreshButtons();
		}

		/// <summary>Selects and shows the row nIdx.</summary>
		public void SelectItem(int nIdx)
		{
			if (nIdx < 0 || nIdx >= listItem.Items.Count) return;
			listItem.SelectedIndices.Clear();
			listItem.Items[nIdx].Selected = true;
			listItem.Items[nIdx].Focused = true;
			listItem.EnsureVisible(nIdx);
			m_nSelectionIdx = nIdx;
		}

		private void listItem_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_nSelectionIdx = listItem.SelectedIndices.Count > 0 ? listItem.SelectedIndices[0] : -1;
			RefreshButtons();
			if (m_nSelectionIdx >= 0) DoSelectedIndexChanged?.Invoke(m_nSelectionIdx);
		}

		private void listItem_DoubleClick(object sender, EventArgs e)
		{
			if (m_nSelectionIdx < 0) return;
			if (DoSelect != null) DoSelect();
			else if (DoEdit != null && m_bCanUpdate) buttonEdit_Click(sender, e);
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			int nIdx = -1;
			bool bIsNew = true;
			if (DoAdd != null && DoAdd(ref nIdx, ref bIsNew))
			{
				m_nSelectionIdx = nIdx;
				RefreshItems();
			}
		}

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			int nIdx = m_nSelectionIdx;
			bool bIsNew = false;
			if (nIdx >= 0 && DoEdit != null && DoEdit(ref nIdx, ref bIsNew))
			{
				m_nSelectionIdx = nIdx;
				RefreshItems();
			}
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			int nIdx = m_nSelectionIdx;
			if (nIdx >= 0 && DoDelete != null && DoDelete(nIdx))
			{
				m_nSelectionIdx = Math.Min(nIdx, listItem.Items.Count - 2);
				RefreshItems();
			}
		}
	}
}

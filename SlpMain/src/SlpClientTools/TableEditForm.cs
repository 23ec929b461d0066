// Written for the build: the table screens that SlpMain's menu opens are not in this tree. This is
// their common form: the records of one table in a list, with Add, Modify and Delete; Add and
// Modify open the record's sub-screen (RecordEditForm), which saves through SaveRecord.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the records of one table.
	/// </summary>
	public class TableEditForm : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpDbTable m_table;
		public DataTable m_dataTable;
		protected DataGridView m_grid;
		protected FlowLayoutPanel m_panelButtons;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// screens handed no records read them themselves
			if (m_dataTable == null && m_table != null)
			{
				SlpErrCode nErrCode = m_table.Get(out m_dataTable);
				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}
			}
			m_grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, DataSource = m_dataTable };
			m_panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
			Controls.Add(m_grid);
			Controls.Add(m_panelButtons);
			AddButtons();
		}

		/// <summary>The screen's buttons: Add, Modify and Delete where the table allows them.</summary>
		protected virtual void AddButtons()
		{
			SlpDataTableId nTableId = (SlpDataTableId)m_table.m_nTableIdx;
			if (m_SlpClient.IsDataAddSupported(nTableId))
				AddButton("Add", delegate { EditRecord(null); });
			if (m_SlpClient.IsDataUpdateSupported(nTableId))
				AddButton("Modify", delegate { if (SelectedRow != null) EditRecord(SelectedRow); });
			if (m_SlpClient.IsDataDeleteSupported(nTableId))
				AddButton("Delete", delegate { DeleteRecord(SelectedRow); });
		}

		protected ButtonEx AddButton(string sText, EventHandler click)
		{
			ButtonEx button = new ButtonEx { Text = ResourceManage.GetString(sText), AutoSize = true };
			button.Click += click;
			m_panelButtons.Controls.Add(button);
			return button;
		}

		protected DataRow SelectedRow
		{
			get
			{
				if (m_grid.CurrentRow == null)
					return null;
				return ((DataRowView)m_grid.CurrentRow.DataBoundItem).Row;
			}
		}

		/// <summary>Opens the record's sub-screen; a new record gets the first unused number and the table's defaults.</summary>
		protected virtual void EditRecord(DataRow row)
		{
			bool bIsNew = row == null;
			if (bIsNew)
			{
				row = m_dataTable.NewRow();
				m_table.SetDefaults(row, m_SlpClient.GetUnusedRecordNo((SlpDataTableId)m_table.m_nTableIdx));
			}
			RecordEditForm dlgRecord = new RecordEditForm();
			dlgRecord.m_Owner = this;
			dlgRecord.m_row = row;
			dlgRecord.m_bIsNew = bIsNew;
			dlgRecord.Text = Text;
			((IParentForm)MdiParent).ShowNextForm(dlgRecord);
		}

		private DataColumn KeyColumn
		{
			get { return m_dataTable.PrimaryKey.Length > 0 ? m_dataTable.PrimaryKey[0] : m_dataTable.Columns[0]; }
		}

		/// <summary>
		/// Checks the record's new values (the key given, in the table's range, not used by another
		/// record), puts them in the row and saves the table. Returns false, having said why, when
		/// the record is refused.
		/// </summary>
		public bool SaveRecord(DataRow row, Dictionary<DataColumn, object> values, bool bIsNew)
		{
			DataColumn keyColumn = KeyColumn;
			object oKey = values.ContainsKey(keyColumn) ? values[keyColumn] : row[keyColumn];
			if (oKey == DBNull.Value || oKey.ToString().Trim() == "")
			{
				ShowMessage(string.Format(ResourceManage.GetString("Please enter the {0}."), keyColumn.ColumnName));
				return false;
			}
			if (oKey is int && !m_table.IsValidRecNo((int)oKey))
			{
				ShowMessage(string.Format(ResourceManage.GetString("{0} {1} is out of range."), keyColumn.ColumnName, oKey));
				return false;
			}
			DataRow found = m_dataTable.Rows.Find(oKey);
			if (found != null && found != row)
			{
				ShowMessage(string.Format(ResourceManage.GetString("{0} {1} already exists."), keyColumn.ColumnName, oKey));
				return false;
			}
			foreach (KeyValuePair<DataColumn, object> value in values)
			{
				row[value.Key] = value.Value;
			}
			if (bIsNew)
			{
				m_dataTable.Rows.Add(row);
			}
			return Save();
		}

		protected void DeleteRecord(DataRow row)
		{
			if (row == null)
				return;
			row.Delete();
			Save();
		}

		protected bool Save()
		{
			SlpErrCode nErrCode = m_table.Update(m_dataTable);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return false;
			}
			return true;
		}

		protected void ShowMessage(string sText)
		{
			MessageBox.Show(sText, SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}
}

// Written for the build: the record sub-screen of the table screens (TableEditForm), whose own
// screens are not in this tree: each field of the record with its value; Save hands the values
// to the table screen, which checks and saves them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Sub-screen of one record.
	/// </summary>
	public class RecordEditForm : FormEx
	{
		public TableEditForm m_Owner;
		public DataRow m_row;
		public bool m_bIsNew;
		private DataGridView m_grid;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
			m_grid.Columns.Add("Field", ResourceManage.GetString("Field"));
			m_grid.Columns.Add("Value", ResourceManage.GetString("Value"));
			m_grid.Columns[0].ReadOnly = true;
			foreach (DataColumn column in m_row.Table.Columns)
			{
				int nIdx = m_grid.Rows.Add(column.ColumnName, Convert.ToString(m_row[column], CultureInfo.InvariantCulture));
				// the key of a saved record stays; a new record takes the number given
				m_grid.Rows[nIdx].Cells[1].ReadOnly = !m_bIsNew && Array.IndexOf(m_row.Table.PrimaryKey, column) >= 0;
			}
			FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
			ButtonEx buttonSave = new ButtonEx { Text = ResourceManage.GetString("Save"), AutoSize = true };
			buttonSave.Click += buttonSave_Click;
			ButtonEx buttonCancel = new ButtonEx { Text = ResourceManage.GetString("Cancel"), AutoSize = true };
			buttonCancel.Click += delegate { ((IParentForm)MdiParent).ReturnForm(); };
			panelButtons.Controls.AddRange(new Control[] { buttonSave, buttonCancel });
			Controls.Add(m_grid);
			Controls.Add(panelButtons);
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			m_grid.EndEdit();
			Dictionary<DataColumn, object> values = new Dictionary<DataColumn, object>();
			foreach (DataGridViewRow gridRow in m_grid.Rows)
			{
				DataColumn column = m_row.Table.Columns[(string)gridRow.Cells[0].Value];
				string sText = Convert.ToString(gridRow.Cells[1].Value);
				try
				{
					values[column] = sText == "" && column.DataType != typeof(string)
						? (object)DBNull.Value : Convert.ChangeType(sText, column.DataType, CultureInfo.InvariantCulture);
				}
				catch (Exception x) when (x is FormatException || x is OverflowException || x is InvalidCastException)
				{
					MessageBox.Show(string.Format(ResourceManage.GetString("The value of {0} is not valid."), column.ColumnName), SlpApp.theApp.sSoftName,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
			}
			if (m_Owner.SaveRecord(m_row, values, m_bIsNew))
			{
				((IParentForm)MdiParent).ReturnForm();
			}
		}
	}
}

// Written for the build: the screen of the single price changes that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the PLUs with their unit price, which is the one value edited here; Save
// writes the changed prices to the PLU table.
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the single price changes.
	/// </summary>
	public class PriceChangeSingle : FormEx
	{
		public SlpClient m_SlpClient;
		public ArrayList m_aPluSummary;
		public int m_nCurrentIdx;
		public SlpDbTable m_tablePlus;
		public SlpDbTable m_tablePriceZone;
		public bool m_bSetFocusePrice;
		private DataTable m_dataTable;

		/// <summary>The column of the price this screen changes.</summary>
		protected virtual string PriceColumn
		{
			get { return "UnitPrice"; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			SlpErrCode nErrCode = m_tablePlus.Get(out m_dataTable);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return;
			}
			DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
				AutoGenerateColumns = false, DataSource = m_dataTable };
			foreach (string sColumn in new[] { "Plu_No", "DescText", PriceColumn })
			{
				grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = sColumn, HeaderText = ResourceManage.GetString(sColumn), ReadOnly = sColumn != PriceColumn });
			}
			// a price that is no number stays in its cell and is refused
			grid.DataError += delegate(object sender, DataGridViewDataErrorEventArgs args)
			{
				MessageBox.Show(string.Format(ResourceManage.GetString("The value of {0} is not valid."), PriceColumn), SlpApp.theApp.sSoftName,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				args.Cancel = true;
			};
			ButtonEx buttonSave = new ButtonEx { Text = ResourceManage.GetString("Save"), Dock = DockStyle.Bottom };
			buttonSave.Click += delegate
			{
				grid.EndEdit();
				BindingContext[m_dataTable].EndCurrentEdit();
				nErrCode = m_tablePlus.Update(m_dataTable);
				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
				}
			};
			Controls.Add(grid);
			Controls.Add(buttonSave);
		}
	}
}

// Written for the build: the screen of the indicator instructions that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets and shows the records it is handed.
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator instructions.
	/// </summary>
	public class SelectTableIzInstruction : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpDbTable m_table;
		public DataTable m_dataTable;
		public SelectionListMode m_nSelectMode;
		public int m_nInitValue;
		public int m_nSelectedItem;

		/// <summary>
		/// Record number chosen in the list: the initial value, as nothing else chooses one here.
		/// </summary>
		public int GetSelectedRecNo()
		{
			return m_nSelectedItem;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, DataSource = m_dataTable });
		}
	}
}

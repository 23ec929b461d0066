// Written for the build: the screen of the receipt descriptions that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets and shows the records it is handed.
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the receipt descriptions.
	/// </summary>
	public class EditReceiptDescriptions : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpDbTable m_table;
		public DataTable m_dataTable;

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, DataSource = m_dataTable });
		}
	}
}

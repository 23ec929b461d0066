// Written for the build: the screen of the allergen settings that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records MainForm hands it, with the common table screen's Add, Modify and Delete.
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the allergen settings.
	/// </summary>
	public class SetupAllergenSetting : TableEditForm
	{
		public SlpDbTable m_tableAllergen;
		public DataTable m_dataTableAllergen;
		public SlpDbTable m_tableAllergenItems;
		public DataTable m_dataTableAllergenItems;

		protected override void OnLoad(System.EventArgs e)
		{
			m_table = m_tableAllergen;
			m_dataTable = m_dataTableAllergen;
			base.OnLoad(e);
		}
	}
}

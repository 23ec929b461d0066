// Written for the build: the screen of the NET4 preset keys that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records MainForm hands it, with the common table screen's Add, Modify and Delete.
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the NET4 preset keys.
	/// </summary>
	public class AssignNet4Presets : TableEditForm
	{
		public SlpDbTable m_tablePreset;
		public DataTable m_dataTablePreset;
		public SlpDbTable m_tableKeyboardKeys;
		public SlpDbTable m_tablePresetDefLayout;
		public SlpDbTable m_tableDefLayoutAssign;
		public SlpPresetKeySetup m_PresetKeySettings;

		protected override void OnLoad(System.EventArgs e)
		{
			m_table = m_tablePreset;
			m_dataTable = m_dataTablePreset;
			base.OnLoad(e);
		}
	}
}

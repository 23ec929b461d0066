// Written for the build: the screen of the UNI-3 preset keys that SlpMain's menu opens. Its own screen is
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
	/// Screen of the UNI-3 preset keys.
	/// </summary>
	public class AssignUni3Presets : TableEditForm
	{
		public SlpDbTable m_tableKeyboardKeys;
		public SlpDbTable m_tableSelf;
		public SlpDbTable m_tableUni3SelfKeys;
		public DataTable m_dataTableSelf;
		public SlpPresetKeySetup m_PresetKeySettings;
	}
}

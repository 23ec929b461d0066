// Written for the build: the screen of the PLU list (add, modify, delete PLUs) that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the PLU list (add, modify, delete PLUs).
	/// </summary>
	public class PluListForm : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpDbTable m_tablePlus;
		public SlpDbTable m_tablePresetKey;
		public SlpDbTable m_tablePresetConfig;
		public SlpDbTable m_tablePresetDefLayout;
		public SlpDbTable m_tableDefLayoutAssign;
	}
}

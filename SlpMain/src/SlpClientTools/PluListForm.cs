// Written for the build: the screen of the PLU list (add, modify, delete PLUs) that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the PLUs of the table MainForm hands it; Add and Modify open the PLU's sub-screen.
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the PLU list (add, modify, delete PLUs).
	/// </summary>
	public class PluListForm : TableEditForm
	{
		public SlpDbTable m_tablePlus;
		public SlpDbTable m_tablePresetKey;
		public SlpDbTable m_tablePresetConfig;
		public SlpDbTable m_tablePresetDefLayout;
		public SlpDbTable m_tableDefLayoutAssign;

		protected override void OnLoad(System.EventArgs e)
		{
			m_table = m_tablePlus;
			base.OnLoad(e);
		}
	}
}

// Written for the build: the screen of the WM tray scales that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the WM tray scales.
	/// </summary>
	public class EditWMNANOTrayScales : FormEx
	{
		public SlpClient m_SlpClient;
		public int m_nTrayType;
	}
}

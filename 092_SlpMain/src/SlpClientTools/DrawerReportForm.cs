// Written for the build: the screen of the drawer open report that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the drawer open report.
	/// </summary>
	public class DrawerReportForm : FormEx
	{
		public SlpClient m_SlpClient;
	}
}

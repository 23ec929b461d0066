// Written for the build: the screen of the scale network status and send / receive that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the scale network status and send / receive.
	/// </summary>
	public class ScaleCommsMonitor : FormEx
	{
		public SlpClient m_SlpClient;
		public bool m_bShowSendReceiveFirst;
	}
}

// Written for the build: the screen of the client settings (server host and port) that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the client settings (server host and port).
	/// </summary>
	public class EditSlpClientSettings : FormEx
	{
		public SlpClient m_SlpClient;
		public string m_sServerHost;
		public int m_nServerPort;
	}
}

// Written for the build: the screen of the export to text file that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the export to text file.
	/// </summary>
	public class SetupTextExport : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpSetupExport m_ExportSettings;
		public string m_sFilePathName;
	}
}

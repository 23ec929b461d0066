// Written for the build: the screen of the import from text file that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the import from text file.
	/// </summary>
	public class SetupTextImport : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpSetupImport m_ImportSettings;
		public string m_sFilePathName;
	}
}

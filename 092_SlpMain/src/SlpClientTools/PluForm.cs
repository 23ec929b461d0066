// Written for the build: the screen of the PLU list reports that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the PLU list reports.
	/// </summary>
	public class PluForm : FormEx
	{
		public SlpClient m_SlpClient;
		public RptPluType m_Type;
	}
}

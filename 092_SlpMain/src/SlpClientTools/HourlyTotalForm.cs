// Written for the build: the screen of the hourly, operator, scale and batch totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the hourly, operator, scale and batch totals.
	/// </summary>
	public class HourlyTotalForm : FormEx
	{
		public SlpClient m_SlpClient;
		public RptProdType m_Type;
		public SlpGeneralSetup m_GeneralSetup;
	}
}

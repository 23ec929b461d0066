// Written for the build: the screen of the indicator production totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator production totals.
	/// </summary>
	public class ProductionTotalsForm : FormEx
	{
		public SlpClient m_SlpClient;
	}
}

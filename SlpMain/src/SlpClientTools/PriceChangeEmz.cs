// Written for the build: the screen of the price changes with price masters that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using System.Collections;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the price changes with price masters.
	/// </summary>
	public class PriceChangeEmz : FormEx
	{
		public SlpClient m_SlpClient;
		public ArrayList m_aPluSummary;
		public int m_nCurrentIdx;
		public SlpDbTable m_tablePlus;
		public SlpDbTable[] m_aTablePriceMaster = new SlpDbTable[4];
	}
}

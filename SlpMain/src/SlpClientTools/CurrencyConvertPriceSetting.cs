// Written for the build: the screen of the currency convert price setting that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the currency convert price setting.
	/// </summary>
	public class CurrencyConvertPriceSetting : FormEx
	{
		public SlpClient m_SlpClient;
	}
}

// Written for the build: the screen of the price zone changes that SlpMain's menu opens. Its own screen is
// not in this tree: this one is the single price change screen: the zone prices (PriceZone table) are not edited here.
using System.Windows.Forms;
using System.Collections;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the price zone changes.
	/// </summary>
	public class PriceChangeZone : PriceChangeSingle
	{
	}
}

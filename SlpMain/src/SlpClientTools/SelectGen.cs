// Written for the build: the screen of the gen table that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records MainForm hands it, with the common table screen's Add, Modify and Delete.
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the gen table.
	/// </summary>
	public class SelectGen : TableEditForm
	{
	}
}

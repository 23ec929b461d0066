// Written for the build: the screen of the menu protect settings that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records MainForm hands it, with the common table screen's Add, Modify and Delete.
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the menu protect settings.
	/// </summary>
	public class EditMenuProtectSetting : TableEditForm
	{
	}
}

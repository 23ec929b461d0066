// Written for the build: the screen of the indicator messages that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records MainForm hands it, with the common table screen's Add, Modify and Delete.
namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator messages.
	/// </summary>
	public class SelectTableIzMsg : IzTableForm
	{
	}
}

// Written for the build: the screen of the indicator instructions that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records MainForm hands it, with the common table screen's Add, Modify and Delete.
namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator instructions.
	/// </summary>
	public class SelectTableIzInstruction : IzTableForm
	{
	}
}

// Written for the build: part of the command bars of Teltavik.Slp.UI.CommandBars, with the
// members its callers in the SLP programs use.
namespace Teltavik.Slp.UI.CommandBars
{
	/// <summary>
	/// Kind of a ToolBarItem.
	/// </summary>
	public enum ToolBarItemStyle
	{
		PushButton,
		Separator,
	}
}

// Written for the build: the interface the main window of the SLP client implements (MainForm).
// No caller reads it through the interface, so it holds no members.
namespace Teltavik.Slp.UI
{
	/// <summary>
	/// The MDI parent window that hosts the client's screens.
	/// </summary>
	public interface IParentForm
	{
	}
}

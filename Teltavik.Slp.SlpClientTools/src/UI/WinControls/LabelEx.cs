// Written for the build: the shared caption label of Teltavik.Slp.UI.WinControls, with the
// members its callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// Caption label with a gradation background (see LabelBase).
	/// </summary>
	public class LabelEx : LabelBase
	{
	}
}

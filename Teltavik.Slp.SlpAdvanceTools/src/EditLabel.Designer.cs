namespace Teltavik.Slp.SlpAdvanceTools
{
	public partial class EditLabel
	{
	}
}

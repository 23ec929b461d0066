namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Line end bytes written between the text lines sent to a scale.
	/// </summary>
	public enum SlpDescText
	{
		LF = 0x0a,
		CR = 0x0d,
	}
}

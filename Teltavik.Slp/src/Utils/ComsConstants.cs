namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Separators of the text records sent to the scales.
	/// </summary>
	public static class ComsConstants
	{
		public const char CR = '\r';
		public const char LF = '\n';
		public const char COMMA = ',';
	}
}

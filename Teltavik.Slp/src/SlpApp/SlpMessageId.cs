namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Message numbers named by their value, for code that assigns them to an int message number.
	/// </summary>
	public static class SlpMessageId
	{
		public const int Message5 = 5;
		public const int Message44 = 44;
		public const int Message91 = 91;
		public const int Message1005 = 1005;
		public const int Message1044 = 1044;
		public const int Message1091 = 1091;
		public const int Message2005 = 2005;
		public const int Message2044 = 2044;
		public const int Message2091 = 2091;
	}
}

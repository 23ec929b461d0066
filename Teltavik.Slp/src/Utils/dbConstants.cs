namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Line end of the text records kept in the database tables.
	/// </summary>
	public static class dbConstants
	{
		public const char CR = '\r';
		public const char LF = '\n';
	}
}

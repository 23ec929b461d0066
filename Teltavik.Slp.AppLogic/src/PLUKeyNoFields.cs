namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Field ids of a table keyed by PLU number and key number (the key number follows the PLU
	/// number); the text export leaves the key number out.
	/// </summary>
	public static class PLUKeyNoFields
	{
		public const int KEYNO = 1;
	}
}

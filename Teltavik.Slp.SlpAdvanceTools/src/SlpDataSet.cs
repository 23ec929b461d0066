// Written for the build: the logo status values AddLogo names.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public class SlpDataSet
	{
		/// <summary>
		/// Whether a logo's image is stored compressed (AddLogo).
		/// </summary>
		public enum LOGO_STATUS
		{
			DISABLE_COMPRESS = 0,
			ENABLE_COMPRESS = 1,
		}
	}
}

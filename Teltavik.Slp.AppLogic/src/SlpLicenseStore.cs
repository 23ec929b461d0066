// STAND-IN: the licence server that ClientUtils.CheckNewLicense asks. The real server cannot be
// had, so this one grants no licence to anybody: every request is refused. No setting, file,
// date or start changes that.
namespace Teltavik.Slp.SlpClientTools
{
	public static class SlpLicenseStore
	{
		/// <summary>
		/// Asks for the licences of a product. Always refused: returns false with no licences.
		/// </summary>
		public static bool RequestLicense(string sProduct, out int nNumLicenses)
		{
			nNumLicenses = 0;
			return false;
		}
	}
}

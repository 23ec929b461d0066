using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Country version values compared with a scale's SlpCountryVersion.
	/// </summary>
	public static class SCALE_COUNTRY_VERSION
	{
		/// <summary>The default country version of the general settings.</summary>
		public const SlpCountryVersion SCALE_CV_DEFAULT = SlpCountryVersion.International;
	}
}

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Index of a general setting (SlpGeneralSetup.m_aSettings, indexed by SlpSettingId).
	/// </summary>
	public static class GeneralSettingsField
	{
		public const int advert_mode = (int)SlpSettingId.AdvertMode;
	}
}

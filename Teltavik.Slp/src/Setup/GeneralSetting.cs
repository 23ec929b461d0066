namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Index of a general setting (SlpGeneralSetup.m_aSettings, indexed by SlpSettingId).
	/// </summary>
	public static class GeneralSetting
	{
		/// <summary>A UNI7 gets record numbers as UTF-8: the UNI7 UTF-8 comms setting.</summary>
		public const int EnableUnicodeRecNoEncoding = (int)SlpSettingId.Uni7UTF8Comm;
	}
}

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Index of a general setting (SlpGeneralSetup.m_aSettings, indexed by SlpSettingId).
	/// </summary>
	public static class SlpSlmsSetting
	{
		public const int PRTY_ENABLE_TAIWANCOSTCO = (int)SlpSettingId.EnableTaiwanCostco;
	}
}

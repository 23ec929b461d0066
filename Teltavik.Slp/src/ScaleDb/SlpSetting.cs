// Written for the build: the setting read by SlpLabelFormat to choose UTF-8 for the label name,
// the UNI-7 UTF-8 comms setting.
namespace Teltavik.Slp.ScaleDb
{
	public static class SlpSetting
	{
		public const int UTF8 = (int)Teltavik.Slp.Setup.SlpSettingId.Uni7UTF8Comm;
	}
}

// Written for the build: the setting SlpCommsSerialize reads to talk UTF-8 to a UNI-7 (it then
// reads with the UTF-8 encoder and leaves out the euro symbol conversion).
namespace Teltavik.Slp.Utils
{
	public enum IWSettings
	{
		UNI7CompatMode = (int)Teltavik.Slp.Setup.SlpSettingId.Uni7UTF8Comm,
	}
}

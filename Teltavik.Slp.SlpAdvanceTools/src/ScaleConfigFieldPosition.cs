// Written for the build: the columns of a ScaleConfig record that ScaleStatusMonitor reads, as ScaleConfigTable adds them (Config_No 0, ConfigData 3).
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum ScaleConfigFieldPosition
	{
		Id = 0,
		ConfigData = 3,
	}
}

// Written for the build: the columns of a ScaleConfigData2 record that ScaleStatusMonitor reads: scale id, then the config blob.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum ScaleConfig2FieldPosition
	{
		ScaleID = 0,
		ConfigData,
	}
}

// Written for the build: the slots of the 52 diagnostic strings RemoteDiagnostics fills and shows, named from its callers.
namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Eight scale slots, then the eight head slots of head 1 at 8; heads 2 to 5 follow at offsets 8, 16, 24 and 32 from them (16 to 47); the last four slots, 48 to 51, hold the single-head values.
	/// </summary>
	public enum SlpScaleInfoItem
	{
		SCALE = 0,
		MODEL,
		PROGID,
		TOTALMEM,
		FREEMEM,
		SENSORAD,
		DEVICEID,
		DEVICENAME,
		HEADR = 8,
		HEADDIST,
		DENSITY,
		GAPLEN,
		LABELLEN,
		LABELSENSOR,
		PEELSENSOR,
		ERR,
		HEADRESISTANCE = 48,
		HEADDISTANCE,
		HEADDENSITY,
		LABELCHECK,
	}
}

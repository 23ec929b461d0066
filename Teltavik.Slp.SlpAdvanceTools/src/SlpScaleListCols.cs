// Written for the build: the scale id and model columns of the RemoteOperation scale list (its first two columns).
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpScaleListCols
	{
		DEF_COL_SCALEID_INDEX = 0,
		DEF_COL_SCALEMODEL_INDEX,
	}
}

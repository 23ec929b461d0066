// Written for the build: the scale config fields (named as in CONFIG_FIELDS) that the config
// dialog shows as dotted addresses and stores as one network-order number (IsFormatDisplay in
// ScaleConfigDialog). MAXNUM counts them.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum FormatDisFields
	{
		IpAddr = 0,
		Gateway,
		SubNetMask,
		Server,
		MAXNUM,
	}
}

// Written for the build: the UNI7 config fields ScaleUni7ConfigDialog edits in its own way, named from its callers.
namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Field ids of the UNI7 config that need special editing. Set apart from the ids of the plain
	/// fields, so that no other field is taken for one of these.
	/// </summary>
	public enum ScaleConfigUni7ID
	{
		SCALE_SET_SEL = 9001,
		SCALE_SET_DEFSEL,
		SCALE_SET_SELV,
		SCALE_SET_IPADDR,
		SCALE_SET_SUB_MASKV,
		SCALE_SET_LOCK_NENT,
	}
}

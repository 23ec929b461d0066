/*
 * Declares three option enums for matching sizes, aligning edges or centres, and centring
 * positions.
 */
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SizeType
	{ 
		SameWidth,
		SameHeight,
		Both
	}

	public enum AlignType
	{
		Left,
		Right,
		HMiddle,
		Top,
		Bottom,
		VMiddle
	}
	
	public enum LocationType
	{
		HMiddle,
		VMiddle,
		Both
	}
	
}

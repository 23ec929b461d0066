using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// Additional drawing options of the line.
	/// </summary>
	[Flags]
	internal enum LineStyleOptions
	{
		/// <summary>Text drawed with standard method.</summary>
		None = 0x0,
        /// <summary>Draw the part of the line that is beyond the end of text.</summary>
		BeyondEol = 0x1,
        /// <summary>Invert colors.</summary>
		InvertColors = 0x2
	}
}

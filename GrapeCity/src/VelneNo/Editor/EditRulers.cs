using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             Represents marker for margins.
	///         </summary>
	[Flags]
	internal enum EditRulers
	{
		/// <summary>
		///                 No ruler.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 Horizontal ruler.
		///             </summary>
		Horizonal = 0x1,
		/// <summary>
		///                 Vertical ruler.
		///             </summary>
		Vertical = 0x2
	}
}

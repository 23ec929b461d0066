using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Specifies options of the text scrolling.
	///             </para>
	///         </summary>
	[Flags]
	internal enum ScrollingOptions
	{
		/// <summary>No options.</summary>
		None = 0x0,
		/// <summary>
		///                 Text will be scrolled smoothly.
		///             </summary>
		SmoothScroll = 0x1,
		/// <summary>
		///                 Hint will be shown where the caret had been placed before scrolling action initiated.
		///             </summary>
		ShowScrollHint = 0x2,
		/// <summary>
		///                 Pixel by pixel scroll delta will be used.
		///             </summary>
		UseScrollDelta = 0x4,
		/// <summary>
		///                 Standard system scrollbars will be used.
		///             </summary>
		SystemScrollbars = 0x8,
		/// <summary>
		///                 Scrollbars have flat view.
		///             </summary>
		FlatScrollbars = 0x10,
		/// <summary>
		///                 The caption can be splitted horizontally.
		///             </summary>
		AllowSplitHorz = 0x20,
		/// <summary>
		///                 The caption can be splitted vertically.
		///             </summary>
		AllowSplitVert = 0x40,
		/// <summary>
		///                 Show buttons for horizontal scroll bar.
		///             </summary>
		HorzButtons = 0x80,
		/// <summary>
		///                 Show buttons for vertical scroll bar.
		///             </summary>
		VertButtons = 0x100,
		/// <summary>
		///                 Use pixels for scrollin instead of lines.
		///             </summary>
		ScrollByPixels = 0x200
	}
}

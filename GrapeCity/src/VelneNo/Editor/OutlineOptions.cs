using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             Can specify different view options of an outline display.
	/// </summary>
	[Flags]
	internal enum OutlineOptions
	{
		/// <summary>
		///                 None outline features selected.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 Outline images will be drawn on the gutter.
		///             </summary>
		DrawOnGutter = 0x1,
		/// <summary>
		///                 Lines between all images will be drawn.
		///             </summary>
		DrawLines = 0x2,
		/// <summary>
		///                 '+' and '-' buttons will be drawn.
		///             </summary>
		DrawButtons = 0x4,
		/// <summary>
		///                 Hint will be at cursor position.
		///             </summary>
		ShowHints = 0x8
	}
}

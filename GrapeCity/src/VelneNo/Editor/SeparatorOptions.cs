using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             Associated with reaction on actions like debugger pointer
	///             navigation, text selection or search text.
	/// </summary>
	[Flags]
	internal enum SeparatorOptions
	{
		/// <summary>No options.</summary>
		None = 0x0,
		/// <summary>Current row background will be highlighted.</summary>
		HighlightCurrentLine = 0x01,
		/// <summary>Hide all highlighting.</summary>
		HideHighlighting = 0x02,
		/// <summary>Draw line if the line does not have text.</summary>
		SeparateLines = 0x04,
		/// <summary>Draw line if the line have text.</summary>
		SeparateWrapLines = 0x08,
		/// <summary>Draw lines after the end of the text.</summary>
		SeparateContent = 0x10,
		/// <summary>Draw lines after the end of the block.</summary>
		SeparateBeyondEof = 0x20
	}
}

using System;

namespace VelneNo.Editor.TextSource
{
	/// <summary>
	///             <para>
	///                 Defines navigation options of the text area.
	///             </para>
	///         </summary>
	[Flags]
	internal enum NavigateOptions
	{
		/// <summary>
		///                 No options selected.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 The cursor can move beyond the end of the line.
		///             </summary>
		BeyondEol = 0x1,
		/// <summary>
		///                 The cursor can move beyond the end of the file.
		///             </summary>
		BeyondEof = 0x2,
		/// <summary>
		///                 When pressing the UP key on the first line,
		///                 the caret will move to the beginning of the line.
		///             </summary>
		UpAtLineBegin = 0x4,
		/// <summary>
		///                 When pressing the DOWN key on the last line,
		///                 the caret will move to the end of the line.
		///             </summary>
		DownAtLineEnd = 0x8,
		/// <summary>
		///                 Select position of mouse right button on menu show.
		///             </summary>
		MoveOnRightButton = 0x10,
		/// <summary>
		///                 When drag-and-drop text inside document do not set caret to drop position.
		///             </summary>
		KeepCaret = 0x20
	}
}

using System;

namespace VelneNo.Editor.CodeCompletion
{
	/// <summary>
	///             Specifies behavior options of the code completion window.
	/// </summary>
	[Flags]
	internal enum CodeCompletionFlags
	{
		None = 0x0,
		/// <summary>
		/// Each value is a single bit, so options combine with "|": CloseOnEscape | AcceptOnEnter =
		/// 0x3.
		/// </summary>
		CloseOnEscape = 0x1,
		AcceptOnEnter = 0x2,
		CloseOnMouseLeave = 0x4,
		CloseOnLostFocus = 0x8,
		AcceptOnClick = 0x10,
		AcceptOnDblClick = 0x20,
		FeetToScreen = 0x40,
		KeepActive = 0x80,
		AcceptOnDelimiter = 0x100,
		AcceptOnTab = 0x200,
		AcceptOnSpace = 0x400
	}
}

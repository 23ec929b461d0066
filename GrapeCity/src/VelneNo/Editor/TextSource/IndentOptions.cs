using System;

namespace VelneNo.Editor.TextSource
{
	/// <summary>
	///             <para>
	///                 Specifies various options used to indent text.
	///             </para>
	///         </summary>
    [Flags]
	internal enum IndentOptions
	{
        /// <summary>Without any options.</summary>
		None = 0x0,
        /// <summary>Selected text will be indented with tab chars.</summary>
		AutoIndent = 0x01,
        /// <summary>
        ///                 Current indent of selected text will be preserved after first line.
        ///             </summary>
		SmartIndent = 0x02,
        /// <summary>
        ///                 Indenting will use indent of previous line.
        ///             </summary>
		UsePrevIndent = 0x04,
        /// <summary>
        ///                 Caret will go to the end of indent if Home key is pressed while caret is in the indent.
        ///             </summary>
		JumpToIndent = 0x08
	}
}

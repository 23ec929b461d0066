using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Specifies options of printing.
	///             </para>
	///         </summary>
	[Flags]
	internal enum PrintOptions
	{
		/// <summary>
		///                 No additional information will not be printed.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 Line numbers will be printed.
		///             </summary>
		LineNumbers = 0x1,
		/// <summary>
		///                 Page numbers will be printed.
		///             </summary>
		PageNumbers = 0x2,
		/// <summary>
		///                 Long text lines will be wrapped to page width.
		///             </summary>
		WordWrap = 0x4,
		/// <summary>
		///                 Only selection will be printed.
		///             </summary>
		PrintSelection = 0x8,
		/// <summary>
		///                 All colors will be used when printing.
		///             </summary>
		UseColors = 0x10,
		/// <summary>
		///                 Syntax highlitghing will be used when printing.
		///             </summary>
		UseSyntax = 0x20,
		/// <summary>
		///                 Header will be used.
		///             </summary>
		UseHeader = 0x40,
		/// <summary>
		///                 Footer will be used.
		///             </summary>
		UseFooter = 0x80,
		/// <summary>
		///                 They will be boxes displaying printing progress.
		///             </summary>
		DisplayProgress = 0x100
	}
}

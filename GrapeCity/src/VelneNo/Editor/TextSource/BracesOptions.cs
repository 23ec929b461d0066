using System;

namespace VelneNo.Editor.TextSource
{
	/// <summary>
	///             <para>
	///                 Specifies highlighting options of the braces.
	///             </para>
	///         </summary>
    [Flags]
	internal enum BracesOptions
	{
		/// <summary>No highlighting options selected.</summary>
		None = 0x0,
        /// <summary>All symbols will be highlighted.</summary>
		Highlight = 0x1,
        /// <summary>Only symbols which define a scope will be highlighted.</summary>
		HighlightBounds = 0x2,
        /// <summary>Highlight corresponding symbol only.</summary>
		TempHighlight = 0x4
	}
}

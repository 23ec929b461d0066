using System;

namespace VelneNo.Editor
{
    /// <summary>
    ///             <para>
    ///                 Specifies available types of text selection.
    ///             </para>
    /// </summary>
    [Serializable]
	internal enum SelectionType
	{
        /// <summary>Selection is empty.</summary>
		None,
        /// <summary>Selection from one point of text to another.</summary>
		Stream,
        /// <summary>All strings are cut with the same position.</summary>
		Block
	}
}

using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Specifies whether the control should paint the left part of the text area (gutter) that is usually contains line numbers, bookmarks, breakpoints and unsaved notification.
	///             </para>
	///             <para>The gutter width is specified by the <see cref="P:VelneNo.Editor.TextSource.TextDisplayOptions.GutterWidth" /> property.</para>
	///         </summary>
	[Flags]
	internal enum GutterOptions
	{
		/// <summary>
		///                 Gutter will not be painted.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 Line numbers will be painted.
		///             </summary>
		PaintLineNumbers = 0x1,
		/// <summary>
		///                 The area under the gutter will be painted with the GUTTER color.
		///             </summary>
		PaintLinesOnGutter = 0x2,
		/// <summary>
		///                 Area after the last row with the GUTTER color will be painted.
		///             </summary>
		PaintLinesBeyondEof = 0x4,
		/// <summary>
		///                 Bookmarks will be shown.
		///             </summary>
		PaintBookMarks = 0x8,
		/// <summary>
		///                 Line modificators will be shown.
		///             </summary>
		PaintLineModificators = 0x10,
		/// <summary>
		///                 The user margin will be painted with the MARGIN color.
		///             </summary>
		PaintUserMargin = 0x20,
		/// <summary>
		///                 The whole line will be selected when the mouse is clicked on the gutter.
		///             </summary>
		SelectLineOnClick = 0x40
	}
}

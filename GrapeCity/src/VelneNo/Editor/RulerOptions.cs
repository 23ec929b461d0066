using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Specifies various options of the margin line.
	///             </para>
	///         </summary>
	[Flags]
	internal enum RulerOptions
	{
		/// <summary>
		///                 No margin line.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 Margin line will be displayed only on focused editor.
		///             </summary>
		Discrete = 0x1,
		/// <summary>
		///                 The alow dragging will be active.
		///             </summary>
		AllowDrag = 0x2,
		/// <summary>
		///                 Dragging margin line to new position while dragging it.
		///             </summary>
		DisplayDragLine = 0x4
	}
}

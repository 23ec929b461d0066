using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             Allowed modes of permissions to select text in the control.
	/// </summary>
	[Flags]
	internal enum AllowedSelectionMode
	{
		/// <summary>
		///                 You cannot select mode from here.
		///             </summary>
		None = 0x0,
		/// <summary>
		///                 <para>
		///                     Stream mode will be selected if specified mechanism or mode enabled.
		///                 </para>
		///                 <para>Stream selection is continuous and ends at the end of the text.</para>
		/// </summary>
		Stream = 0x1,
		/// <summary>
		///                 <para>
		///                     Block mode will be selected if specified mechanism enabled.
		///                 </para>
		///                 <para>Makes a selection that extends from text boundary to text boundary.</para>
		/// </summary>
		Block = 0x2
	}
}

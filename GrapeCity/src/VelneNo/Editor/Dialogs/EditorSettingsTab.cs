using System;

namespace VelneNo.Editor.Dialogs
{
	/// <summary>
	///             Specifies tabs of the editor settings dialog.
	/// </summary>
	[Flags]
	internal enum EditorSettingsTab
	{
		/// <summary>
		/// Bit flags, so several tabs can be given together: General | Keymapping = 0x9.
		/// </summary>
		None = 0x0,
		General = 0x1,
		Additional = 0x2,
		FontsAndColors = 0x4,
		Keymapping = 0x8
	}
}

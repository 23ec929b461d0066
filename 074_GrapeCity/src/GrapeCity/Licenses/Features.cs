/*
 * Feature bit flags; each Pro value includes its base bit, so EnginePro = 0x001 | 0x002 = 0x003.
 */
using System;

namespace GrapeCity.Licenses
{
	[Flags]
	internal enum Features
	{
		None = 0x000,

		Engine = 0x001,
		EnginePro = Engine | 0x002,
		Export = 0x004,
		ExportPro = Export | 0x008,
		WebViewer = 0x10,
		WebDesigner = 0x20,
		WinViewer = 0x40,
		WinDesigner = 0x80,
		EditorPane = 0x100,
		WebFormsViewer = 0x200,

		/// <summary>
		/// Professional, 0x1FFF, sets bits 0 to 12 and covers every listed feature. Standard is
		/// 0x001 | 0x004 | 0x040 | 0x100 = 0x145.
		/// </summary>
		Professional = 0x1FFF,
		Standard = Engine | Export | WinViewer | EditorPane
	}
}

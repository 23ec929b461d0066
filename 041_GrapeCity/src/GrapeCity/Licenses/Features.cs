/*
 * Feature bit flags in which each pro tier includes its base bit, so EnginePro is 0x3 and
 * ExportPro is 0xC. Professional (0x1FFF) covers every defined bit.
 */
using System;

namespace GrapeCity.Licenses
{
	[Flags]
	internal enum Features
	{
		#pragma warning disable CA1069
		None = 0,
		Engine = 0x1,
		EnginePro = Engine | 0x2,
		
		Export = 0x4,
		ExportPro = Export | 0x08,

		WebViewer = 0x10,
		
		WebDesigner = 0x20,
		
		WinViewer = 0x40,
		
		WinDesigner = 0x80,
		
		EditorPane = 0x100,
		WebFormsViewer = 0x200,

		Professional = 0x1FFF,
		Standard = Engine | Export | WinViewer | EditorPane,
		#pragma warning restore CA1069
	}
}

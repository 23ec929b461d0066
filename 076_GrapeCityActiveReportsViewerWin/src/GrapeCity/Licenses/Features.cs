/*
 * Feature bit flags. EnginePro (3) contains Engine's bit and ExportPro (12) contains Export's, so
 * HasFlag on the basic flag is true for the Pro one. Standard (325) is Engine, Export, WinViewer
 * and EditorPane; Professional sets the low 13 bits.
 */
namespace GrapeCity.Licenses
{
	using System;

	[Flags]
	internal enum Features
	{
		None				= 0,
		Engine				= 0b_0000_0001,		// 1
		EnginePro			= 0b_0000_0011,		// 3
		Export				= 0b_0000_0100,		// 4
		ExportPro			= 0b_0000_1000 + Export,
		WebViewer			= 0b_0001_0000,		// 16
		WebDesigner			= 0b_0010_0000,		// 32
		WinViewer			= 0b_0100_0000,		// 64
		WinDesigner			= 0b_1000_0000,		// 128
		EditorPane			= 0b_01_0000_0000,	// 256
		WebFormsViewer		= 0b_10_0000_0000,	// 512

		Professional		= 0b_1_1111_1111_1111,	// 8191

		Standard			= 0b_1_0100_0101,	// 325
	}
}

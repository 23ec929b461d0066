/*
 * Feature flags for licensing. EnginePro equals 3 and includes Engine's bit, so a check for Engine
 * also passes for EnginePro. Standard equals 1|4|64|256, which is 325.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Licenses
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Flags]
	enum Features
	{
		None = 0,
		Engine = 1,
		EnginePro = Engine | 2,
		Export = 4,
		ExportPro = Export | 8,
		WebViewer = 16,
		WebDesigner = 32,
		WinViewer = 64,
		WinDesigner = 128,
		EditorPane = 256,
		WebFormsViewer = 512,
		Professional = 8191,
		Standard = Engine | Export | WinViewer | EditorPane,
	}
}

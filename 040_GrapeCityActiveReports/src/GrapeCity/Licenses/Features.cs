using System;

namespace GrapeCity.Licenses
{
	[Flags]
	enum Features
	{
		None =				0,
		Engine =			1 << 0,
		/// <summary>
		/// Pro flags include their base flag, so a Pro value also tests true for the base feature.
		/// </summary>
		EnginePro =			Features.Engine | 1 << 1,
		Export =			1 << 2,
		ExportPro =			Features.Export | 1 << 3,
		WebViewer =			1 << 4,
		WebDesigner =		1 << 5,
		WinViewer =			1 << 6,
		WinDesigner =		1 << 7,
		EditorPane =		1 << 8,
		WebFormsViewer =	1 << 9,

		/// <summary>
		/// Sets bits 0 to 12, which is 8191. It covers every flag above and also the unnamed bits
		/// 10 to 12.
		/// </summary>
		Professional = (1 << 13) - 1,
		Standard = Features.Engine | Features.Export | Features.WinViewer | Features.EditorPane
	}
}

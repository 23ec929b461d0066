/*
 * Text rendering flags; apart from None (0), Autoshrink (1) is the only hint.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Document.Section;

[Flags]
public enum TextRenderHint
{
	None = 0x0,
	Autoshrink = 0x1
}

/*
 * Drawing flags hidden from editor browsing; DrawAll is 3, the union of DrawPageItems (1) and
 * DrawAnno (2).
 */
#nullable disable
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section;

[EditorBrowsable(EditorBrowsableState.Never)]
[Flags]
public enum DrawOptions
{
	None = 0x0,
	DrawPageItems = 0x1,
	DrawAnno = 0x2,
	DrawAll = 0x3
}

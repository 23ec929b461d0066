/*
 * How the segments of a stroked line are joined: Miter, Bevel, Round or MiterClipped.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
public enum LineJoin
{
	Miter,
	Bevel,
	Round,
	MiterClipped
}

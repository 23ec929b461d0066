/*
 * Polygon fill rule: Alternate, the even-odd rule, or Winding, the nonzero rule.
 */
using System;

namespace GrapeCity.ActiveReports.Drawing;

[CLSCompliant(true)]
public enum FillModeEx
{
	Alternate,
	Winding
}

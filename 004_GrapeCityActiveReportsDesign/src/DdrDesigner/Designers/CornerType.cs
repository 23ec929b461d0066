/*
 * Flag set of corners with one bit each, from 0x1 to 0x8; All is 0xF, and a test such as (value &
 * TopLeft) != 0 checks a single corner.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[Flags]
	internal enum CornerType
	{
		None = 0,
		TopLeft = 0x1,
		TopRight = 0x2,
		BottomLeft = 0x4,
		BottomRight = 0x8,
		All = None | TopLeft | TopRight | BottomLeft | BottomRight,
	}
}

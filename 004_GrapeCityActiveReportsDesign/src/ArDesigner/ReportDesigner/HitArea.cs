/*
 * Declares delegates for band sizing, band-size end and corner hits, plus six hit-test areas in
 * which Nothing is zero and so the default.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal delegate void SizeBandEventHandler(object sender, SizeBandEventArgs e);

	internal delegate void BandSizeEndEventHandler(object sender, BandSizeEndEventArgs e);

	internal delegate void CornerHitEventHandler(object sender, System.EventArgs e);

	internal enum HitArea
	{
		Nothing,
		Inside,
		Size,
		Button,
		Corner,
		MarginIndicator
	}
}

/*
 * Event data with a band index, a point, an integer hit offset and a size-to-fit flag, all fixed
 * by the constructor.
 */
using System;
using System.Drawing;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal sealed class SizeBandEventArgs : EventArgs {
    public readonly int BandIndex;
    public readonly int HitOffset;
    public readonly Point PointScreen;
    public readonly bool SizeToFit;

    public SizeBandEventArgs(int bandIndex, Point pointScreen, int hitOffset, bool sizeToFit) {
      BandIndex = bandIndex;
      PointScreen = pointScreen;
      SizeToFit = sizeToFit;
      HitOffset = hitOffset;
    }
  }
}

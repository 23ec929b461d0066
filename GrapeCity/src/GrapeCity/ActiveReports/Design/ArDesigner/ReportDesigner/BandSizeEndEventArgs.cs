/*
 * Event data carrying a band index and a float Y difference. DoubleClick is set only by the
 * three-argument constructor and stays false otherwise.
 */
using System;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal sealed class BandSizeEndEventArgs : EventArgs {
    public readonly int BandIndex;
    public readonly bool DoubleClick;
    public readonly float YDiff;

    public BandSizeEndEventArgs(int bandIndex, float yDiff) {
      BandIndex = bandIndex;
      YDiff = yDiff;
    }

    public BandSizeEndEventArgs(int bandIndex, float yDiff, bool dblClick) {
      BandIndex = bandIndex;
      YDiff = yDiff;
      DoubleClick = dblClick;
    }
  }
}

/*
 * Holds three float measurements for a band. They are set together by the three-argument
 * constructor or one at a time through the properties. SizerGravity is a constant 3.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal sealed class BandInfo {
    public const int SizerGravity = 3;

    public BandInfo() {}

    public BandInfo(float thickness, float dynalen, float len) {
      Thickness = thickness;
      DynaLen = dynalen;
      Len = len;
    }

    public float DynaLen { get; set; }
    public float Len { get; set; }
    public float Thickness { get; set; }
  }
}

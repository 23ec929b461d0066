/*
 * Holds a float position and an integer minimum zoom level, which starts at zero.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal class Guide {
    public Guide() {
    }

    public Guide(float position) {
      Position = position;
    }

    public float Position { get; set; }
    public int MinZoomLevel { get; set; }
  }
}

/*
 * Typed list of Guide objects on top of CollectionBase. The float overload of Add wraps the
 * position in a new Guide, and both overloads return the new index.
 */
using System.Collections;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal class RulerGuides : CollectionBase {
    public Guide this[int index] {
      get {
        return (Guide) List[index];
      }
    }

    public int Add(Guide guide) {
      return List.Add(guide);
    }

    public int Add(float position) {
      Guide guide = new Guide(position);
      return List.Add(guide);
    }
  }
}

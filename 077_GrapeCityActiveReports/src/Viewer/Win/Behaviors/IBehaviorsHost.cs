namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
  /// <summary>
  /// Grants and drops input capture for behaviors and answers who holds it.
  /// </summary>
  internal interface IBehaviorsHost
  {
    void Capture(IBehavior behavior, bool capture);
    void Release(IBehavior behavior);
    bool IsCaptured(IBehavior behavior);
  }
}

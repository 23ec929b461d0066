using System;

namespace GrapeCity.ActiveReports.Chart.Annotations
{
  /// <summary>
  /// An object that represents an annotation.
  /// </summary>
  [Serializable]
  public abstract class Annotation : MouseEnabledComponent
  {
    /// <summary>
    /// Gets the annotation type.
    /// </summary>
    public abstract string AnnotationClass { get; }
  }
}

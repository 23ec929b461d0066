using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section.Annotations;

/// <summary>
/// Text annotation class.
/// </summary>
[System.ComponentModel.ToolboxItem( false )]
[ResourceDescription( "Desc_AnnotationText" )]
public class AnnotationText : AnnotationBaseText
{
  /// <summary>
  /// Creates new instance of <see cref="AnnotationText"/> class.
  /// </summary>
  public AnnotationText()
    : base()
  {
  }
}

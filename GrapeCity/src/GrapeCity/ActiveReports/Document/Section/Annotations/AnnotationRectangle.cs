using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality that draw a rectangle with text inside it.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationRectangle")]
	public sealed class AnnotationRectangle : Annotation
	{
		/// <summary>
		/// Creates a AnnotationRectangle with a default border size of 1 inch.
		/// </summary>
		public AnnotationRectangle() : base(new BorderRectangle())
		{
		}
	}
}

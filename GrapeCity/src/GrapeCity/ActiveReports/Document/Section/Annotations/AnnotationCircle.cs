using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality that draw a circle with text inside it.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationCircle")]
	public sealed class AnnotationCircle : Annotation
	{
		/// <summary>
		/// Creates a AnnotationCircle with a default border size of 1 inch.
		/// </summary>
		public AnnotationCircle() : base(new BorderCircle())
		{
		}
	}
}

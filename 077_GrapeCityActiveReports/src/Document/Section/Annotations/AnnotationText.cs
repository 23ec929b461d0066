using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.Document.Utilities;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	///    Represents an annotation text.
	/// </summary>
	[ToolboxItem(false)]
	[DescriptionResource("Desc_AnnotationText")]
	public class AnnotationText : AnnotationBaseText
	{
		/// <summary>
		///    Represents an annotation text.
		/// </summary>
		public AnnotationText()
		{
		}
	}
}

/*
 * A control whose look comes entirely from the default style keyed to its type.
 */
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.View
{
	internal class AnnotationView : Control
	{
		public AnnotationView()
		{
			base.DefaultStyleKey = typeof(AnnotationView);
		}
	}
}

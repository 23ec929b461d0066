/*
 * A parameter editor for text input whose whole look comes from its default style.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows.Controls;

	[DesignTimeVisible(false)]
	public class TextBoxParameterEditor : Control
	{
		public TextBoxParameterEditor()
		{
			DefaultStyleKey = typeof(TextBoxParameterEditor);
		}
	}
}

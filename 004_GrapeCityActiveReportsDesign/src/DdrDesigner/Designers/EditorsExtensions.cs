/*
 * Fluent helper that sets a designer action container's indentation level and returns the same
 * container, so calls can be chained.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static class EditorsExtensions
	{
		public static T Indent<T>(this T containerControl, int indentions) where T : DesignerActionContainer
		{
			containerControl.Indentions = indentions;
			return containerControl;
		}
	}
}

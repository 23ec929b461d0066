/*
 * Adds a fluent helper for designer action containers. Indent sets the container's indent level
 * and returns the same container, so the call can be chained while building panels.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal static class EditorsExtensions
	{
		public static T Indent<T>(this T container, int indentions = 1) where T : DesignerActionContainer
		{
			container.Indentions = indentions;
			return container;
		}
	}
}

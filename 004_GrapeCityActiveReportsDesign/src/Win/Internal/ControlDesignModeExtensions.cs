/*
 * Reports design mode when the control or any ancestor is sited in a designer, walking Parent up
 * to the root.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ControlDesignModeExtensions
	{
		public static bool IsInDesignMode(this Control control)
		{
			while(control != null)
			{
				if(control.Site != null && control.Site.DesignMode)
					return true;
				control = control.Parent;
			}

			return false;
		}
	}
}

using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// This class is added to hide the panel from designer, so it's not possible to drag
	/// controls inside of it.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PanelEx : Panel, IPanelEx
	{
		#region Constructors

		/// <summary>
		/// Adds nothing to Panel; the attributes on the class keep it out of the toolbox and
		/// IntelliSense.
		/// </summary>
		public PanelEx() : base()
		{
		}

		#endregion
	}
}

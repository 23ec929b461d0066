namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using System.Windows.Forms;
	
	/// <summary>
	/// Defines the options how to display a CustomPropertyPane
	/// </summary>
	internal enum PanelState
	{
		/// <summary>Default - displayed completely along its editor line</summary>
		Expanded,
		/// <summary>Collapsed-display state - only half of its area is used
		/// for displaying the editor line</summary>
		Collapsed
	}
}

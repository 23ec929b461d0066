using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// What part of the control is drawn as sunken/raised
	/// </summary>
	internal enum BordersSet
	{
		/// <summary> just the displayed text </summary>
		None,
		/// <summary> part above, including the displayed text </summary>
		Top,
		/// <summary> whole block of the control, including the combobox part </summary>
		All
	}
}

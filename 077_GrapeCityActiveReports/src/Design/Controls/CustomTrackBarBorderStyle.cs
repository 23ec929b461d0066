using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// Enumeration describing the border style of the Windows custom track bar.
	/// </summary>
	internal enum CustomTrackBarBorderStyle
	{
		/// <summary>
		/// No border is rendered by the control.
		/// </summary>
		None,
		/// <summary>
		/// These members have no value comments; their order sets their values, so append new ones
		/// at the end.
		/// </summary>
		Dashed,
		Dotted,
		/// <summary>
		/// 3D style.
		/// </summary>
		Inset,
		/// <summary>
		/// 3D style.
		/// </summary>
		Outset,
		Solid,
		Adjust,
		/// <summary>
		/// Bump style.
		/// </summary>
		Bump,
		Etched,
		Flat,
		Raised,
		RaisedInner,
		RaisedOuter,
		Sunken,
		SunkenInner,
		SunkenOuter
	}
}

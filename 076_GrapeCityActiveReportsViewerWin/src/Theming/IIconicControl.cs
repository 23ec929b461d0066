namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

	/// <summary>
	/// Defines methods and properties for working with colored controls and controls with icons.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IIconicControl : IColorableControl
	{
		/// <summary>
		/// Gets or sets icon invert method.
		/// </summary>
		Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }
	}
}

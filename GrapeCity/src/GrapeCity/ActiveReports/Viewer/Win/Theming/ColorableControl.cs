using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	/// <summary>
	/// Provides Colorable controls for the <see cref="ThemeManager"/>.
	/// </summary>
	public interface IColorableControl
	{
		/// <summary>
		/// Gets the colorable elements info.
		/// </summary>
		/// <returns>IEnumerable of the colorable elements info.</returns>
		IEnumerable<ColorableElement> GetElements();

		/// <summary>
		/// Gets the children colorable controls.
		/// </summary>
		/// <returns>IEnumerable of the children colorable controls.</returns>
		IEnumerable<IColorableControl> GetChildControls();

		/// <summary>
		/// Gets or sets the action that will be performed when <see cref="ThemeManager.AddControl(IColorableControl)"/> was called.
		/// This could be useful while you delay/postpone elements color changes.
		/// </summary>
		Action<IColorableControl> ReApplyColors { get; set; }
	}

	/// <summary>
	/// Represents iconic control. Use if contol has some icons.
	/// </summary>
	public interface IIconicControl : IColorableControl
	{
		/// <summary>
		/// Gets or sets func for invertion control icons.
		/// </summary>
		Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }
	}

	/// <summary>
	/// Represents observable control.
	/// </summary>
	public interface IObservableColorableControl : IColorableControl
	{
		/// <summary>
		/// Gets or sets the action that will be performed when the control elements colors are changed.
		/// </summary>
		Action ColorsChanged { get; set; }
	}
}

using System.Drawing;

namespace GrapeCity.SharpCells.Implementation
{
	/// <summary>
	/// Defines an interface for a collection of borders.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IBorders
	{
		#region Public Properties
		/// <summary>
		/// Gets or sets the color of the border. Be default color of the bottom border.
		/// </summary>
		System.Drawing.Color Color
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the index of the border's color. By default color index of the bottom border.
		/// </summary>
		/// <remarks>0..65535 range</remarks>
		int ColorIndex
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the line style for the border. By default a line style of the bottom border.
		/// </summary>
		BorderLineStyle LineStyle
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the thickness of a border. By default thickness of the bottom border.
		/// </summary>
		BorderWeight Weight
		{
			get;
			set;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Gets a border color.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <returns>The Color object.</returns>
		Color GetColor(BordersIndex index);

		/// <summary>
		/// Sets a border color.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <param name="color">Value to set.</param>
		void SetColor(BordersIndex index, Color color);

		/// <summary>
		/// Gets a border color index.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <returns>The color index.</returns>
		/// <remarks>0..65535 range</remarks>
		int GetColorIndex(BordersIndex index);

		/// <summary>
		/// Sets a border color.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <param name="colorIndex">Value to set.</param>
		/// <remarks>0..65535 range</remarks>
		void SetColorIndex(BordersIndex index, int colorIndex);

		/// <summary>
		/// Gets a border linestyle.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <returns>Border line style.</returns>
		BorderLineStyle GetLineStyle(BordersIndex index);

		/// <summary>
		/// Sets a border line style.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <param name="lineStyle">Value to set.</param>
		void SetLineStyle(BordersIndex index, BorderLineStyle lineStyle);

		/// <summary>
		/// Gets a border weight.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <returns>The BorderWeight object.</returns>
		BorderWeight GetWeight(BordersIndex index);

		/// <summary>
		/// Sets a border weight.
		/// </summary>
		/// <param name="index">Index of the border.</param>
		/// <param name="borderWeight">Value to set.</param>
		void SetWeight(BordersIndex index, BorderWeight borderWeight);
		#endregion
	}
}

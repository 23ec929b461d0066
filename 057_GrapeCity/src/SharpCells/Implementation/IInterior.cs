using System.Drawing;

namespace GrapeCity.SharpCells.Implementation
{
	/// <summary>
	/// Interface of the object that represents interior of a cell.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IInterior
	{
		#region Public Properties
		/// <summary>
		/// Gets or sets the color of a cell.
		/// </summary>
		Color Color
		{
			get;
			set;
		}

		/// <summary>
		/// The index color of the interior. 56 colors for excel
		/// </summary>
		int ColorIndex
		{
			get;
			set;
		}

		/// <summary>
		/// A <see cref="BooleanWrapper" /> value.
		/// </summary>
		BooleanWrapper InvertIfNegative
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the pattern.
		/// </summary>
		Pattern Pattern
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the pattern color.
		/// </summary>
		Color PatternColor
		{
			get;
			set;
		}

		/// <summary>
		/// The color index.
		/// </summary>
		int PatternColorIndex
		{
			get;
			set;
		}
		#endregion
	}
}

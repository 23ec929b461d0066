using System;
using System.Drawing;

namespace GrapeCity.SharpCells.Implementation
{
	/// <summary>
	/// Represents a font and defines its characteristics
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IFont
	{
		#region Public Properties
		/// <summary>
		/// A value of Background that represents background mode for text in a chart.
		/// </summary>
		Background Background
		{
			get;
			set;
		}

		/// <summary>
		/// A Boolean wrapper for *true* or *false* that returns Nothing if the values of all the objects in the specified range are *null*, or if the objects have different values.
		/// </summary>
		BooleanWrapper Bold
		{
			get;
			set;
		}

		/// <summary>
		/// The font color.
		/// </summary>
		Color Color
		{
			get;
			set;
		}

		/// <summary>
		/// The index of the font color.
		/// </summary>
		int ColorIndex
		{
			get;
			set;
		}

		/// <summary>
		/// The font style for characters.
		/// </summary>
		string FontStyle
		{
			get;
			set;
		}

		/// <summary>
		/// A Boolean wrapper for *true* or *false* that returns Nothing if the values of all the objects in the specified range are *null*, or if the objects have different values.
		/// </summary>
		BooleanWrapper Italic
		{
			get;
			set;
		}

		/// <summary>
		/// A <see cref="BooleanWrapper"/> value. Outline font. Makes the characters of the <see
		/// cref="Font" /> use an outline-only style.
		/// </summary>
		BooleanWrapper OutlineFont
		{
			get;
			set;
		}

		/// <summary>
		/// A <see cref="BooleanWrapper"/> value. Shadow font.
		/// </summary>
		BooleanWrapper Shadow
		{
			get;
			set;
		}

		/// <summary>
		/// The point size of the font.
		/// </summary>
		double Size
		{
			get;
			set;
		}

		/// <summary>
		/// A <see cref="Boolean" /> value. Strikethrough formatting.
		/// </summary>
		BooleanWrapper Strikethrough
		{
			get;
			set;
		}

		/// <summary>
		/// A <see cref="Boolean" /> value. Subscript formatting.
		/// </summary>
		BooleanWrapper Subscript
		{
			get;
			set;
		}

		/// <summary>
		/// A <see cref="Boolean" /> value. Superscript formatting.
		/// </summary>
		BooleanWrapper Superscript
		{
			get;
			set;
		}

		/// <summary>
		/// The type of underline applied to the font.
		/// </summary>
		UnderlineStyle Underline
		{
			get;
			set;
		}

		/// <summary>
		/// Font index (internal use only)
		/// </summary>
		int Index
		{
			get;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Inner use only
		/// </summary>
		/// <param name="index"></param>
		void Rebind(int index);
		#endregion
	}
}

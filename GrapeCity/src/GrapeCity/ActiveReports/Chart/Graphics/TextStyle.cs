namespace GrapeCity.ActiveReports.Chart.Graphics
{
	using System;
	using System.Drawing;
	using GrapeCity.ActiveReports.Chart.Internal;
	using Font = GrapeCity.ActiveReports.Chart.Drawing.Font;

	/// <summary>
	/// Describes the style of text.
	/// </summary>
	public sealed class TextStyle : ICloneable, IDisposable
	{
		#region Fields

		/// <summary>
		/// Size 10 font whose family name comes from Translations. This instance disposes it in
		/// Dispose.
		/// </summary>
		private Font font = new Font(Translations.Percent_12_pc_13_pc_14_pc_15_pc_16_pc_17, 10);
		private bool ownsFont = true;
		private int maxWidth = 0;
		private int maxHeight = 0;
		private Color color = Color.Black;
		private bool isVertical = false;
		/// <summary>
		/// Anchor and alignment keep their enum zero values until set.
		/// </summary>
		private TextAnchor anchor;
		private TextAlign align;
		private float angle = 0;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the maximum width of the text. 
		/// If the width was reached, the string will be wrapped to the next line.
		/// Can be used only if angle is 0.
		/// </summary>
		public int MaxWidth
		{
			get { return maxWidth; }
			set { maxWidth = value; }
		}

		/// <summary>
		/// Gets or sets the maximum height of the text. 
		/// If the height was reached, the next string won't be drawn.
		/// Can be used only if angle is 0.
		/// </summary>
		public int MaxHeight
		{
			get { return maxHeight; }
			set { maxHeight = value; }
		}

		/// <summary>
		/// Gets or sets the Font object used to create text.
		/// </summary>
		public Font Font
		{
			get { return font; }
			// Replacing the font does not dispose the previous one.
			set { font = value; ownsFont = true; }
		}

		/// <summary>
		/// Gets or sets whether TextAppearance should be strech vertical.
		/// </summary>
		public bool IsVertical
		{
			get { return isVertical; }
			set { isVertical = value; }
		}

		/// <summary>
		///  Gets or sets an enumeration value, that specifies the relative position of the text anchor point.
		/// </summary>
		public TextAnchor Anchor
		{
			get { return anchor; }
			set { anchor = value; }
		}

		/// <summary>
		///  Gets or sets an enumeration value, that specifies how the text should
		///  be aligned horizontally for multiple lines of text.
		/// </summary>
		public TextAlign Align
		{
			get { return align; }
			set { align = value; }
		}

		/// <summary>
		/// Gets or sets a text color.
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		/// <summary>
		/// Gets or sets a text rotation angle.
		/// Can be used only with Anchor other than Tl.
		/// </summary>
		public float Angle
		{
			get { return angle; }
			set { angle = value; }
		}


		#endregion Properties

		public void Dispose()
		{
			// Only the current font is released, since the other fields hold no resources.
			if (ownsFont && font != null)
				font.Dispose();
		}
		public object Clone()
		{
			// Shallow copy: the clone shares the same Font instance, which the clone does not
			// dispose unless a new font is assigned to it.
			TextStyle clone = (TextStyle)this.MemberwiseClone();
			clone.ownsFont = false;
			return clone;
		}
	}
}

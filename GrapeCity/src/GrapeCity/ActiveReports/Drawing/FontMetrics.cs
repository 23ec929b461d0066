namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Encapsulates the font metrics
	/// </summary>
	public struct FontMetrics
	{
		#region Fields

		/// <summary>
		/// The vertical distance between two lines of text
		/// </summary>
		public readonly int LineSpacing;

		/// <summary>
		/// Gets the number of font design units that represent the ascent of this font.
		/// </summary>
		public readonly int Ascent;
		
		/// <summary>
		/// Gets the number of font design units between the baseline and the cell descent for this font.
		/// </summary>
		public readonly int BaseLine;

		/// <summary>
		/// Gets the number of font design units between an ascent line and a descent line for this font.
		/// </summary>
		public readonly int FontHeight;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an instance of <see cref="FontMetrics"/> class for calculating text width and layout.
		/// </summary>
		/// <param name="lineSpacing">Distance between two lines of text, shows call to next line height</param>
		/// <param name="baseLine">Space between top of the line and text bottom border, defines text positioning</param>
		public FontMetrics(int lineSpacing, int baseLine)
		{
			// There is no ascent here, so it is 0, and FontHeight defaults to the line spacing.
			LineSpacing = lineSpacing;
			BaseLine = baseLine;
			Ascent = 0;
			FontHeight = lineSpacing;
		}

		/// <summary>
		/// Creates an instance of <see cref="FontMetrics"/> class for calculating text width and layout
		/// </summary>
		/// <param name="lineSpacing">Distance between two lines of text, shows call to next line height</param>
		/// <param name="baseLine">Space between top of the line and text bottom border, defines text positioning</param>
		/// <param name="ascent">Gets the number of font design units that represent the ascent of this font.</param>
		public FontMetrics(int lineSpacing, int baseLine, int ascent)
		{
			// FontHeight defaults to the line spacing when no explicit height is given.
			LineSpacing = lineSpacing;
			BaseLine = baseLine;
			Ascent = ascent;
			FontHeight = lineSpacing;
		}

		/// <summary>
		/// Creates an instance of <see cref="FontMetrics"/> class for calculating text width and layout.
		/// </summary>
		/// <param name="lineSpacing">Distance between two lines of text, shows call to next line height</param>
		/// <param name="baseLine">Space between top of the line and text bottom border, defines text positioning</param>
		/// <param name="ascent">Gets the number of font design units that represent the ascent of this font.</param>
		/// <param name="fontHeight">Gets the number of font design units between an ascent line and a descent line for this font.</param>
		public FontMetrics(int lineSpacing, int baseLine, int ascent, int fontHeight)
		{
			// Only this overload lets FontHeight differ from LineSpacing.
			LineSpacing = lineSpacing;
			BaseLine = baseLine;
			Ascent = ascent;
			FontHeight = fontHeight;
		}

		#endregion

	}
}

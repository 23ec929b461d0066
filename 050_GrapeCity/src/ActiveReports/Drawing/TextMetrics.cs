namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Represents a text metrics for render.
	/// </summary>
	public struct TextMetrics
	{
		/// <summary>
		/// Width of the text fits in constraints.
		/// </summary>
		public readonly float Width;
		/// <summary>
		/// Height of the text fits in constraints.
		/// </summary>
		public readonly float Height;
		/// <summary>
		/// Number of lines fits in constraints.
		/// </summary>
		public readonly int LinesFilled;
		/// <summary>
		/// Number of chars fits in constraints.
		/// </summary>
		public readonly int CharsFitted;
		/// <summary>
		/// Returns true if the entire string is fitted.
		/// </summary>
		public readonly bool Fitted;

		/// <summary>
		/// FirstSplitPosition
		/// </summary>
		public readonly int FirstSplitPosition;

		/// <summary>
		/// Initializes a new instance of <see cref="TextMetrics"/> class.
		/// </summary>
		public TextMetrics(float width, float height, int linesFilled, int charsFitted, bool fitted = false) :
			this(width, height, linesFilled, charsFitted, fitted, 0)
		{ }

		/// <summary>
		/// Initializes a new instance of <see cref="TextMetrics"/> class.
		/// </summary>
		public TextMetrics(float width, float height, int linesFilled, int charsFitted, bool fitted, int firstSplitPosition)
		{
			// The shorter constructor passes 0 as the first split position.
			this.Width = width;
			this.Height = height;
			this.LinesFilled = linesFilled;
			this.CharsFitted = charsFitted;
			this.Fitted = fitted;
			this.FirstSplitPosition = firstSplitPosition;
		}
	}

	/// <summary>
	/// Represents a font metrics for layout and render one.
	/// </summary>
	public struct FontMetrics
	{
		/// <summary>
		/// Font line spacing.
		/// </summary>
		public readonly int LineSpacing;
		/// <summary>
		/// Font baseline.
		/// </summary>
		public readonly int BaseLine;
		/// <summary>
		/// Cell ascent, the design ascent of the font, which is the maximum unit ascent.
		/// </summary>
		public readonly int Ascent;

		/// <summary>
		/// Height of the font.
		/// </summary>
		public readonly int FontHeight;

		/// <summary>
		/// Initializes a new instance of <see cref="FontMetrics"/> class.
		/// </summary>
		/// <param name="lineSpacing">Line spacing.</param>
		/// <param name="baseLine">Base line.</param>
		public FontMetrics(int lineSpacing, int baseLine)
		{
			// Ascent is zero here, and the font height is taken from the line spacing.
			this.LineSpacing = lineSpacing;
			this.BaseLine = baseLine;
			this.Ascent = 0;
			this.FontHeight = lineSpacing;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="FontMetrics"/> class.
		/// </summary>
		/// <param name="lineSpacing">Line spacing.</param>
		/// <param name="baseLine">Base line.</param>
		/// <param name="ascent">Ascent.</param>
		public FontMetrics(int lineSpacing, int baseLine, int ascent)
		{
			// The font height again falls back to the line spacing when it is not given.
			this.LineSpacing = lineSpacing;
			this.BaseLine = baseLine;
			this.Ascent = ascent;
			this.FontHeight = lineSpacing;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="FontMetrics"/> class.
		/// </summary>
		/// <param name="lineSpacing">Line spacing.</param>
		/// <param name="baseLine">Base line.</param>
		/// <param name="ascent">Ascent.</param>
		/// <param name="fontHeight">Height of the font.</param>
		public FontMetrics(int lineSpacing, int baseLine, int ascent, int fontHeight)
		{
			this.LineSpacing = lineSpacing;
			this.BaseLine = baseLine;
			this.Ascent = ascent;
			this.FontHeight = fontHeight;
		}
	}
}

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Encapsulates text metrics
	/// </summary>
	public struct TextMetrics
	{
		#region Fields

		/// <summary>
		/// The width of the formatted text
		/// </summary>
		public readonly float Width;

		/// <summary>
		/// The height of the formatted text
		/// </summary>
		public readonly float Height;

		/// <summary>
		/// The number of lines which are fitted into requested rectangle
		/// </summary>
		public readonly int LinesFilled;

		/// <summary>
		/// The number of characters which are fitted into requested rectangle
		/// </summary>
		public readonly int CharsFitted;

		/// <summary>
		/// The first possible split position (in the text going from the beginning).
		/// </summary>
		public readonly int FirstSplitPosition;
		
		/// <summary>
		/// <c>true</c> if text fit target rectangle, otherwise <c>false</c>.
		/// </summary>
		public readonly bool Fitted;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TextMetrics"/> structure with specified values.
		/// </summary>
		/// <param name="width">The width of the formatted text.</param>
		/// <param name="height">The height of the formatted text.</param>
		/// <param name="linesFilled">The number of lines which are fitted into requested rectangle.</param>
		/// <param name="charsFitted">The number of characters which are fitted into requested rectangle</param>
		/// <param name="fitted"><c>true</c> if text fit target rectangle, otherwise <c>false</c>.</param>
		public TextMetrics(float width, float height, int linesFilled, int charsFitted, bool fitted = false)
			: this(width, height, linesFilled, charsFitted, fitted, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextMetrics"/> structure with specified values.
		/// </summary>
		/// <param name="width">The width of the formatted text.</param>
		/// <param name="height">The height of the formatted text.</param>
		/// <param name="linesFilled">The number of lines which are fitted into requested rectangle.</param>
		/// <param name="charsFitted">The number of characters which are fitted into requested rectangle</param>
		/// <param name="fitted"><c>true</c> if text fit target rectangle, otherwise <c>false</c>.</param>
		/// <param name="firstSplitPosition">The first possible split position.</param>
		public TextMetrics(float width, float height, int linesFilled, int charsFitted, bool fitted, int firstSplitPosition)
		{
			// Every field is set here, because a struct constructor must assign all fields. The
			// shorter overload passes 0 for FirstSplitPosition.
			this.Width = width;
			this.Height = height;
			this.LinesFilled = linesFilled;
			this.CharsFitted = charsFitted;
			this.Fitted = fitted;
			this.FirstSplitPosition = firstSplitPosition;
		}

		#endregion
	}
}

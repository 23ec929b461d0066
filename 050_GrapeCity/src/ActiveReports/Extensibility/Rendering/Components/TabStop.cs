namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a tab stop that can be set in a text line.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public struct TabStop
	{
		private readonly int _positionTwips;
		private readonly string _leadingChar;
		private readonly TabType _type;

		/// <summary>
		/// Constructs a tab stop.
		/// </summary>
		/// <param name="position">The position, in twips, of the tab.</param>
		/// <param name="leadingChar">The default leading character of the tab.</param>
		/// <param name="type">The type of tab.</param>
		public TabStop(int position, string leadingChar, TabType type)
		{
			// Position is in twips, 1440 to an inch; 720 is half an inch.
			_positionTwips = position;
			// The leading character is stored without any length check.
			_leadingChar = leadingChar;
			_type = type;
		}

		/// <summary>
		/// Position of the tab stop in twips, where a twip is 1/1440th inch.
		/// </summary>
		public int Position
		{
			get { return _positionTwips; }
		}

		/// <summary>
		/// Gets a Leading character for a tab stop, the default Leading Character 
		/// MUST be a single character in length.
		/// </summary>
		public string LeadingChar
		{
			get { return _leadingChar; }
		}

		/// <summary>
		/// Type of tab.
		/// </summary>
		public TabType Type
		{
			get { return _type; }
		}
	};
}

using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes a tab stop position and type of tabulation (left, right, decimal, centered).
	/// </summary>
	public struct TabStop
	{
		/// <summary>
		/// Position is kept in twips, so 1440 means one inch from the origin; no unit conversion
		/// happens here.
		/// </summary>
		private readonly int _positionTwips;
		private readonly string _leadingChar;
		private readonly TabType _type;

		/// <summary>
		/// Values are stored as given; a null leading string or a negative position is not
		/// rejected.
		/// </summary>
		public TabStop(int position, string leadingChar, TabType type)
		{
			_positionTwips = position;
			_leadingChar = leadingChar;
			_type = type;
		}

		/// <summary>
		/// Position of the tab stop in twips (1/1440 inch)
		/// </summary>
		public int Position
		{
			get
			{
				return _positionTwips;
			}
		}

		/// <summary>
		/// Leading string before tab
		/// </summary>
		public string LeadingChar
		{
			get
			{
				return _leadingChar;
			}
		}

		/// <summary>
		/// Tab stop type
		/// </summary>
		public TabType Type
		{
			get
			{
				return _type;
			}
		}
	}
}

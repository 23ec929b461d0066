using System;

namespace GrapeCity.Enterprise.Data.Expressions.Parser
{
	/// <summary>
	/// A stretch of text from a start <see cref="Location"/> to a finish location (written from
	/// its callers, beside <see cref="Location"/>).
	/// </summary>
	[Serializable]
	public struct Span
	{
		/// <summary>
		/// A span with both ends at <see cref="Location.Empty"/>.
		/// </summary>
		public static readonly Span Empty;
		private readonly Location _start;
		private readonly Location _finish;

		public Span(Location start, Location finish)
		{
			this._start = start;
			this._finish = finish;
		}

		public Location Start => this._start;

		public Location Finish => this._finish;

		public override string ToString()
		{
			return this._start + " - " + this._finish;
		}
	}
}

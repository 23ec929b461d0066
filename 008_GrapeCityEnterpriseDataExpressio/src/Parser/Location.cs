using System;

namespace GrapeCity.Enterprise.Data.Expressions.Parser
{
	/// <summary>
	/// Represents index, line, and column for a given location in text.
	/// </summary>
    [Serializable]
	public struct Location
	{
		#region Variable

		/// <summary>
		/// Represents an invalid location with zero index, line, and column.
		/// </summary>
		public static readonly Location Empty;
		private readonly long _index;
		private readonly long _line;
		private readonly long _column;

		#endregion

        #region Para: Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> struct.
        /// </summary>
        /// <param name="index">The 0-based index in the text.</param>
        /// <param name="line">The 1-based line.</param>
        /// <param name="column">The 1-based column.</param>
        public Location(long index, long line, long column)
		{
			// Set the field values
			this._index = index;
			this._line = line;
			this._column = column;
		}

        #endregion

        #region Property: Readonly

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <returns>The index.</returns>
        public long Index
		{
			get { return this._index; }
		}

        /// <summary>
        /// Gets the line.
        /// </summary>
        /// <returns>The line.</returns>
        public long Line
		{
			get { return this._line; }
		}

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <returns>The column.</returns>
        public long Column
		{
			get { return this._column; }
		}

        /// <summary>
        /// Gets a value indicating whether this <see cref="Location"/> is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
		{
            // Only line and column decide validity, so a location at index 0 is valid when line
            // and column are nonzero; the default value is invalid.
            get { return (this.Line != 0) && (this.Column != 0); }
		}

        #endregion

		static Location()
		{
		}

        #region Func: Public

        /// <summary>
        /// Determines if this location is before the specified location based on the index.
        /// </summary>
        /// <param name="otherLocation">The other location.</param>
        /// <returns><c>true</c> if this location is before the specified location, otherwise <c>false</c>.</returns>
        public bool Before(Location otherLocation)
		{
			// Equal indexes also count as before, so two locations at the same index are each
			// before the other.
			return this.Index <= otherLocation.Index;
		}

        /// <summary>
        /// Returns the column and line of this location as text.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> of the form "(column,line)".
        /// </returns>
        public override string ToString()
        {
            // Column comes first, so column 5 on line 2 prints as "(5,2)".
            return "(" + Convert.ToString(this.Column) + "," + Convert.ToString(this.Line) + ")";
        }

		#endregion

		#region Func: Override

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// A boxed location of another index, or any other type or null, gives false.
			return ((obj is Location) && this.Equals((Location)obj));
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
		public override int GetHashCode()
		{
			// Keeps the low 32 bits of the index, so index 4294967297 hashes the same as index 1;
			// this stays consistent with equality, which compares index only.
			return (int)(this.Index & uint.MaxValue);
		}

		#endregion

		#region Func: Public
		/// <summary>
		/// Compares this object with another for equality based on the index.
		/// </summary>
		/// <param name="location">The other location to compare.</param>
		/// <returns><c>true</c> if the two locations have the same index; otherwise, <c>false</c>.</returns>
		public bool Equals(Location location)
		{
			// Line and column are ignored, so locations with the same index but different lines
			// are equal.
			return ((location.Index == this.Index));
		}

		#endregion
	}
}

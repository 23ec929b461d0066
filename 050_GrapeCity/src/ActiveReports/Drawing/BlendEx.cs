namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// BlendEx
	/// </summary>
	public sealed class BlendEx
	{
		/// <summary>
		/// BlendEx
		/// </summary>
		public float[] Factors
		{
			get => this._factors;
			set
			{
				// The setters copy the incoming array, so later changes to the caller's array do
				// not reach this blend. A null value throws.
				this._factors = new float[value.Length];
				value.CopyTo(this._factors, 0);
			}
		}

		/// <summary>
		/// BlendEx
		/// </summary>
		public float[] Positions
		{
			get => this._positions;
			set
			{
				this._positions = new float[value.Length];
				value.CopyTo(this._positions, 0);
			}
		}

		private float[] _factors;
		private float[] _positions;

		/// <summary>
		/// Initializes a new instance of <see cref="BlendEx"/> class.
		/// </summary>
		public BlendEx() : this(0)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="BlendEx"/> class.
		/// </summary>
		/// <param name="count">Array length.</param>
		public BlendEx(int count)
		{
			// Factors and positions start with the same length, but the setters can later make
			// them differ.
			this._factors = new float[count];
			this._positions = new float[count];
		}
	}
}

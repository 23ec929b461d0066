namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Encapsulates Factors and Positions for manipulating gradients.
	/// </summary>
	public sealed class BlendEx
	{
		/// <summary>
		/// An array of float that specify the blend factors for a gradient brush.
		/// </summary>
		private float[] _factors;

		/// <summary>
		/// An array of float values that specify blend positions. The array specifies how far along the gradient vector each 
		/// factor is positioned
		/// </summary>
		private float[] _positions;

		/// <summary>
		/// Gets or sets an array of float that specify the blend factors for a gradient brush
		/// </summary>
		/// <value>An array of float that specify the blend factors for a gradient brush.</value>
		public float[] Factors
		{
			// The getter returns the stored array itself, so callers who change it change this
			// blend.
			get { return _factors; }
			set
			{
				// The setter copies the value, so later changes to the caller's array do not
				// affect the blend. A null value throws NullReferenceException.
				_factors = new float[value.Length];
				value.CopyTo(_factors, 0);
			}
		}

		/// <summary>
		/// Gets or sets an array of float values that specify blend positions.
		/// </summary>
		/// <value> An array of float values that specify blend positions. The array specifies how far along the gradient vector each 
		/// factor is positioned</value>
		public float[] Positions
		{
			get { return _positions; }
			set
			{
				_positions = new float[value.Length];
				value.CopyTo(_positions, 0);
			}
		}

		/// <summary>
		/// Initializes a new instance of the BlendEx class
		/// </summary>
		public BlendEx()
			: this(0)
		{
		}

		/// <summary>
		/// Creates a new instance of the BlendEx class with the given number of elements
		/// </summary>
		/// <param name="count">Number of elements in Factors and Positions arrays</param>
		public BlendEx(int count)
		{
			// Both arrays start with the same length filled with zeros. The setters do not keep
			// the two lengths in step.
			_factors = new float[count];
			_positions = new float[count];
		}
	}
}

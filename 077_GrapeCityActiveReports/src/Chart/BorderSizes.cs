namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Sizes for all four borders
	/// </summary>
	public sealed class BorderSizes
	{
		float left;
		float right;
		float top;
		float bottom;

		/// <summary>
		/// Creates BorderSizes object with all sides equal to 0
		/// </summary>
		public BorderSizes()
		{
		}

		/// <summary>
		/// Creates BorderSizes object with given size
		/// </summary>
		/// <param name="left">Left border size</param>
		/// <param name="right">Right border size</param>
		/// <param name="top">Top border size</param>
		/// <param name="bottom">Bottom border size</param>
		public BorderSizes(float left, float right, float top, float bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		/// <summary>
		/// Left border size
		/// </summary>
		public float Left
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
			}
		}

		/// <summary>
		/// Right border size
		/// </summary>
		public float Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
			}
		}

		/// <summary>
		/// Top border size
		/// </summary>
		public float Top
		{
			get
			{
				return top;
			}
			set
			{
				top = value;
			}
		}

		/// <summary>
		/// Bottom border size
		/// </summary>
		public float Bottom
		{
			get
			{
				return bottom;
			}
			set
			{
				bottom = value;
			}
		}

		/// <summary>
		/// Converts current object to CoreChartBorderSizes structure
		/// </summary>
		internal Internal.Margins2 GetCoreBorderSizes()
		{
			return new GrapeCity.ActiveReports.Chart.Internal.Margins2
			{ Bottom = this.Bottom, Left = this.Left, Right = this.Right, Top = this.Top };

		}

	}
}

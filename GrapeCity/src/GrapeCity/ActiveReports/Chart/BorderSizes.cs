using System.Linq;
using GrapeCity.ActiveReports.Chart.Internal;
namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents offsets from the left, right, top, and bottom of the control's client area.
	/// </summary>
	public sealed class BorderSizes
	{
		/// <summary>
		/// Offsets default to zero when the parameterless constructor is used.
		/// </summary>
		private float _left;
		private float _right;
		private float _top;
		private float _bottom;
		/// <summary>
		/// Initializes a new instance of the <see cref="BorderSizes"/> class.
		/// </summary>
		public BorderSizes()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="BorderSizes"/> class.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <param name="top">The top.</param>
		/// <param name="bottom">The bottom.</param>
		public BorderSizes(float left, float right, float top, float bottom)
		{
			_left = left;
			_right = right;
			_top = top;
			_bottom = bottom;
		}

		/// <summary>
		/// Gets or sets the left.
		/// </summary>
		/// <value>
		/// The left.
		/// </value>
		public float Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
			}
		}

		/// <summary>
		/// Gets or sets the right.
		/// </summary>
		/// <value>
		/// The right.
		/// </value>
		public float Right
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
			}
		}

		/// <summary>
		/// Gets or sets the top.
		/// </summary>
		/// <value>
		/// The top.
		/// </value>
		public float Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
			}
		}

		/// <summary>
		/// Gets or sets the bottom.
		/// </summary>
		/// <value>
		/// The bottom.
		/// </value>
		public float Bottom
		{
			get
			{
				return _bottom;
			}
			set
			{
				_bottom = value;
			}
		}

		/// <summary>
		/// Converts these offsets into the engine's inset type; a new instance is built on every
		/// call, so later changes here do not reach an earlier result.
		/// </summary>
		internal PlotInsets ToEngineBorder()
		{
			// The engine insets are filled with each side mapped straight across.
			return new PlotInsets { Bottom = Bottom, Left = Left, Top = Top, Right = Right };
		}
	}
}

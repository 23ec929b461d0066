/*
 * Four float margins with a settable property per side; ConvertFromBorderMargins copies each side
 * of a BorderMargins, and SetAll gives every side one value.
 */
using System.Globalization;
using static GrapeCity.ActiveReports.Border;
namespace GrapeCity.ActiveReports.Win.Internal
{
	using BorderMargins = GrapeCity.ActiveReports.Border.BorderMargins;
	internal class Margins2
	{
		/// <summary>
		/// Each side starts at -0.001, slightly below zero, until a setter, SetAll or
		/// ConvertFromBorderMargins assigns it.
		/// </summary>
		private float top = -0.001f;

		private float bottom = -0.001f;

		private float left = -0.001f;

		private float right = -0.001f;

		internal float Top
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

		internal float Left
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

		internal float Bottom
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

		internal float Right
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
		/// InvariantCulture keeps the decimal point as '.' whatever the current thread culture is.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Top: {0} Left: {1} Bottom: {2} Right: {3}", Top, Left, Bottom, Right);
		}

		internal void ConvertFromBorderMargins(BorderMargins margins)
		{
			Top = margins.Top;
			Left = margins.Left;
			Bottom = margins.Bottom;
			Right = margins.Right;
		}

		internal void SetAll(float v)
		{
			Top = v;
			Left = v;
			Bottom = v;
			Right = v;
		}
	}
}

namespace GrapeCity.ActiveReports.Controls
{
	/// <summary>
	/// The corner radii of a rounded rectangle: a Default radius and, for each corner, its own radius
	/// or null to use Default (written from its callers: CrossSectionBox, Shape, the cross-section
	/// box's line pieces, their converters in CornerSizeConvertors and the designer's rounding
	/// editor).
	/// </summary>
	public struct CornersRadius
	{
		public CornersRadius(float? defaultRadius)
			: this()
		{
			Default = defaultRadius;
		}

		public CornersRadius(float defaultRadius, float? topLeft, float? topRight, float? bottomLeft, float? bottomRight)
			: this(defaultRadius)
		{
			TopLeft = topLeft;
			TopRight = topRight;
			BottomLeft = bottomLeft;
			BottomRight = bottomRight;
		}

		public float? Default { get; set; }

		public float? TopLeft { get; set; }

		public float? TopRight { get; set; }

		public float? BottomLeft { get; set; }

		public float? BottomRight { get; set; }

		/// <summary>
		/// Whether every radius that is set lies within min and max (inclusive).
		/// </summary>
		internal bool IsInRange(float min, float max)
		{
			foreach (var r in new[] { Default, TopLeft, TopRight, BottomLeft, BottomRight })
				if (r.HasValue && (r.Value < min || r.Value > max))
					return false;
			return true;
		}
	}
}

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	///<summary>
	/// The SnapResult struct stores the X and Y snap points created when the SnapManager performs snapping.
	/// SnapResult members are expressed in the global coordinate system.
	///</summary>
	internal struct SnapResult
	{
		/// <summary>
		/// Each snap point comes paired with the float stored next to it. The constructor's
		/// argument order decides which value lands in which field.
		/// </summary>
		public readonly SnapPoint2 HorizontalSnapPoint;
		public readonly float HorizontalDelta;
		public readonly SnapPoint2 VerticalSnapPoint;
		public readonly float VerticalDelta;

		internal SnapResult( SnapPoint2 horizontalPoint, float verticalDelta, SnapPoint2 verticalHorizontalPoint, float horizontalDelta )
		{
			HorizontalSnapPoint = horizontalPoint;
			HorizontalDelta = verticalDelta;
			VerticalSnapPoint = verticalHorizontalPoint;
			VerticalDelta = horizontalDelta;
		}
	}
}

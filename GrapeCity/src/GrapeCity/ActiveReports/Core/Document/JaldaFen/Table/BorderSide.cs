namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	/// <summary>
	/// The side indices of a <see cref="GrapeCity.ActiveReports.Border"/> (its PenStyle and ColorOfEdges order: top, left,
	/// right, bottom), as the table's border lines name them.
	/// </summary>
	internal static class BorderSide
	{
		public const int Top = 0;
		public const int Left = 1;
		public const int Right = 2;
		public const int Bottom = 3;
	}
}

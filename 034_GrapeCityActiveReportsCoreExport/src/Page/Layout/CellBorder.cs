namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	/// <summary>
	/// One side of a cell's border: width in eighths of a point, colour and style, as Word writes them.
	/// </summary>
	internal struct CellBorder
	{
		public CellBorder(int width, string borderColor, string borderStyle)
		{
			Width = width;
			BorderColor = borderColor;
			BorderStyle = borderStyle;
		}

		public readonly int Width;

		public readonly string BorderColor;

		public readonly string BorderStyle;
	}
}

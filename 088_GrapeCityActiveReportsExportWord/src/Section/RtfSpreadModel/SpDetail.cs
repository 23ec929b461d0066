namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// A shape's drawing properties, written as {\sp{\sn name}{\sv value}} pairs; -1 leaves a property out.
	/// Colours are 0x00BBGGRR, line widths in EMU.
	/// </summary>
	internal struct SpDetail
	{
		public int shapeType;
		public int fillColor;
		public int fFilled;
		public int fFlipH;
		public int fFlipV;
		public int fRecolorFillAsPicture;
		public int fUseShapeAnchor;
		public int fLayoutInCell;
		public int lineColor;
		public int lineWidth;
		public int fLine;
		public int rotation;
		public int lineDashing;
	}
}

/*
 * An immutable line shape whose color, dashing, cap, width, flip and compound style are fixed at
 * construction. The integer arguments are cast straight to the ShapeLineDashing, ShapeLineCap and
 * Compound enums, and casts do not check that the value is in range. Clone copies the shape type
 * and the line settings but not ShapeId.
 */
using GrapeCity.SharpCells.Implementation;
using Cells = GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class LineShape : DrawingShape
	{
		private readonly int colorIndex;
		private readonly ShapeLineDashing lineDashing;
		private readonly ShapeLineCap lineCap;
		private readonly float lineWidth;
		private readonly bool flip;
		public readonly Compound Compound;

		public LineShape(int colorIndex, int lineStyle, int lineCap, float lineWidth, bool flip, int compound)
		{
			ShapeType = Cells.ShapeType.Line;
			this.colorIndex = colorIndex;
			lineDashing = (ShapeLineDashing)lineStyle;
			this.lineCap = (ShapeLineCap)lineCap;
			this.lineWidth = lineWidth;
			this.flip = flip;
			Compound = (Compound)compound;
		}

		private LineShape(LineShape that)
		{
			ShapeType = that.ShapeType;
			colorIndex = that.ColorIndex;
			lineDashing = that.LineDashing;
			lineCap = that.LineCap;
			lineWidth = that.LineWidth;
			flip = that.Flip;
			Compound = that.Compound;
		}

		public int ColorIndex => colorIndex;

	    public ShapeLineDashing LineDashing => lineDashing;

	    public ShapeLineCap LineCap => lineCap;

	    public float LineWidth => lineWidth;

	    public bool Flip => flip;

	    public override object Clone()
		{
			return new LineShape(this);
		}
	}
}

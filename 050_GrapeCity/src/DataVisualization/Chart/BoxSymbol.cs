/*
 * Draws a rectangle symbol described by a center point and a size. The base class applies the
 * style first, and the rectangle is then drawn with the symbol's matrix.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class BoxSymbol : Symbol, IBoxSymbol
	{
		#region fields

		IRectangleShape _box;
		#endregion

		#region public

		public IRectangleShape box
		{
			get { return _box; }
			private set { _box = value; }
		}

		public BoxSymbol(IRectangleShape box, IStyle style, IMatrix matrix, IRectangle rectangle) : base(style, matrix, rectangle)
		{
			this.box = box;
		}

		public override void render(IRender render, IRenderContext context)
		{
			// The base style call and the draw both run between beginTransform and
			// restoreTransform, so the two calls must stay paired.
			render.beginTransform();
			base.render(render, context);
			// Converts the center to the top-left corner. For example, center (10,10) with size
			// 4×6 gives x=8, y=7, width 4, height 6.
			render.drawRect(box.center.x - box.size.width / 2, box.center.y - box.size.height / 2, box.size.width, box.size.height, null, matrix);
			render.restoreTransform();
		}

		#endregion //public
	}
}

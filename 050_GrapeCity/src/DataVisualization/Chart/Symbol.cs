/*
 * Base for chart symbols. It holds a style, a replaceable matrix and an optional rectangle. Render
 * applies the style for subclasses to draw over, and hit testing uses only the stored rectangle,
 * not the drawn shape.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class Symbol : ISymbol
	{
		#region fields

		private IStyle _style;
		private IMatrix _matrix;
		/// <summary>
		/// Hit-test bounds given at construction. They may be null and cannot be reassigned
		/// afterwards.
		/// </summary>
		protected readonly IRectangle _rectangle;
		#endregion

		#region public

		public IStyle style
		{
			get { return _style; }
			private set { _style = value; }
		}

		public IMatrix matrix
		{
			get { return _matrix; }
			set { _matrix = value; }
		}

		public Symbol(IStyle style, IMatrix matrix, IRectangle rectangle)
		{
			this.style = style;
			this.matrix = matrix;
			this._rectangle = rectangle;
		}

		public virtual void render(IRender render, IRenderContext context)
		{
			_StyleUtility._applyStyle(render, style);
		}

		/// <summary>
		/// A symbol built with a null rectangle never reports a hit.
		/// </summary>
		public virtual bool contains(IPoint point)
		{
			if (this._rectangle != null)
			{
				return _rectangle.contains(point);
			}

			return false;
		}

		#endregion //public
	}
}

/*
 * Draws a plus-shaped symbol from two separate line shapes within one transform scope. After the
 * base render step, each line is drawn through the symbol matrix from its first two points. A line
 * with fewer than two points is skipped, and any points after the second are ignored. The
 * transform is restored at the end.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class PlusSymbol : Symbol, IPlusSymbol
	{
        private IPolylineShape _plusLine1;
        public IPolylineShape plusLine1
        {
            get
            {
                return _plusLine1;
            }
            private set
            {
                _plusLine1 = value;
            }
        }

        private IPolylineShape _plusLine2;
        public IPolylineShape plusLine2
        {
            get
            {
                return _plusLine2;
            }
            private set
            {
                _plusLine2 = value;
            }
        }

        public PlusSymbol(IPolylineShape line1, IPolylineShape line2, IStyle style, IMatrix matrix, IRectangle rectangle)
			: base(style, matrix, rectangle)
		{
			plusLine1 = line1;
			plusLine2 = line2;
		}

		public override void render(IRender render, IRenderContext context)
		{
			render.beginTransform();
			base.render(render, context);

			// Skipping short lines avoids indexing points that do not exist, while the other
			// stroke is still drawn.
			if(plusLine1.points.Count >= 2)
			{
				IPoint lp0 = ArrayExtension.get<IPoint>(plusLine1.points, 0);
				IPoint lp1 = ArrayExtension.get<IPoint>(plusLine1.points, 1);
				render.drawLine(lp0.x, lp0.y, lp1.x, lp1.y, null, matrix);
			}

			if(plusLine2.points.Count >= 2)
			{
				IPoint sp0 = ArrayExtension.get<IPoint>(plusLine2.points, 0);
				IPoint sp1 = ArrayExtension.get<IPoint>(plusLine2.points, 1);
				render.drawLine(sp0.x, sp0.y, sp1.x, sp1.y, null, matrix);
			}

			render.restoreTransform();
		}
	}
}

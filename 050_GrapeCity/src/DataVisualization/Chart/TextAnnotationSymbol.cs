/*
 * Describes a small triangular marker for a text annotation and draws it into a given rectangle.
 * Setting the symbol option stores a copy and refreshes the shared size object from the option's
 * width and height. Rendering draws only the two supported shapes. The inverted triangle reuses
 * the upright drawing inside a group rotated half a turn about the rectangle centre.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class TextAnnotationSymbol
    {
        /// <summary>
        /// Shape names that _render handles; any other shape makes _available false, so nothing is
        /// drawn.
        /// </summary>
        private readonly List<string> _availableShape = new List<string> { "Triangle", "Inverted Triangle", };
        public bool _available()
        {
            return ArrayExtension.indexOf(this._availableShape, this.symbol.shape) >= 0;
        }

        /// <summary>
        /// This one object lasts for the symbol's whole life. The symbol setter overwrites its
        /// width and height rather than replacing it, so callers holding size see later changes.
        /// </summary>
        private readonly ISize _size = new Size(15, 15);
        public ISize size
        {
            get { return this._size; }
        }

        private ITextPlotTextSymbolOption _option;
        public ITextPlotTextSymbolOption symbol
        {
            get { return this._option; }
            set
            {
                // A null option is replaced by a default option, so that symbol is not left null
                // for later reads of symbol.shape.
                this._option = value != null ? _TextPlotTextSymbolOptionCloneMarker._textPlotTextSymbolOptionCloneMarker._cloneOf(value) : new _TextPlotTextSymbolOption(null, false);
                var width = this._option.width;
                var height = this._option.height;
                this._size.width = this._getNumber(width);
                this._size.height = this._getNumber(height);
            }
        }
        /// <summary>
        /// Falls back to 15 for a missing, NaN or negative value. Zero is kept, so a width of 0
        /// stays 0 and -3 becomes 15.
        /// </summary>
        private double _getNumber(double? value)
        {
            if (value != null && Functions.isNaN(value) == false && value >= 0)
            {
                return (double)value;
            }
            return 15;
        }

        public TextAnnotationSymbol(ITextPlotTextSymbolOption option = null)
        {
            this.symbol = option;
        }

        public void _render(IRender render, IRectangle symbolRect, IStyle style)
        {
            if (!this._available())
            {
                return;
            }

            switch (this.symbol.shape)
            {
                case "Triangle":
                    {
                        this._drawTriangle(render, symbolRect, style);
                        break;
                    }
                default:
                    break;
            }

            if (this.symbol.shape == "Inverted Triangle")
            {
                var matrix = new Matrix(null);
                matrix.rotate(Math.PI, symbolRect.center);
                render.drawGroup(null, null, matrix, groupRender => this._drawTriangle(groupRender, symbolRect, style));
            }
        }

        private void _drawTriangle(IRender render, IRectangle rect, IStyle style)
        {
            // For a rectangle from (0,0) to (15,15), the points are (7.5,0), (0,15) and (15,15):
            // the apex is at the top centre and the base runs along the bottom edge.
            var x = new List<double> { rect.center.x, rect.left, rect.right };
            var y = new List<double> { rect.top, rect.bottom, rect.bottom };
            render.beginTransform();
            _StyleUtility._applyStyle(render, style);
            render.drawPolygon(x, y, null, null);
            render.restoreTransform();
        }
    }
}

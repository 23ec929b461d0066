/*
 * Merges style settings from a source option into a destination, copying only the properties the
 * source sets, so values the source leaves null keep the destination's current values.
 * Destinations that implement the internal interfaces are routed to the _mergeToInternal methods,
 * which write through _set methods instead of property setters. Selection-style merges reuse the
 * data-point merge for the shared properties and then copy adorners. Every merge returns without
 * change when either argument is null.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _DataPointStyleOptionExtension {
        #region Merge

        public static void _mergeDataPointStyleOption(Options.IDataPointStyleOption dst, Options.IDataPointStyleOption src) {
            // Each nullable double is read once into d, so the null test and the assignment use
            // the same value.
            double? d;
            if (dst == null) {
                return;
            }
            if (src == null) {
                return;
            }

            // Internal destinations are diverted before any public setter runs, so they receive
            // values only through their _set methods.
            if (dst is Options.IInternalDataPointStyleOption) {
                _mergeToInternalDataPointStyleOption((Options.IInternalDataPointStyleOption)dst, src);
                return;
            }

            // A property is copied only when the source value is non-null; for example, a null
            // src.opacity with dst.opacity 0.5 leaves 0.5. A merge therefore never clears a
            // destination property.
            if ((d = src.opacity) != null)
                dst.opacity = d;
            if (src.fill != null)
                dst.fill = src.fill;
            if (src.backgroundColor != null)
                dst.backgroundColor = src.backgroundColor;
            if ((d = src.strokeOpacity) != null)
                dst.strokeOpacity = d;
            if (src.strokeWidth != null)
                dst.strokeWidth = src.strokeWidth;
            if (src.stroke != null)
                dst.stroke = src.stroke;
            if (src.strokeDasharray != null)
                dst.strokeDasharray = src.strokeDasharray;
            // On this path the border radius is assigned directly, even when it is empty; the
            // internal path filters empty values and clones non-empty ones.
            if (src.borderRadius != null)
                dst.borderRadius = src.borderRadius;
            if ((d = src.symbolOpacity) != null)
                dst.symbolOpacity = d;
            if ((d = src.symbolStrokeOpacity) != null)
                dst.symbolStrokeOpacity = d;
            if ((d = src.symbolSize) != null)
                dst.symbolSize = d;
            if (src.symbolShape != null)
                dst.symbolShape = src.symbolShape;
            if (src.symbolFill != null)
                dst.symbolFill = src.symbolFill;
            if ((d = src.symbolStrokeWidth) != null)
                dst.symbolStrokeWidth = d;
            if (src.symbolStroke != null)
                dst.symbolStroke = src.symbolStroke;
            if (src.symbolStrokeDasharray != null)
                dst.symbolStrokeDasharray = src.symbolStrokeDasharray;
        }

        public static void _mergeSelectionStyleOption(Options.ISelectionStyleOption dst, Options.ISelectionStyleOption src) {
            if (dst == null) {
                return;
            }
            if (src == null) {
                return;
            }

            var dataPointStyleSrc = (Options.IDataPointStyleOption)src;

            // Internal selection destinations take the internal merge, which also sets adorners
            // through a _set method.
            if (dst is Options.IInternalSelectionStyleOption internalDst) {
                _mergeToInternalSelectionStyleOption(internalDst, src);
                return;
            }

            // The properties shared with data-point styles are merged first, by the same non-null
            // rule.
            _mergeDataPointStyleOption(dst, dataPointStyleSrc);
            // Unlike the other properties, adorners are copied without a null check, so a null
            // src.adorners replaces whatever dst held.
            dst.adorners = src.adorners;
        }

        public static void _mergeToInternalDataPointStyleOption(Options.IInternalDataPointStyleOption dst,
            Options.IDataPointStyleOption src) {
            double? d;
            if (dst == null) {
                return;
            }
            if (src == null) {
                return;
            }
            if ((d = src.opacity) != null)
                dst._setOpacity(d);
            if (src.fill != null)
                dst._setFill(src.fill);
            if (src.backgroundColor != null)
                dst._setBackgroundColor(src.backgroundColor);
            if ((d = src.strokeOpacity) != null)
                dst._setStrokeOpacity(d);
            if (src.strokeWidth != null)
                dst._setStrokeWidth(src.strokeWidth);
            if (src.stroke != null)
                dst._setStroke(src.stroke);
            if (src.strokeDasharray != null)
                dst._setStrokeDasharray(src.strokeDasharray);
            // The border radius is copied only when it is non-null and not empty by
            // _BorderRadiusExtension._isEmpty. The destination gets a clone of it, while the other
            // values are handed to their setters directly.
            if (src.borderRadius != null && !_BorderRadiusExtension._isEmpty(src.borderRadius))
                dst._setBorderRadius(_BorderRadiusOptionCloneMaker._borderRadiusOptionCloneMaker
                    ._cloneOf(src.borderRadius));
            if ((d = src.symbolOpacity) != null)
                dst._setSymbolOpacity(d);
            if ((d = src.symbolStrokeOpacity) != null)
                dst._setSymbolStrokeOpacity(d);
            if ((d = src.symbolSize) != null)
                dst._setSymbolSize(d);
            if (src.symbolShape != null)
                dst._setSymbolShape(src.symbolShape);
            if (src.symbolFill != null)
                dst._setSymbolFill(src.symbolFill);
            if ((d = src.symbolStrokeWidth) != null)
                dst._setSymbolStrokeWidth(d);
            if (src.symbolStroke != null)
                dst._setSymbolStroke(src.symbolStroke);
            if (src.symbolStrokeDasharray != null)
                dst._setSymbolStrokeDasharray(src.symbolStrokeDasharray);
        }

        public static void _mergeToInternalSelectionStyleOption(Options.IInternalSelectionStyleOption dst,
            Options.ISelectionStyleOption src) {
            if (dst == null) {
                return;
            }
            if (src == null) {
                return;
            }

            var dataPointStyleSrc = (Options.IDataPointStyleOption)src;

            // The destination is passed as an internal data-point style, so the shared properties
            // are written through the _set methods.
            _mergeToInternalDataPointStyleOption(dst, dataPointStyleSrc);

            // Adorners are set without a null check, so a null source value is passed on too.
            dst._setAdorners(src.adorners);
        }

        #endregion
    }
}

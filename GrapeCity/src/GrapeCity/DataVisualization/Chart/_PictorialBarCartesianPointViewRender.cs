/*
 * Draws one bar of a cartesian bar plot with pictures. It looks up a named symbol shape among the
 * plot's symbol providers and either stretches one symbol over the bar or tiles copies of it along
 * the bar. _render checks the view type and gathers the bar rectangle, axis swap, reversal and
 * sign, then opens a drawing group over the bar rectangle and calls draw inside it. draw sizes
 * each symbol through _getSymbolSize and _getSymbolHeight, which fall back to the bar's bounds,
 * and turns it through _getSymbolRotate. The options are read once in the constructor and stay
 * fixed afterwards.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _PictorialBarCartesianPointViewRender : GrapeCity.DataVisualization.Chart.IViewRender, GrapeCity.DataVisualization.Chart.IQueryInterface
    {
        private readonly string symbolShape;
        /// <summary>
        /// Up to two size specs: index 0 sets the symbol width and index 1 sets the height. A list
        /// with a single entry sets both.
        /// </summary>
        private readonly System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IValueOption> symbolSize;
        /// <summary>
        /// When true, copies of the symbol are tiled along the bar instead of one symbol covering
        /// it. It also decides which side of the bar the default size is taken from.
        /// </summary>
        private readonly bool symbolRepeat;
        /// <summary>
        /// Gap added between tiled copies. It is read only when symbolRepeat is set, and null
        /// counts as 0.
        /// </summary>
        private readonly System.Nullable<double> symbolMargin;
        /// <summary>
        /// Base rotation handed to every symbol. Null counts as 0, and 180 is added for reversed
        /// bars when the axes are not swapped.
        /// </summary>
        private readonly System.Nullable<double> symbolRotate;

        public _PictorialBarCartesianPointViewRender(GrapeCity.DataVisualization.Options.IPictorialBarPluginArgumentsOption option)
        {
            // A null option leaves every setting empty. The symbol lookup then receives a null
            // shape name, and draw uses the bar bounds as the size with no tiling.
            if (option != null)
            {
                symbolShape = option.symbolShape;
                symbolSize = option.symbolSize;
                symbolRepeat = option.symbolRepeat;
                symbolMargin = option.symbolMargin;
                symbolRotate = option.symbolRotate;
            }
            else
            {
                symbolShape = null;
                symbolSize = null;
                symbolRepeat = false;
                symbolMargin = default(System.Nullable<double>);
                symbolRotate = default(System.Nullable<double>);
            }
        }

        #region IViewRender

        public void _render(GrapeCity.DataVisualization.Chart.IView view, GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRenderContext context)
        {
            // Only bar point views supply the rectangle, sign and reversal used below, so any
            // other view is left undrawn.
            if (!((object)view is GrapeCity.DataVisualization.Chart.IBarXyCartesianPointView))
            {
                return;
            }

            /* var */
            GrapeCity.DataVisualization.Chart.IBarXyCartesianPointView barXYCartesianPointView = (object)view as GrapeCity.DataVisualization.Chart.IBarXyCartesianPointView;

            /* var */
            GrapeCity.DataVisualization.Chart.IRectangle rectangle = barXYCartesianPointView._rectangle();

            /* var */
            GrapeCity.DataVisualization.Chart.ICartesianPlotDefinition cartesianPlotDefinition = ((object)barXYCartesianPointView._getPlotView() as GrapeCity.DataVisualization.Chart.IBarCartesianPlotView)._getCartesianPlotDefinition();

            /* var */
            System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISymbolDefinitionProvider> symbolDefinitionProviderList = cartesianPlotDefinition._getSymbolDefinitionProviderList();

            /* var */
            GrapeCity.DataVisualization.Chart.ISymbolDefinition symbolDefinition = GrapeCity.DataVisualization.Chart.SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithName(symbolDefinitionProviderList, this.symbolShape);
            // A shape name that matches no provider yields no definition, and the bar is then not
            // drawn at all.
            if (symbolDefinition == null)
            {
                return;
            }

            /* var */
            bool swapAxes = cartesianPlotDefinition._plotConfigOption.swapAxes;

            /* var */
            bool reversed = barXYCartesianPointView._reversed();

            /* var */
            bool positive = barXYCartesianPointView._isPositive();

            /* var */
            GrapeCity.DataVisualization.Chart.IRegion region = GrapeCity.DataVisualization.Chart.RegionBuilder.defaultRegionBuilder.buildRectangleRegion(new System.Nullable<double>(rectangle.left), new System.Nullable<double>(rectangle.top), new System.Nullable<double>(rectangle.width), new System.Nullable<double>(rectangle.height));
            // draw runs inside the group opened over the bar rectangle and draws with the render
            // passed to the callback, not the outer one. The axis and direction flags are captured
            // first, so the callback needs nothing more from the view.
            render.drawGroup(null, region, null, delegate(GrapeCity.DataVisualization.Chart.IRender groupRender) { this.draw(groupRender, context, symbolDefinition, rectangle, swapAxes, reversed, positive); });
        }

        /// <summary>
        /// Resolves rotation and symbol size first, then either tiles copies along the bar's long
        /// axis or places a single symbol. Every symbol is created with Stretch layout into its own
        /// cell rectangle and rendered at once.
        /// </summary>
        private void draw(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRenderContext context, GrapeCity.DataVisualization.Chart.ISymbolDefinition symbolDefinition, GrapeCity.DataVisualization.Chart.IRectangle rect, bool swapAxes, bool reversed, bool positive)
        {
            /* var */
            double symbolRotate = this._getSymbolRotate(this.symbolRotate, swapAxes, reversed);
            /* var */
            double symbolWidth = this._getSymbolSize(this.symbolSize, rect, swapAxes, this.symbolRepeat);
            /* var */
            double symbolHeight = this._getSymbolHeight(this.symbolSize, rect, swapAxes, this.symbolRepeat);
            /* var */
            double sum;
            if (this.symbolRepeat)
            {
                if (this.symbolMargin.HasValue)
                {
                    // The margin applies only between copies, never before the first one.
                    sum = (double)this.symbolMargin;
                }
                else
                {
                    sum = 0;
                }

                // Tiling needs a symbol at least one unit on each side. A smaller size, such as a
                // 0 pixel size or a negative size clamped to 0, draws nothing, which avoids a huge
                // or infinite copy count.
                if (symbolWidth < 1)
                {
                    return;
                }

                if (symbolHeight < 1)
                {
                    return;
                }

                if (swapAxes)
                {
                    /* var */
                    double symbolCount = GrapeCity.DataVisualization.TypeScript.Math.ceil(new System.Nullable<double>(symbolWidth + sum > 0 ? rect.width / (symbolWidth + sum) : rect.width / symbolWidth));

                    for (double index = 0; index < symbolCount; index++)
                    {
                        // The copies start at the left edge when reversed and positive differ, and
                        // at the right edge otherwise.
                        if (reversed != positive)
                        {
                            /* var */
                            double x = rect.left + index * symbolWidth + index * sum;
                            /* var */
                            double y = rect.center.y - symbolHeight / 2;
                            /* var */
                            GrapeCity.DataVisualization.Chart.Rect clientRect = new GrapeCity.DataVisualization.Chart.Rect(x, y, symbolWidth, symbolHeight);
                            /* var */
                            GrapeCity.DataVisualization.Chart.ISymbol symbol = symbolDefinition.createSymbol(clientRect, render, new System.Nullable<double>(symbolRotate), new System.Nullable<GrapeCity.DataVisualization.Chart.SymbolLayout>(GrapeCity.DataVisualization.Chart.SymbolLayout.Stretch));
                            // A symbol that cannot be built for this cell skips only this copy,
                            // and the remaining copies are still drawn.
                            if (symbol == null)
                            {
                                continue;
                            }

                            symbol.render(render, context);
                        }
                        else
                        {
                            /* var */
                            double x = rect.right - (index + 1) * symbolWidth - index * sum;
                            /* var */
                            double y = rect.center.y - symbolHeight / 2;
                            /* var */
                            GrapeCity.DataVisualization.Chart.Rect clientRect = new GrapeCity.DataVisualization.Chart.Rect(x, y, symbolWidth, symbolHeight);
                            /* var */
                            GrapeCity.DataVisualization.Chart.ISymbol symbol = symbolDefinition.createSymbol(clientRect, render, new System.Nullable<double>(symbolRotate), new System.Nullable<GrapeCity.DataVisualization.Chart.SymbolLayout>(GrapeCity.DataVisualization.Chart.SymbolLayout.Stretch));
                            if (symbol == null)
                            {
                                continue;
                            }

                            symbol.render(render, context);
                        }
                    }
                }
                else
                {
                    /* var */
                    double symbolCount = GrapeCity.DataVisualization.TypeScript.Math.ceil(new System.Nullable<double>(symbolHeight + sum > 0 ? rect.height / (symbolHeight + sum) : rect.height / symbolHeight));

                    for (double index = 0; index < symbolCount; index++)
                    {
                        // The test here is the reverse of the swapped branch: the copies start at
                        // the top when reversed equals positive, and at the bottom otherwise.
                        if (reversed == positive)
                        {
                            /* var */
                            double x = rect.center.x - symbolWidth / 2;
                            /* var */
                            double y = rect.top + index * symbolHeight + index * sum;
                            /* var */
                            GrapeCity.DataVisualization.Chart.Rect clientRect = new GrapeCity.DataVisualization.Chart.Rect(x, y, symbolWidth, symbolHeight);
                            /* var */
                            GrapeCity.DataVisualization.Chart.ISymbol symbol = symbolDefinition.createSymbol(clientRect, render, new System.Nullable<double>(symbolRotate), new System.Nullable<GrapeCity.DataVisualization.Chart.SymbolLayout>(GrapeCity.DataVisualization.Chart.SymbolLayout.Stretch));
                            if (symbol == null)
                            {
                                continue;
                            }

                            symbol.render(render, context);
                        }
                        else
                        {
                            /* var */
                            double x = rect.center.x - symbolWidth / 2;
                            /* var */
                            double y = rect.bottom - (index + 1) * symbolHeight - index * sum;
                            /* var */
                            GrapeCity.DataVisualization.Chart.Rect clientRect = new GrapeCity.DataVisualization.Chart.Rect(x, y, symbolWidth, symbolHeight);
                            /* var */
                            GrapeCity.DataVisualization.Chart.ISymbol symbol = symbolDefinition.createSymbol(clientRect, render, new System.Nullable<double>(symbolRotate), new System.Nullable<GrapeCity.DataVisualization.Chart.SymbolLayout>(GrapeCity.DataVisualization.Chart.SymbolLayout.Stretch));
                            if (symbol == null)
                            {
                                continue;
                            }

                            symbol.render(render, context);
                        }
                    }
                }
            }
            else
            {
                /* var */
                double x;
                /* var */
                double y;

                // A single symbol sits against the left edge and is centred vertically when axes
                // are swapped. Otherwise it is centred horizontally and rests on the bottom edge.
                // With no symbolSize the symbol takes the bar's full width and height, so both
                // placements fill the rectangle.
                if (swapAxes)
                {
                    x = rect.left;

                    y = rect.center.y - symbolHeight / 2;
                }
                else
                {
                    x = rect.center.x - symbolWidth / 2;

                    y = rect.bottom - symbolHeight;
                }

                /* var */
                GrapeCity.DataVisualization.Chart.Rect clientRect = new GrapeCity.DataVisualization.Chart.Rect(x, y, symbolWidth, symbolHeight);
                /* var */
                GrapeCity.DataVisualization.Chart.ISymbol symbol = symbolDefinition.createSymbol(clientRect, render, new System.Nullable<double>(symbolRotate), new System.Nullable<GrapeCity.DataVisualization.Chart.SymbolLayout>(GrapeCity.DataVisualization.Chart.SymbolLayout.Stretch));
                if (symbol == null)
                {
                    // Nothing else is drawn here, so a missing symbol simply leaves the bar empty.
                    return;
                }

                symbol.render(render, context);
            }
        }

        /// <summary>
        /// Returns the symbol width. The default comes from _getBoundsLength, and the first size
        /// spec can replace it. Pixel takes the value as is, while Percentage multiplies the
        /// default by the value: a value of 0.5 on a 40-unit bar gives 20. Any other unit type
        /// keeps the default.
        /// </summary>
        private double _getSymbolSize(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IValueOption> symbolSize, GrapeCity.DataVisualization.Chart.IRectangle rect, bool swapAxes, bool repeat)
        {
            /* var */
            double size = this._getBoundsLength(rect, swapAxes, repeat);

            if (symbolSize != null)
            {
                if (symbolSize.Count > 0)
                {
                    /* var */
                    GrapeCity.DataVisualization.Options.IValueOption width = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Options.IValueOption>(symbolSize, 0);

                    if (width != null)
                    {
                        /* var */
                        GrapeCity.DataVisualization.Options.ValueOptionType widthUnit = width.type;

                        if (widthUnit == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                        {
                            size = width.value;
                        }
                        else if (widthUnit == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                        {
                            size = size * width.value;
                        }

                        // Negative results are clamped to 0, and in tiling mode draw then skips
                        // the bar. The clamp runs only when a non-null spec was found.
                        if (size < 0)
                        {
                            size = 0;
                        }
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Returns the symbol height in the same way as _getSymbolSize, but its default comes from
        /// _getBoundsHeight.
        /// </summary>
        private double _getSymbolHeight(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IValueOption> symbolSize, GrapeCity.DataVisualization.Chart.IRectangle rect, bool swapAxes, bool repeat)
        {
            /* var */
            double size = this._getBoundsHeight(rect, swapAxes, repeat);

            if (symbolSize != null)
            {
                // A second entry sets the height on its own. With only one entry, that entry is
                // applied to the height as well, so a single Pixel 24 gives a 24 by 24 symbol.
                if (symbolSize.Count > 1)
                {
                    /* var */
                    GrapeCity.DataVisualization.Options.IValueOption height = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Options.IValueOption>(symbolSize, 1);

                    if (height != null)
                    {
                        /* var */
                        GrapeCity.DataVisualization.Options.ValueOptionType heightUnit = height.type;

                        if (heightUnit == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                        {
                            size = height.value;
                        }
                        else if (heightUnit == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                        {
                            size = size * height.value;
                        }

                        if (size < 0)
                        {
                            size = 0;
                        }
                    }
                }
                else if (symbolSize.Count > 0)
                {
                    /* var */
                    GrapeCity.DataVisualization.Options.IValueOption width = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Options.IValueOption>(symbolSize, 0);

                    if (width != null)
                    {
                        /* var */
                        GrapeCity.DataVisualization.Options.ValueOptionType widthUnit = width.type;

                        if (widthUnit == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                        {
                            size = width.value;
                        }
                        else if (widthUnit == GrapeCity.DataVisualization.Options.ValueOptionType.Percentage)
                        {
                            size = size * width.value;
                        }

                        if (size < 0)
                        {
                            size = 0;
                        }
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Gives the default width base. A single symbol uses the bar's width. A tiled symbol uses
        /// the bar's thickness across its length: the height when axes are swapped and the width
        /// otherwise.
        /// </summary>
        private double _getBoundsLength(GrapeCity.DataVisualization.Chart.IRectangle rectangle, bool swapAxes, bool repeat)
        {
            if (!repeat)
            {
                return rectangle.width;
            }

            if (swapAxes)
            {
                return rectangle.height;
            }

            return rectangle.width;
        }

        /// <summary>
        /// Gives the default height base. A single symbol uses the bar's height. When tiling, it
        /// returns the same thickness as _getBoundsLength, so by default the tiled symbols come out
        /// square.
        /// </summary>
        private double _getBoundsHeight(GrapeCity.DataVisualization.Chart.IRectangle rectangle, bool swapAxes, bool repeat)
        {
            if (!repeat)
            {
                return rectangle.height;
            }

            if (swapAxes)
            {
                return rectangle.height;
            }

            return rectangle.width;
        }

        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name)
        {
            // Only the exact name "IViewRender" returns this object. Every other name, including
            // "IQueryInterface", returns null.
            if (name == "IViewRender")
            {
                return this;
            }
            return null;
        }

        private double _getSymbolRotate(System.Nullable<double> symbolRotate, bool swapAxes, bool reversed)
        {
            double symbolRotateValue;

            if (symbolRotate.HasValue)
            {
                symbolRotateValue = (double)symbolRotate;
            }
            else
            {
                symbolRotateValue = 0;
            }

            // Reversal flips the symbol by adding 180 only when axes are not swapped. With swapped
            // axes the configured rotation is kept whatever the direction. Example: a base of 30
            // on a reversed vertical bar becomes 210.
            if (!swapAxes)
            {
                if (reversed)
                {
                    symbolRotateValue = symbolRotateValue + 180;
                }
            }

            return symbolRotateValue;
        }

        #endregion
    }
}

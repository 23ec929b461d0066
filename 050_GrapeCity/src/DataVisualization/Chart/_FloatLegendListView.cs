/*
 * Lays out a group of legend views that floats inside a container. Its position comes from
 * fractional left/top offsets or from group alignment options. _layoutRectangle adds up the views'
 * sizes along the stacking axis into a bounding size, stores it with _updateRectangle, then calls
 * _fitToContainer. _fitToContainer first runs _layoutForWrapping to place a padded outer
 * rectangle, then stretches an axis to the container's far edge when the content fills the visible
 * space. _getVisibleSize shrinks the container by the same offsets and padding that placement
 * uses, so every step reads the one _legendsOption. The placed outer rectangle is kept in
 * outterRect and the container in _containerRectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    /// <summary>
    /// Defines <see cref="_FloatLegendListView"/> class
    /// </summary>
    public class _FloatLegendListView : _BaseLegendListView
    {
        //ILegendsOption
        private readonly Options.ILegendsOption _legendsOption;

        //Private Field _containerRect: IRectangle
        private IRectangle _containerRectangle;

        //Private Field _outerRect: IRectangle
        private IRectangle _outerRect;

        //Constructor
        /// <devdoc>
        //Constructor(legendLayerView: ILegendLayerView, legendViews: Array<ILegendView>, legendsOption: ILegendsOption)
        /// </devdoc>
        public _FloatLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews, Options.ILegendsOption legendsOption) : base(legendLayerView, legendViews)
        {
            // Its left and top are used as fractions of the container size, not pixels, so a left
            // of 0.25 starts the group a quarter of the way across.
            this._legendsOption = legendsOption;
        }

        //get outterRect(): IRectangle
        //set outterRect(value: IRectangle)
        public IRectangle outterRect
        {
            get
            {
                // Set by _layoutForWrapping and then changed in place by _fitToContainer; null
                // until the first layout.
                return this._outerRect;
            }
            set
            {
                this._outerRect = value;
            }
        }

        //Method _containerRect(): IRectangle
        public IRectangle _containerRect()
        {
            // Returns the cloned container rectangle saved at the start of _layoutRectangle; null
            // before the first layout.
            return this._containerRectangle;
        }

        /// <summary>
        /// The orientation is taken from the first legend view only, and an empty list counts as
        /// not vertical.
        /// </summary>
        protected override bool _isVertical()
        {
            if (_legendViews().Count > 0)
            {
                return _legendViews().get(0)._isVertical();
            }

            return false;
        }

        //Method _getVisibleSize(container: ISize): ISize
        protected override ISize _getVisibleSize(ISize container)
        {
            // Starts from a clone of the container and narrows each axis that has a fractional
            // offset, leaving room only from the offset to the far edge; for example, a width of
            // 800 with left 0.25 gives 800 * 0.75 = 600.
            var size = container.clone();
            var legendsOption = _legendsOption;
            var legendOptLeft = legendsOption.left;
            if (legendOptLeft != null)
            {
                size.width = container.width * (1 - (double)legendOptLeft.Value);
            }

            var legendOptTop = legendsOption.top;
            if (legendOptTop != null)
            {
                size.height = container.height * (1 - (double)legendOptTop.Value);
            }

            // Padding comes off after the offset reduction, so the 600 above with left and right
            // padding of 10 each leaves a visible width of 580.
            if (legendsOption.groupPadding != null)
            {
                size.width -= legendsOption.groupPadding.right.value + legendsOption.groupPadding.left.value;
                size.height -= legendsOption.groupPadding.top.value + legendsOption.groupPadding.bottom.value;
            }

            return size;
        }

        //Method _layoutRectangle(originalSizes: Array<ISize>, sizes: Array<ISize>, views: Array<ILegendView>, containerRect: IRectangle, allSpace: number): void
        protected override void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace)
        {
            // allSpace is the starting length, and each view's size along the stacking axis is
            // added to it.
            this._containerRectangle = containerRect.clone();
            var length = allSpace;
            var thickness = 0d;
            var count = views.Count;
            var i = 0;
            while ((i < count))
            {
                var view = views.get(i);
                var size = sizes.get(i);
                var margin = view._margin();
                // Vertical stacking adds heights to length and passes width plus horizontal
                // margins with thickness to Math.b; horizontal stacking does the reverse, so
                // margins reach thickness but never length.
                if (this._isVertical())
                {
                    length += size.height;
                    thickness = TypeScript.Math.b((size.width + margin.left + margin.right), thickness);
                }
                else
                {
                    length += size.width;
                    thickness = TypeScript.Math.b((size.height + margin.top + margin.bottom), thickness);
                }

                i++;
            }

            ISize finalSize;
            if (this._isVertical())
            {
                // When scrollable, a group max width is passed with the measured thickness to min;
                // without one, a fixed group width replaces the thickness outright; with neither,
                // the measured value stays.
                if (_scrollable())
                {
                    var maxW = _groupMaxWidth();
                    var groupW = _groupWidth();
                    if ((maxW != null))
                    {
                        thickness = TypeScript.Math.min(new double?[]
                        {
                            maxW,
                            thickness
                        });
                    }
                    else if (groupW != null)
                    {
                        thickness = (double)groupW.Value;
                    }
                }

                // A vertical group is thickness wide and length tall; the horizontal branch below
                // swaps the two.
                finalSize = new Size(thickness, length);
            }
            else
            {
                if (_scrollable())
                {
                    var maxH = _groupMaxHeight();
                    var groupH = _groupHeight();
                    if ((maxH != null))
                    {
                        thickness = TypeScript.Math.min(new double?[]
                        {
                            maxH,
                            thickness
                        });
                    }
                    else if (groupH != null)
                    {
                        thickness = (double)groupH.Value;
                    }
                }

                finalSize = new Size(length, thickness);
            }

            // The size is stored at the origin, and _fitToContainer then places it by reading it
            // back through _getRectangle.
            this._updateRectangle(new Rect(0, 0, finalSize.width, finalSize.height));
            this._fitToContainer(containerRect);
        }

        //Method _layoutForWrapping(containerRect: IRectangle): void
        protected void _layoutForWrapping(IRectangle containerRect)
        {
            // Left and top are set below on the object _getRectangle returns, while outerRect is a
            // clone that is widened by the group padding.
            IRectangle rectangle = this._getRectangle();
            var legendsOption = this._legendsOption;
            var outerRect = rectangle.clone();
            var offsetLeft = 0d;
            var offsetTop = 0d;

            // offsetLeft and offsetTop keep the leading padding so the inner rectangle can sit
            // that far inside the outer one.
            if (legendsOption.groupPadding != null)
            {
                outerRect.width += legendsOption.groupPadding.left.value + legendsOption.groupPadding.right.value;
                outerRect.height += legendsOption.groupPadding.top.value + legendsOption.groupPadding.bottom.value;

                offsetLeft = legendsOption.groupPadding.left.value;
                offsetTop = legendsOption.groupPadding.top.value;
            }

            // An explicit left fraction wins over groupHAlign; for example, container left 50,
            // width 800 and left 0.25 give 50 + 200 = 250. With neither set, outerRect keeps the
            // rectangle's left.
            if ((legendsOption.left != null))
            {
                outerRect.left = containerRect.left + (containerRect.width * (double)legendsOption.left.Value);
            }
            else if (legendsOption.groupHAlign != null)
            {
                var hAlign = legendsOption.groupHAlign.GetValueOrDefault();
                switch (hAlign)
                {
                    case Options.HAlign.Left:
                        outerRect.left = containerRect.left;
                        break;
                    case Options.HAlign.Center:
                        // Centering uses the padded width, so the padding is split evenly around
                        // the middle.
                        outerRect.left = containerRect.left + (containerRect.width / 2) - (outerRect.width / 2);
                        break;
                    case Options.HAlign.Right:
                        outerRect.left = containerRect.right - outerRect.width;
                        break;
                }
            }

            // The vertical axis follows the same order: a top fraction overrides groupVAlign.
            if (legendsOption.top != null)
            {
                outerRect.top = containerRect.top + (containerRect.height * (double)legendsOption.top.Value);
            }
            else if (legendsOption.groupVAlign != null)
            {
                var vAlign = legendsOption.groupVAlign.GetValueOrDefault();
                switch (vAlign)
                {
                    case Options.VAlign.Top:
                        outerRect.top = containerRect.top;
                        break;
                    case Options.VAlign.Middle:
                        outerRect.top = containerRect.top + (containerRect.height / 2) - (outerRect.height / 2);
                        break;
                    case Options.VAlign.Bottom:
                        outerRect.top = containerRect.bottom - outerRect.height;
                        break;
                }
            }

            // The inner rectangle is moved by the leading padding only; its width and height are
            // not changed here.
            rectangle.left = outerRect.left + offsetLeft;
            rectangle.top = outerRect.top + offsetTop;
            this.outterRect = outerRect;
        }

        private void _fitToContainer(IRectangle containerRect)
        {
            // Placement has to run first, because the checks below compare against the rectangle
            // it positioned and then overwrite the outterRect it set.
            this._layoutForWrapping(containerRect);
            var rectangle = this._getRectangle();
            var legendsOption = this._legendsOption;
            var size = this._getVisibleSize(containerRect.size);
            // When the content is at least as tall as the visible height, the group is stretched
            // from its top (the container top or the top fraction) down to the container bottom;
            // for example, container top 0, height 400 and top 0.5 give top 200 and height 200.
            if ((size.height <= rectangle.height))
            {
                var top = containerRect.top;
                var bottom = containerRect.bottom;
                var optionTop = legendsOption.top;
                if ((optionTop != null))
                {
                    top = containerRect.top + (containerRect.height * (double)optionTop.Value);
                }

                this.outterRect.top = top;
                this.outterRect.height = (bottom - top);
                rectangle.top = top;
                rectangle.height = (bottom - rectangle.top);
                // The inner rectangle then gives up its top and bottom padding, so with 10 on each
                // side the example above spans 210 to 390.
                if (legendsOption.groupPadding != null)
                {
                    rectangle.top += legendsOption.groupPadding.top.value;
                    rectangle.height = rectangle.height - legendsOption.groupPadding.bottom.value - legendsOption.groupPadding.top.value;
                }
            }

            // The same stretch is applied horizontally, from the left fraction or the container's
            // left edge to the container's right edge.
            if ((size.width <= rectangle.width))
            {
                var left = containerRect.left;
                var right = containerRect.right;
                var optionLeft = legendsOption.left;
                if ((optionLeft != null))
                {
                    left = containerRect.left + (containerRect.width * (double)optionLeft.Value);
                }

                this.outterRect.left = left;
                this.outterRect.width = (right - left);
                rectangle.left = left;
                rectangle.width = (right - rectangle.left);
                if (legendsOption.groupPadding != null)
                {
                    rectangle.left += legendsOption.groupPadding.left.value;
                    rectangle.width = rectangle.width - legendsOption.groupPadding.right.value - legendsOption.groupPadding.left.value;
                }
            }
        }
    }
}

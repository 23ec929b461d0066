/*
 * Supplies the axis view base class with label-angle lookup, a stored direction flag, axis style
 * class names and default line styles. It also holds small state objects whose methods serve as
 * per-item callbacks. Label angles come from the axis option's labelAngle list, matched against
 * the data fields of the first category dimension that has any fields. The direction flag lives in
 * autoEnabled, and any non-null value also marks the axis as a mirror. GridLineRenderState keeps
 * one tick list across its two methods, so the recording pass must run before the excluding pass.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 坐标轴的视图基类。
    /// </summary>
    /// <typeparam name="TDefinition">坐标轴的定义类型。</typeparam>
    /// <typeparam name="TOwnerView">坐标系视图类型。</typeparam>
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> :
        _BaseView<TOwnerView>, IAxisView
        where TOwnerView : ICoordinateSystemView
        where TDefinition : IAxisDefinition
    {
        /// <summary>
        /// Picks one angle for the deepest field level of the first category dimension with at
        /// least one data field: the angle at index fieldCount - 1 if the list reaches it,
        /// otherwise the list's last angle. With 3 fields and angles [0, 45], index 2 is out of
        /// range, so 45 is returned. With no angles configured the loop finds nothing and ends, and
        /// the method returns null; otherwise it falls back to the first angle.
        /// </summary>
        private double? GetFirstLabelAngle()
        {
            List<double?> labelAngle = _definition._option.labelAngle;
            int labelAngleLen = labelAngle.Count;
            foreach (var dimension in _getDimensions())
            {
                if (dimension is ICategoryDimension)
                {
                    IDataFieldDefinition[] dataFielDefinitions = null;
                    if (dimension is IMultiDataFieldsDimension)
                    {
                        dataFielDefinitions = ((IMultiDataFieldsDimension)dimension)._getDataFieldDefinitions();
                    }
                    if (dataFielDefinitions != null &&
                        dataFielDefinitions.Length != 0)
                    {
                        int length = dataFielDefinitions.Length - 1;
                        if (length < labelAngleLen)
                        {
                            return labelAngle[length];
                        }
                        if (labelAngleLen > 0)
                        {
                            return labelAngle[labelAngleLen - 1];
                        }
                    }
                }
            }
            if (labelAngleLen <= 0)
                return null;
            return labelAngle[0];
        }

        /// <summary>
        /// 分组标签的旋转角度。
        /// </summary>
        protected List<double?> _groupLabelAngles()
        {
            // Only the first category dimension with a non-empty field list decides the result;
            // later dimensions are never looked at.
            foreach (var dimension in _getDimensions())
            {
                if (dimension is ICategoryDimension)
                {
                    IDataFieldDefinition[] dataFielDefinitions = null;
                    if (dimension is IMultiDataFieldsDimension)
                    {
                        dataFielDefinitions = ((IMultiDataFieldsDimension)dimension)._getDataFieldDefinitions();
                    }
                    if (dataFielDefinitions != null &&
                        dataFielDefinitions.Length != 0)
                    {
                        List<double?> labelAngle = _definition._option.labelAngle;
                        int len = dataFielDefinitions.Length;
                        // Takes at most len leading angles, one per field level, and the loop
                        // below pads the rest with the last angle. With 3 fields and angles [15]
                        // the result is [15, 15, 15].
                        List<double?> result = labelAngle.slice(0, len);

                        // When no angles are configured the list stays empty, because there is no
                        // last angle to repeat.
                        if (result.Count > 0)
                        {
                            for (int index = result.Count; index < len; index++)
                            {
                                result.push(result[result.Count - 1]);
                            }
                        }
                        return result;
                    }
                }
            }
            // Returned when no category dimension has fields, so callers always get a list rather
            // than null.
            return new List<double?>();
        }

        /// <summary>
        /// 获取坐标轴的方向。
        /// </summary>
        public bool? _getIsForwardDirection()
        {
            // The direction shares the autoEnabled backing value with _isMirror.
            return autoEnabled;
        }
        /// <summary>
        /// 设置坐标轴的方向。
        /// </summary>
        /// <param name="value">坐标轴的方向。</param>
        public void _setIsForwardDirection(bool? value)
        {
            autoEnabled = value;
        }

        /// <summary>
        /// 获取该坐标轴是否是镜像坐标轴。
        /// </summary>
        public bool _isMirror()
        {
            // Any assigned direction, even false, makes the axis count as a mirror; only null
            // means not a mirror.
            return autoEnabled != null;
        }

        /// <summary>
        /// 坐标轴的样式类名字符串。
        /// </summary>
        protected string _styleClassName()
        {
            // Axis types other than X and Y get no style class name (null).
            switch (_definition._option.type)
            {
                case AxisType.X:
                    return "gcdv-axis-x";
                case AxisType.Y:
                    return "gcdv-axis-y";
            }
            return null;
        }

        /// <summary>
        /// 坐标轴轴线部分的默认样式。
        /// </summary>
        protected IStyle _defaultLineStyle()
        {
            // Every default part style below comes from the same shared line-style helper, so axis
            // line, ticks and grid lines start out styled alike.
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// 坐标轴主刻度部分的默认样式。
        /// </summary>
        protected IStyle _defaultMajorTickStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// 坐标轴次刻度部分的默认样式。
        /// </summary>
        protected IStyle _defaultMinorTickStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// 坐标轴主网格线部分的默认样式。
        /// </summary>
        protected IStyle _defaultMajorGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// 坐标轴次网格线部分的默认样式。
        /// </summary>
        protected IStyle _defaultMinorGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// 坐标轴分组网格线部分的默认样式。
        /// </summary>
        protected IStyle _defaultGroupGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// 获取定义对象。
        /// </summary>
        public IAxisDefinition _getDefinition()
        {
            return _definition;
        }
        /// <summary>
        /// 获取坐标系视图对象。
        /// </summary>
        public ICoordinateSystemView _getCoordinateSystemView()
        {
            return _ownerView;
        }

        /// <summary>
        /// 当分类坐标轴上视图发生改变时执行。
        /// </summary>
        /// <param name="baseAxisScale">分类坐标轴的刻度对象转换器</param>
        private void RefreshCategoryValues(IAxisScale baseAxisScale)
        {
            // Forwards the category scale to _onCategoryValueViewsChanged.
            _onCategoryValueViewsChanged(baseAxisScale);
        }

        [Serializable]
        private sealed class LabelSelector
        {
            /// <summary>
            /// Static members are shared by all closed generic forms of the enclosing class that
            /// use this nested type.
            /// </summary>
            public static readonly LabelSelector Instance = new LabelSelector();
            public static Func<IDataFieldDefinition, string> LabelFunc;

            internal string SelectLabel(IDataFieldDefinition definition)
            {
                // Returns the field definition's _label as it stands, with no null check on the
                // definition.
                return definition._label;
            }
        }

        private sealed class LabelDrawState
        {
            public IRender Render;
            public IRenderContext RenderContext;

            /// <summary>
            /// The index argument matches a per-item callback shape; only the label itself is used
            /// here.
            /// </summary>
            internal void RenderLabels(IAxisLabelView label, int index)
            {
                if (label != null)
                {
                    (label as _BaseAxisLabelView)._render(Render, RenderContext);
                }
            }
        }

        private sealed class LabelLayoutContext
        {
            public _BaseAxisView<TDefinition, TOwnerView> Owner;
            public List<_RectangleShape> Rectangles;

            internal void CollectLabelRectangles(IAxisLabelView label)
            {
                // A rectangle is added only for visible labels, and only while the owner's label
                // position is not None.
                if (label._isVisible() && Owner._labels() != AxisPosition.None)
                {
                    // The rectangle is turned into a shape by the default shape builder, and
                    // Rectangles must be set before this is called.
                    IRectangle rectangle = Owner._getLabelViewRectangle(label);
                    Rectangles.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(rectangle));
                }
            }
        }

        private sealed class ContentGroupRenderer
        {
            public _BaseAxisView<TDefinition, TOwnerView> Owner;
            public IRenderContext RenderContext;

            internal void RenderContentGroup(IRender render)
            {
                // Holds the render context so that a single-argument callback can reach the
                // owner's content-group rendering.
                Owner._renderContentGroup(render, RenderContext);
            }
        }

        private sealed class GridLineRenderState
        {
            public IRender Render;
            public IRenderContext RenderContext;
            public List<double> Ticks;

            /// <summary>
            /// Records the tick of every grid line it draws, so that a later pass can skip those
            /// positions.
            /// </summary>
            internal void RenderGridLines(IGridLineView gridLine)
            {
                if (gridLine != null && gridLine._isVisible())
                {
                    Ticks.push(gridLine._tick);
                    gridLine._render(Render, RenderContext);
                }
            }

            /// <summary>
            /// Skips lines whose tick was already recorded, so a line is not drawn twice at one
            /// position. If major lines at 0 and 10 were drawn first, a minor line at 10 is skipped
            /// while one at 5 is drawn. The match is exact double equality.
            /// </summary>
            internal void RenderGridLinesExcludingTicks(IGridLineView gridLine)
            {
                if (gridLine != null && gridLine._isVisible() &&
                    Ticks.indexOf(gridLine._tick) < 0)
                {
                    gridLine._render(Render, RenderContext);
                }
            }
        }

        private sealed class RenderScope
        {
            /// <summary>
            /// Shared by reference, so a tick renderer reads the context that is current at the
            /// time it renders, not the one set when it was built.
            /// </summary>
            public IRenderContext RenderContext;
        }

        private sealed class MajorTickDrawState
        {
            public IAxisTickView Tick;
            public RenderScope Scope;

            internal void Render(IRender render)
            {
                // Tick and Scope must both be set before rendering, since neither is checked for
                // null.
                Tick._render(render, Scope.RenderContext);
            }
        }

        private sealed class GridTickRenderer
        {
            public IAxisTickView Tick;
            public RenderScope Scope;

            internal void Render(IRender render)
            {
                // Works the same way as MajorTickDrawState, reading the context through the shared
                // scope.
                Tick._render(render, Scope.RenderContext);
            }
        }
    }
}

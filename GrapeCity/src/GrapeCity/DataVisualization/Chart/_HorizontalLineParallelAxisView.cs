/*
 * Defines two views for a parallel coordinate system: a horizontal line axis and a vertical axis
 * title view. The horizontal axis takes the base layout but re-measures its title and takes the
 * title height out of the line area. Unless the option sets a title, it builds one from its
 * dimensions' category labels. It provides no grid, group or unit views, and widens its clip area
 * to include the title. The vertical title view picks top or bottom alignment from the parallel
 * axis option and centres its measured width inside the given rectangle.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _HorizontalLineParallelAxisView : _HorizontalLineAxisView<IParallelCoordinateSystemView>, ILineParallelAxisView, ILineAxisView, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder, IParallelAxisView {
        private IParallelCategoryValueModel _categoryValue;
        public _HorizontalLineParallelAxisView ( IParallelCoordinateSystemView coordinateSystemView , IAxisDefinition axisDefinition ) : base( coordinateSystemView , axisDefinition ) { this . _categoryValue = null; }
        /// <summary>
        /// The base result keeps its overall size and label sizes, but the base title height is
        /// removed from the line area, so lines of height 80 with a title of 20 give 60. The title
        /// is measured again against a copy of the suggested size.
        /// </summary>
        public override IAxisViewMetricsResult _measure ( IRender render , ISize suggestedSize ) { unchecked { ISize layoutSize = new Size( suggestedSize . width , suggestedSize . height ); IAxisViewMetricsResult result = base . _measure( render , suggestedSize ); ISize titleSize = _measureTitle( render , layoutSize ); Size lineSize = new Size( result . _linesSize . width , result . _linesSize . height - result . _titleSize . height ); return new _AxisViewMetricsResult( result . Size , lineSize , result . _lablesSize , result . _labelSize , titleSize ); } }
        /// <summary>
        /// An explicit option title always wins. Otherwise the non-empty category labels of the
        /// parallel dimensions are collected in first-seen order with repeats skipped, so "A", "B",
        /// "A" becomes "A,B". Other dimensions are ignored, and the result is null when no label is
        /// found.
        /// </summary>
        public override string _title () { unchecked { IAxisOption option = this . _definition . _option; if ( option . title == null ) { List<string> groups = new List<string>(); foreach ( var dim in this . _getDimensions() ) {  if ( dim is IParallelDimension ) { string group = ( dim as IParallelDimension ) . _getCategoryValue() . _getLabel(); if ( !string . IsNullOrEmpty( group ) && ArrayExtension . indexOf( groups , group ) < 0 ) { ArrayExtension . push( groups , new string[] { group } ); } } } if ( groups . Count > 0 ) { return ArrayExtension . join( groups , "," ); } else { return null; } } else { return option . title; } } }
        protected override IAxisTitleView _createTitleView () { return new _HorizontalLineParallelAxisTitleView( this ); }
        /// <summary>
        /// This and the next three factories return null, so this axis creates no group label,
        /// group grid line, grid line or unit label views.
        /// </summary>
        protected override IAxisGroupLabelView _createGroupLabelView ( string label , DataValueType value , IDimensionValueGroup group ) { return null; }
        protected override IAxisGroupGridLineView _createGroupGridLineView ( double position , double height ) { return null; }
        protected override IGridLineView _createGridLineView ( double tick , bool isMajor , IPoint startPoint , IPoint endPoint ) { return null; }
        protected override IAxisUnitLabelView _createUnitLabelView () { return null; }
        /// <summary>
        /// A null base rectangle stays null. Otherwise it is joined with the title rectangle so the
        /// clip area also covers the title.
        /// </summary>
        protected override IRectangle _getClipRectangle () { unchecked { IRectangle rect = base . _getClipRectangle(); if ( rect == null ) { return null; } IAxisTitleView titleView = this . _titleView(); if ( titleView != null ) { return _RectangleUtility . _unionOfRectangles( new IRectangle[] { rect , titleView . _rectangle() } ); } else { return rect; } } }
        /// <summary>
        /// None is kept. Any other base value, null included, becomes an empty nullable.
        /// </summary>
        public override Nullable<AxisPosition> _labels () { unchecked { Nullable<AxisPosition> position = base . _labels(); if ( position == AxisPosition . None ) { return AxisPosition . None; } else { return new Nullable<AxisPosition>(); } } }
        /// <summary>
        /// Every position other than None is forced to Near.
        /// </summary>
        public override AxisPosition _position () { if ( base . _position() == AxisPosition . None ) { return AxisPosition . None; } else { return AxisPosition . Near; } }
        protected override Nullable<double> _origin () { return null; }
        public IRectangle _getAxisLineRectangle () { return this . _lineView . _rectangle(); }
        /// <summary>
        /// Stays null until the setter is called.
        /// </summary>
        public IParallelCategoryValueModel _getCategoryValue () { return this . _categoryValue; }
        public void _setCategoryValue ( IParallelCategoryValueModel value ) { this . _categoryValue = value; }
    }
    public class _VerticalLineParallelAxisTitleView : _BaseLineParallelAxisTitleView {
        public _VerticalLineParallelAxisTitleView ( ILineParallelAxisView axisView ) : base( axisView ) { }
        /// <summary>
        /// The title goes at the bottom when there is no parallel axis option or its title position
        /// is Start, and at the top otherwise.
        /// </summary>
        protected override VAlign _vAlign () { unchecked { var option = ( this . _axisView() . _getCoordinateSystemView() . _getDefinition() as IParallelCoordinateSystemDefinition ) . _getParallelAxisOption(); return ( option == null || option . titlePosition == TitlePosition . Start ) ? VAlign . Bottom : VAlign . Top; } }
        /// <summary>
        /// The cached measured width must exist from an earlier measure pass. For example, left 10,
        /// width 100 and a measured width of 40 give a left of 40. A measured width wider than the
        /// rectangle moves left before the rectangle's edge.
        /// </summary>
        protected override void _layoutContent ( IRender render , IRectangle rectangle , IRenderContext context ) { unchecked { double width = this . _cachedMetricsResultWithSuggestedSize . Size . width; double left = rectangle . left + ( rectangle . width - width ) / 2d; IRectangle rect = new Rect( left , rectangle . top , width , rectangle . height ); base . _layoutContent( render , rect , context ); } }
    }
}

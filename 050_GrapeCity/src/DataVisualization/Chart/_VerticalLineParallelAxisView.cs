/*
 * Vertical axis for a parallel coordinate system that draws its line and title but no grid lines,
 * group labels or unit label, and is pinned to the far side. Its title comes from the axis option,
 * or else from the distinct labels of its parallel dimensions. The axis also holds a category
 * value model that other code reads and writes through the ILineParallelAxisView accessors.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;

	public class _VerticalLineParallelAxisView : _VerticalLineAxisView<IParallelCoordinateSystemView>, ILineParallelAxisView
	{
		#region fields

		private IParallelCategoryValueModel _categoryValue;

		#endregion

		#region constructors
		public _VerticalLineParallelAxisView(IParallelCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
			: base(coordinateSystemView, axisDefinition)
		{
			_categoryValue = null;
		}

		#endregion

		#region methods

		#region view

		public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			// The title is measured against this copy of the suggested size, which is taken before
			// the base measure runs.
			ISize suggestedTitleSize = new Size(suggestedSize.width, suggestedSize.height);
			var verticalAxisViewMeasureResult = base._measure(render, suggestedSize);

			var titleSize = this._measureTitle(render, suggestedTitleSize);
			// The base title width is taken off the lines height, so a lines height of 300 with a
			// base title width of 20 gives 280; the result then reports the separately measured
			// title size.
			ISize linesSize = new Size(verticalAxisViewMeasureResult._linesSize.width, verticalAxisViewMeasureResult._linesSize.height - verticalAxisViewMeasureResult._titleSize.width);
			var result = new _AxisViewMetricsResult(
				verticalAxisViewMeasureResult._size,
				linesSize,
				verticalAxisViewMeasureResult._lablesSize,
				verticalAxisViewMeasureResult._labelSize,
				titleSize
			);

			return result;
		}

		public override string _title()
		{
			var titles = new System.Collections.Generic.List<string>();

			// An explicit option title takes priority over the dimension labels.
			var mytitle = this._definition._option.title;
			if (mytitle != null)
			{
				return mytitle;
			}

			// Non-parallel dimensions are skipped, and labels keep the order in which they first
			// appear: labels A, B, A give "A,B", and no labels give null.
			foreach (var dimension in this._getDimensions())
			{
				if (!(dimension is IParallelDimension parallelDimension))
				{
					continue;
				}

				var title = parallelDimension._getCategoryValue()._getLabel();
				if (title != null && title.Length > 0 && titles.indexOf(title) < 0)
				{
					titles.push(title);
				}
			}

			return titles.Count > 0 ? titles.join(",") : null;
		}

		protected override IAxisTitleView _createTitleView()
		{
			return new _VerticalLineParallelAxisTitleView(this);
		}

		protected override IAxisGroupLabelView _createGroupLabelView(string label, DataValueType value, IDimensionValueGroup group)
		{
			// This factory and the next three return null, so this axis creates no group label,
			// group grid line, grid line or unit label views.
			return null;
		}

		protected override IAxisGroupGridLineView _createGroupGridLineView(double position, double height)
		{
			return null;
		}

		protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint)
		{
			return null;
		}

		protected override IAxisUnitLabelView _createUnitLabelView()
		{
			return null;
		}

		protected override IRectangle _getClipRectangle()
		{
			IRectangle lineViewRectangle = base._getClipRectangle();
			if (lineViewRectangle == null)
			{
				return null;
			}

			IAxisTitleView view = this._titleView();
			if (view != null)
			{
				// The clip area is widened to cover the title view as well; if the base rectangle
				// is null, the result is null even when a title exists.
				return _RectangleUtility._unionOfRectangles(lineViewRectangle, view._rectangle());
			}

			return lineViewRectangle;
		}

		public override AxisPosition? _labels()
		{
			// Only None is passed through; any other base value becomes null.
			var labelsVisible = base._labels();
			if (labelsVisible == AxisPosition.None)
			{
				return AxisPosition.None;
			}

			return null;
		}

		public override AxisPosition _position()
		{
			// Any visible position is forced to Far.
			return base._position() == AxisPosition.None ? AxisPosition.None : AxisPosition.Far;
		}

		protected override double? _origin()
		{
			return null;
		}
		#endregion

		#region axis view

		public IRectangle _getAxisLineRectangle()
		{
			// Covers the line view only, without the title.
			return this._lineView._rectangle();
		}

		#endregion

		#region ILineParallelAxisView

		public IParallelCategoryValueModel _getCategoryValue()
		{
			return this._categoryValue;
		}

		/// <summary>
		/// The value starts as null in the constructor and changes only here.
		/// </summary>
		public void _setCategoryValue(IParallelCategoryValueModel value)
		{
			this._categoryValue = value;
		}

		#endregion

		#endregion
	}
}

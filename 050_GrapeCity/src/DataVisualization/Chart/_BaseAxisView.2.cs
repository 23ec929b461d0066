/*
 * Exposes the axis's scale bounds and units from _scaleModel, answers interface queries by
 * wrapping its title, label, grid-line and category views, and pushes unit, direction, date-mode
 * and padding settings onto a scale. It also clamps its origin against another axis's computed
 * range, storing the result in n. Dimension and scale-type queries are forwarded to p.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	/** @en
	# Brief
	The base view of the axis.
	# Member
	* [[IAxisView]]
	* [[IIdentityView]]
	* [[IQueryInterface]]
	* [[IAxisModel]]
	* [[ITickValueModelBuilder]]
	* [[IShapeModel]]
	* [[IViewModel]]
	* [[IModel]]
	 */
	public abstract partial class _BaseAxisView<TDefinition, TOwnerView>: _BaseView<TOwnerView>, IAxisView, IAxisModel, ITickValueModelBuilder, IShapeModel where TDefinition: IAxisDefinition
		where TOwnerView: ICoordinateSystemView
	{
		/// <summary>
		/// These read straight from _scaleModel, so they reflect the scale model's current values
		/// rather than the definition's options.
		/// </summary>
		public double? min{ get { return _scaleModel._minimum; } }
		public double? max{ get { return _scaleModel._maximum; } }
		public double? majorUnit{ get { return _scaleModel._majorUnit; } }
		public double? minorUnit{ get { return _scaleModel._minorUnit; } }
		public AxisPosition position
		{
			get { return _position(); }
		}
		public AxisType axisType
		{
			get
			{
				TDefinition option = this._definition;
				return option._option.type;
			}
		}
		public override IQueryInterface queryInterface(string name)
		{
			// A missing title view gives null, grid lines merge major then minor views into one
			// list, the shape and axis model interfaces return this view itself, and other names
			// fall through to the base view.
			switch (name) 
			{
				case "IAxisTitle":
					var viewAxisTitle = this._titleView();
					if (viewAxisTitle != null)
						return new _AxisTitle(viewAxisTitle);
					return null;
				case "IAxisLabel":
					return new _AxisLabel(this._labelViews());
				case "IGridLine":
					return new _GridLine(ArrayExtension.concat<IGridLineView>(this._majorGridLineViews(), this._minorGridLineViews()));
				case "IAxisCategoryModel":
					return new _AxisCategoryModel(this._categoryValueViews());
				case "IShapeModel":
				case "IAxisModel":
					return this;
				default:
					return base.queryInterface(name);
			}
		}

		/** @en
		The shape of the Axis.
		@return The shape of the Axis.
		 */
		public virtual IShape _shape()
		{
			// An unrotated rectangle centred on the view's bounds.
			var rect = this._rectangle();
			return new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height, 0d);
		}
		protected virtual bool _getScaleReversed()
		{
			// A non-mirror axis, or a mirror axis whose forward direction is true, keeps the
			// option's reversed flag. Any other mirror axis inverts it, so reversed=true yields
			// false.
			if (!this._isMirror())
			{
				TDefinition option = this._definition;
				return option._option.reversed;
			}
			if (this._getIsForwardDirection() == true)
			{
				TDefinition option = this._definition;
				return option._option.reversed;
			}
			TDefinition reversedOption = this._definition;
			return !reversedOption._option.reversed;
		}
		private void _applyScaleOptions(IAxisScale scale)
		{
			double? major = this._majorUnit();
			// A null or NaN unit is skipped, so the scale is not given that unit.
			if (major.HasValue && !Functions.isNaN(major))
			{
				scale._setMajorUnit(major);
			}
			double? minor = this._minorUnit();
			if (minor.HasValue && !Functions.isNaN(minor))
			{
				scale._setMinorUnit((double)minor.Value);
			}
			scale._setReversed(this._getScaleReversed());
			// Time scales also receive the base, major and minor date modes.
			if (scale is ITimeAxisScale)
			{
				var timeScale = (ITimeAxisScale)scale;
				timeScale._setBaseDateMode(this._dateMode());
				timeScale._setMajorDateMode(this._majorDateMode());
				timeScale._setMinorDateMode(this._minorDateMode());
			}
			if (scale is IPaddingAxisScale)
			{
				var paddingScale = (IPaddingAxisScale)scale;
				// The same axisPadding value is added twice, giving a two-element padding list.
				var result = new List<double>();
				TDefinition option3 = this._definition;
				result.Add(option3._option.axisPadding);
				TDefinition option2 = this._definition;
				result.Add(option2._option.axisPadding);
				paddingScale._setDomainPadding(result);
			}
		}
		/** @en
		Clamps the origin of the axis to the actual range of another axis.
		@param otherOption The option of the another axis.
		@param otherAxisView The view of the another axis.
		 */
		public void _adjustOrigin(IAxisOption otherOption, IAxisView otherAxisView)
		{
			// n is reset first, so every early return leaves it null.
			this.n = default(double?);
			double? thisOrigin = _origin();
			// Clamping on a side is enabled by an explicit bound on the other axis or by its
			// useActual flag.
			bool useActualMin = otherOption.min != null || otherOption.useActualMin;
			bool useActualMax = otherOption.max != null || otherOption.useActualMax;
			if (!thisOrigin.HasValue) return;
			if (otherAxisView == null) return;
			double? minimum = otherAxisView._scaleModel._minimum;
			double? maximum = otherAxisView._scaleModel._maximum;
			// A missing bound counts as 0. With origin 0, other minimum 5 and clamping on, n
			// becomes 5 and the maximum is not checked.
			double minValue = minimum.HasValue ? minimum.Value : 0d;
			if (thisOrigin.Value < minValue && useActualMin)
			{
				this.n = minimum;
				return;
			}
			double maxValue = maximum.HasValue ? maximum.Value : 0d;
			if (thisOrigin.Value > maxValue && useActualMax)
			{
				this.n = maximum;
			}
		}
		/** @en
		Apply a dimension to the view of the axis.
		@param view  The view of the axis.
		@param dimension The dimension.
		 */
		public void _applyDimension(IView view, IDimension dimension)
		{
			// Dimension handling is delegated entirely to p.
			this.p._applyDimension(view, dimension);
		}
		public System.Collections.Generic.List<IDimension> _getDimensions()
		{
			return ArrayExtension.asArray<IDimension>(this.p._getMergedDimensions());
		}
		public IViewDimension[] _getViewDimensions()
		{
			return this.p._getViewDimensions();
		}
		public ValueScaleType _getScaleType()
		{
			return this.p._getValueScaleType();
		}
	}
}

/*
 * Lays out and draws one axis. Label views are reset to visible before each layout, and category
 * value views are built lazily and cached until cleared. A draw pass applies the axis style and
 * text style inside a begin/restore transform pair, then renders grid lines, ticks, labels, title
 * and unit label into one group with a context carrying this axis's _renderLabel item. Grid lines
 * and ticks draw major ones first and record their positions, so a minor one at a matching
 * position can be skipped.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract partial class _BaseAxisView<TDefinition, TOwnerView>:_BaseView<TOwnerView>, IAxisView where TDefinition : IAxisDefinition where TOwnerView : ICoordinateSystemView
	{
		public System.Collections.Generic.List<IGridLineView> _minorGridLineViews()
		{
			return this.i;
		}
		protected System.Collections.Generic.List<IAxisTickView> _majorTickViews()
		{
			return this.j;
		}
		protected System.Collections.Generic.List<IAxisTickView> _minorTickViews()
		{
			return this.k;
		}
		protected virtual IAxisTitleView _createTitleView()
		{
			return new _BaseAxisTitleView(this);
		}
		protected virtual IAxisUnitLabelView _createUnitLabelView()
		{
			return new _BaseAxisUnitLabelView(this, _definition._option.unitLabel);
		}
		protected virtual IAxisTickView _createTickView(double tick, _RotatedLine rotateLine)
		{
			return new _BaseAxisTickView(this, tick, rotateLine);
		}
		public virtual System.Collections.Generic.List<IAxisLabelView> _labelViews()
		{
			// Label views are the major tick label views from the scale model, so subclasses that
			// add other label kinds override this.
			return GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<IAxisLabelView>(this._majorTickLabelViews());
		}
		public System.Collections.Generic.List<IAxisTickLabelView> _majorTickLabelViews()
		{
			return GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<IAxisTickLabelView>(this._scaleModel._majorTickValueModels());
		}
		/// <summary>
		/// Dropping the cache makes the next _categoryValueViews call rebuild the list from the
		/// current scale.
		/// </summary>
		protected void _onCategoryValueViewsChanged(IAxisScale scale)
		{
			this.___categoryValueViews = null;
		}
		/// <summary>
		/// A non-ordinal scale yields an empty list. An ordinal scale delegates to
		/// _createCategoryValueViews, which is empty here unless overridden.
		/// </summary>
		public System.Collections.Generic.List<ICategoryValueView> _categoryValueViews()
		{
			if(this.___categoryValueViews == null)
			{
				switch(this._scaleModel._scale is IOrdinalAxisScale)
				{
					case false:
					this.___categoryValueViews = new System.Collections.Generic.List<ICategoryValueView>();
					break;
					default:
					this.___categoryValueViews = this._createCategoryValueViews(this._scaleModel._scale as IOrdinalAxisScale);
					break;
				}
			}
			return this.___categoryValueViews;
		}
		protected virtual System.Collections.Generic.List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
		{
			return new System.Collections.Generic.List<ICategoryValueView>();
		}
		protected virtual void _layoutCategoryValueView()
		{
		}
		/// <summary>
		/// Every label is set visible before _layoutContent runs, so each layout pass starts from a
		/// fully visible set. Category value views are laid out only after the content.
		/// </summary>
		public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var tickLabelViews = this._labelViews();
			for(var i = 0; i < tickLabelViews.Count; i++)
			{
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IAxisLabelView>(tickLabelViews, i)._visible = true;
			}
			this._layoutContent(render, rectangle, context);
			this._layoutCategoryValueView();
		}
		protected override void _drawView(IRender render, IRenderContext context)
		{
			// A view with no rectangle has not been laid out, so nothing is drawn.
			switch(_rectangle() != null)
			{
				case false:
				return;
			}
			render.beginTransform();
			_OptionUtility._applyStyleOption(render, this._style());
			_OptionUtility._applyTextStyleOption(render, this._textStyle());
			var rectangle = _getClipRectangle();
			IRegion region = null;
			// A clip region is built only during a label pass and only when a subclass returns a
			// clip rectangle. The base returns null, so by default the group is unclipped.
			switch(context._renderLabel && rectangle != null)
			{
				case true:
				region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rectangle.left, rectangle.top, rectangle.width, rectangle.height);
				break;
			}
			render.drawGroup(this._styleClassName(), region, null, (groupRender) =>
			{
				var axisContext = _Context.newContext(context, new _ContextItem("_renderLabel", this._renderLabel));
				this._renderGridLineViews(groupRender, axisContext);
				this._renderTickViews(groupRender, axisContext);
				this._renderLabelViews(groupRender, axisContext);
				this._renderTitleView(groupRender, axisContext);
				this._renderUnitLabelView(groupRender, axisContext);
				return null;
			});
			render.restoreTransform();
		}
		protected virtual IRectangle _getClipRectangle()
		{
			return null;
		}
		protected void _renderGridLineViews(IRender render, IRenderContext context)
		{
			switch(this._shouldDisplayGridLineViews(context))
			{
				case false:
				return;
			}
			// Holds each distinct major grid line position, so a minor line drawn at the same spot
			// can be suppressed.
			var arrangedMajorGridLinePoss = new System.Collections.Generic.List<double>();
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<IGridLineView>(this._majorGridLineViews(), (majorGridLineView) =>
			{
				majorGridLineView._renderGroup(render, context);
				switch(this._containsPosition(arrangedMajorGridLinePoss, majorGridLineView._point))
				{
					case false:
					arrangedMajorGridLinePoss.Add(majorGridLineView._point);
					break;
				}
			});
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<IGridLineView>(this._minorGridLineViews(), (minorGridLineView) =>
			{
				// A minor grid line is drawn only if no major line sits at its position.
				switch(this._containsPosition(arrangedMajorGridLinePoss, minorGridLineView._point))
				{
					case false:
					minorGridLineView._renderGroup(render, context);
					break;
				}
			});
		}
		/// <summary>
		/// Matches within 1e-10, so 0.1 + 0.2 and 0.3, about 5.5e-17 apart, count as the same
		/// position. The exact == test comes first because two equal infinities subtract to NaN,
		/// which would fail the tolerance test.
		/// </summary>
		private bool _containsPosition(System.Collections.Generic.List<double> positions, double position)
		{
			bool found = false;
			foreach(var item in positions)
			{
				switch(item == position || GrapeCity.DataVisualization.TypeScript.Math.abs(item - position) <= 0.0000000001)
				{
					case true:
					found = true;
					break;
				}
				if(found)break;
			}
			return found;
		}
		protected virtual void _renderTickViews(IRender render, IRenderContext context)
		{
			// Ticks are skipped in a label pass and on an axis whose position is None.
			if(context._renderLabel || this._position() == GrapeCity.DataVisualization.Options.AxisPosition.None)return;
			var arrangedMajorTickPoss = new System.Collections.Generic.List<double>();
			switch(this._majorTicks() == GrapeCity.DataVisualization.Options.TickMark.None)
			{
				case false:
				// The default tick style is applied first and the user's line style option second,
				// so the option overrides the default. The transform is restored afterwards so
				// minor ticks start clean.
				render.beginTransform();
				_StyleUtility._applyStyle(render, this._defaultMajorTickStyle());
				_OptionUtility._applyLineStyleOption(render, this._majorTickStyle());
				foreach(var majorTickView in this._majorTickViews())
				{
					GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(arrangedMajorTickPoss, majorTickView._tick);
					render.drawGroup("gcdv-tick-major", null, null, (majorTickRender) =>
					{
						majorTickView._renderGroup(majorTickRender, context);
						return null;
					});
				}
				render.restoreTransform();
				break;
			}
			switch(this._minorTicks() == GrapeCity.DataVisualization.Options.TickMark.None)
			{
				case false:
				render.beginTransform();
				_StyleUtility._applyStyle(render, this._defaultMinorTickStyle());
				_OptionUtility._applyLineStyleOption(render, this._minorTickStyle());
				foreach(var minorTickView in this._minorTickViews())
				{
					// A minor tick is drawn if no major tick shares its position, or if the two
					// mark types differ and neither is Cross. Example: major Outside with minor
					// Inside at the same value draws both; both Outside, or either one Cross,
					// hides the minor tick.
					switch(!this._containsPosition(arrangedMajorTickPoss, minorTickView._tick) || (this._majorTicks() != this._minorTicks() && this._majorTicks() != GrapeCity.DataVisualization.Options.TickMark.Cross && this._minorTicks() != GrapeCity.DataVisualization.Options.TickMark.Cross))
					{
						case true:
						render.drawGroup("gcdv-tick-minor", null, null, (minorTickRender) =>
						{
							minorTickView._renderGroup(minorTickRender, context);
							return null;
						});
						break;
					}
				}
				render.restoreTransform();
				break;
			}
		}
		protected virtual void _renderLabelViews(IRender render, IRenderContext context)
		{
			// Whether labels show in this pass is left to _shouldDisplayLabelViews.
			switch(this._shouldDisplayLabelViews(context))
			{
				case false:
				return;
			}
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<IAxisLabelView>(this._labelViews(), (tickLabelView, index) =>
			{
				tickLabelView._renderGroup(render, context);
			});
		}
		protected void _renderUnitLabelView(IRender render, IRenderContext context)
		{
			var unitLabelView = this._unitLabelView();
			switch(unitLabelView != null && context._renderLabel)
			{
				case true:
				// The unit label is suppressed only when _labels() explicitly holds None. A null
				// value still lets it draw.
				switch(this._labels().GetValueOrDefault() == GrapeCity.DataVisualization.Options.AxisPosition.None && this._labels().HasValue)
				{
					case false:
					unitLabelView._render(render, context);
					break;
				}
				break;
			}
		}
		protected void _renderTitleView(IRender render, IRenderContext context)
		{
			switch(context._renderLabel)
			{
				case true:
				// The title needs a label pass, an axis position other than None, and an existing
				// title view.
				switch(this._position() != GrapeCity.DataVisualization.Options.AxisPosition.None)
				{
					case true:
					switch(this._titleView() != null)
					{
						case true:
						this._titleView()._render(render, context);
						break;
					}
					break;
				}
				break;
			}
		}
	}
}

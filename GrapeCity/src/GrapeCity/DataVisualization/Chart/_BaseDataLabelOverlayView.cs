/*
 * Builds, lays out, draws and hit-tests the data labels of a plot's points as one overlay. Labels
 * come from the owner view's filtered point views through the definition, are cached in a list,
 * and are rebuilt whenever useData runs; each label is also handed back to its point. Drawing
 * first runs an overlap check and then renders only the labels not marked as overlapping. Hit
 * testing walks the labels in reverse order, and the overlay's bounds are the union of its labels'
 * rectangles.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseDataLabelOverlayView<TOwnerView, TDefinition> : _BaseOverlayView<TOwnerView, TDefinition>, IDataLabelOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, IBoxBounded
		where TOwnerView : IPlotView
		where TDefinition : IDataLabelDefinition
	{
		public _BaseDataLabelOverlayView(TOwnerView plotView, TDefinition definition) : base(plotView, definition)
		{
			// A null cache means the labels are not built yet; _labelViews builds them on first
			// use.
			this.labelViews = null;
		}

		public List<IDataLabelView> _labelViews()
		{
			// Lazy build, so layout, hit testing and bounds work even before useData has run.
			if (this.labelViews == null)
			{
				this.labelViews = this.getLabelView();
			}
			return this.labelViews;
		}

		public override void _buildOverlayItemViews()
		{
		}

		public override void useData()
		{
			// Rebuilds unconditionally and replaces any cached labels, so views made for old data
			// are dropped.
			this.labelViews = this.getLabelView();
		}

		private List<IDataLabelView> getLabelView()
		{
			List<IDataLabelView> list = new List<IDataLabelView>();
			TOwnerView ownerView = this._ownerView;
			foreach (IPointView point in ownerView._filterPointViews())
			{
				IDataLabelView dataLabelView = this._createDataLabelView(point);
				// Points for which no label is produced are skipped, so 5 points with 2 null
				// labels give a list of 3.
				if (dataLabelView == null)
				{
					continue;
				}
				ArrayExtension.push<IDataLabelView>(list, new IDataLabelView[]
				{
					dataLabelView
				});
				point._dataLabelView(dataLabelView);
			}
			return list;
		}

		/// <summary>
		/// Subclasses can override this to make labels differently; the default asks the
		/// definition.
		/// </summary>
		protected virtual IDataLabelView _createDataLabelView(IPointView point)
		{
			return this._definition._getDataLabelView(point);
		}

		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			using (List<IDataLabelView>.Enumerator enumerator = this._labelViews().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IDataLabelView dataLabelView = enumerator.Current;
					dataLabelView._layoutLabel(render, context);
				}
			}
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			// _drawView reads the cached field directly, so it depends on the list having been
			// built by layout or useData.
			if (!context._renderLabel)
			{
				return;
			}
			// Sets each label's overlap flag from the owner's overlappingLabels option before the
			// loop reads it.
			_LabelOverlapChecker._checkOverlap<IDataLabelView>(context, this.labelViews, this._ownerView._dataPointDataLabelOption().overlappingLabels);
			using (List<IDataLabelView>.Enumerator enumerator = this.labelViews.GetEnumerator())
			{
				IDataLabelView labelView;
				while (enumerator.MoveNext())
				{
					labelView = enumerator.Current;
					if (!labelView._getOverlap())
					{
						labelView._render(render, context);
					}
				}
			}
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			// Answers only at this overlay's own z-level.
			if (this._zLevel != currentZLevel)
			{
				return null;
			}
			// Reversed order tests labels drawn later, which sit on top, first.
			using (List<IDataLabelView>.Enumerator list = ArrayExtension.reverse<IDataLabelView>(ArrayExtension.concat<IDataLabelView>(this._labelViews())).GetEnumerator())
			{
				HitTestResult result = null;
				while (list.MoveNext())
				{
					IDataLabelView current = list.Current;
					if (current == null || current._getOverlap())
					{
						continue;
					}
					result = current._hitTest(point, currentZLevel, prediction);
					if (result != null)
					{
						return result;
					}
				}
			}
			return null;
		}

		public IRectangle CloneRectangle()
		{
			List<IRectangle> list = new List<IRectangle>();
			using (List<IDataLabelView>.Enumerator enumerator = this._labelViews().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBoxBounded boxBounded = enumerator.Current.queryInterface("IBoxBounded") as IBoxBounded;
					if (!(boxBounded == null))
					{
						ArrayExtension.push<IRectangle>(list, new IRectangle[]
						{
							boxBounded.CloneRectangle()
						});
					}
				}
			}
			// Returns null when no label exposes IBoxBounded, including when there are no labels.
			if (list.Count <= 0)
			{
				return null;
			}
			return _RectangleUtility._unionOfRectangles(ArrayExtension.toArray<IRectangle>(list));
		}

		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IBoxBounded")
			{
				return BoxBounded.Pack(this);
			}
			return base.queryInterface(name);
		}

		private List<IDataLabelView> labelViews;
	}
}

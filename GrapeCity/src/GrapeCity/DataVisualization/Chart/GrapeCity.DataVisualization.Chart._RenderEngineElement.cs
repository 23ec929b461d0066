/*
 * Abstract base class for drawable elements, holding the parent link, clipping region and
 * transform that each subclass hands to the engine in its draw. parent is fixed at construction,
 * while clipping and transform can be reassigned. Their setters ignore an assignment of the same
 * reference. Otherwise they store the new value and call _onPropertyChanged with the property's
 * name, a hook that is empty here and can be overridden.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _RenderEngineElement : GrapeCity.DataVisualization.Chart.IRenderEngineElement
	{
		public abstract void draw(GrapeCity.DataVisualization.Chart.IRenderEngineApi renderEngine);
		public _RenderEngineElement(GrapeCity.DataVisualization.Chart.IRenderEngineElementParent parent, GrapeCity.DataVisualization.Chart.IRegion clipping, GrapeCity.DataVisualization.Chart.IMatrix transform)
		{
			this.parent = parent;
			
			// The backing fields are written directly, so no change notification fires during
			// construction, before a subclass is fully set up.
			this._clipping = clipping;
			this._transform = transform;
		}
		public GrapeCity.DataVisualization.Chart.IRenderEngineElementParent parent
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IRenderEngineElementParent>((GrapeCity.DataVisualization.Chart._RenderEngineElement __this) => __this._parent)(this);
			}
			private set
			{
				new System.Action<GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IRenderEngineElementParent>((GrapeCity.DataVisualization.Chart._RenderEngineElement __this, GrapeCity.DataVisualization.Chart.IRenderEngineElementParent value) => __this._parent = value)(this, value);
			}
		}

		private GrapeCity.DataVisualization.Chart.IMatrix _transform;
		public GrapeCity.DataVisualization.Chart.IMatrix transform
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IMatrix>((GrapeCity.DataVisualization.Chart._RenderEngineElement __this) => __this._transform)(this);
			}
			set
			{
				// The check uses reference equality, not value equality. A different matrix object
				// with identical values still counts as a change and notifies.
				if (object.ReferenceEquals(_transform, value))
				{
					return;
				}
				new System.Action<GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IMatrix>((GrapeCity.DataVisualization.Chart._RenderEngineElement __this, GrapeCity.DataVisualization.Chart.IMatrix value) => __this._transform = value)(this, value);
				_onPropertyChanged("transform");
			}
		}
		private GrapeCity.DataVisualization.Chart.IRegion _clipping;
		public GrapeCity.DataVisualization.Chart.IRegion clipping
		{
			get
			{
				return new System.Func<GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IRegion>((GrapeCity.DataVisualization.Chart._RenderEngineElement __this) => __this._clipping)(this);
			}
			set
			{
				// Assigning null when the field is already null returns here without notifying.
				if (object.ReferenceEquals(_clipping, value))
				{
					return;
				}
				new System.Action<GrapeCity.DataVisualization.Chart._RenderEngineElement, GrapeCity.DataVisualization.Chart.IRegion>((GrapeCity.DataVisualization.Chart._RenderEngineElement __this, GrapeCity.DataVisualization.Chart.IRegion value) => __this._clipping = value)(this, value);
				_onPropertyChanged("clipping");
			}
		}
		private GrapeCity.DataVisualization.Chart.IRenderEngineElementParent _parent;
		/// <summary>
		/// Receives "transform" or "clipping" after the new value is stored. It does nothing here,
		/// and subclasses can override it.
		/// </summary>
		protected virtual void _onPropertyChanged(string propName)
		{
		}
	}
}

/*
 * Models and renders one error bar over a cartesian point. It holds the point's variability (plus,
 * minus and join values) and two template annotations, one for each side. _bindPointView creates
 * both annotations and binds them through proxies of the point's attachment agent manager. Only
 * when both bind to the same agent does the item become attached, with the point view as its
 * parent. Layout, drawing and hit testing do nothing until then, and afterwards act on the plus
 * annotation, the minus annotation or both, as the overlay definition's direction option selects.
 * Conditional formatting rules can overwrite the plus and minus values through the positive and
 * negative properties.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _ErrorBarCartesianOverlayItemView : _CartesianOverlayItemView<IErrorBarCartesianOverlayView>, IErrorBarCartesianOverlayItemView, ICartesianOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, IErrorBarOverlayItemModel, IOverlayItemModel
	{		
		/// <summary>
		/// The point this bar belongs to, fixed at construction; when null, _bindPointView returns
		/// at once and the item never attaches.
		/// </summary>
		private readonly ICartesianPointView _pointView_;
		
		/// <summary>
		/// Source of plus, minus and join; _updateData replaces it without rebinding the
		/// annotations.
		/// </summary>
		private IVariability _varibility_;
		
		/// <summary>
		/// Stays null until _bindPointView runs, which is why _hitTest checks both annotations for
		/// null.
		/// </summary>
		protected _TemplateAnnotation<IShapePrototype> _plusAnnotation;
		
		protected _TemplateAnnotation<IShapePrototype> _minusAnnotation;
		
		public override ElementType type
		{
			get
			{
				return ElementType.ErrorBarOverlayItem;
			}
		}
		
		private bool __filtered_;
		
		public _ErrorBarCartesianOverlayItemView( IErrorBarCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, IVariability varibility, ICartesianPointView pointView ) : base( overlayView, overlayGroupView )
		{
			this._filtered = false;
			this._varibility_ = varibility;
			this._pointView_ = pointView;
		}
		
		public IVariability _varibility( )
		{
			return this._varibility_;
		}
		
		public ICartesianPointView _pointView( )
		{
			return this._pointView_;
		}
		
		public bool _filtered
		{
			get
			{
				return this.__filtered_;
			}
			set
			{
				this.__filtered_ = value;
			}
		}
		
		public bool _attached( )
		{
			// The parent is set only by a successful _bindPointView, so this stays false until
			// binding has worked.
			return this.___parentView is ICartesianPointView;
		}
		
		public IErrorBarCartesianOverlayView _errorBarOverlayView( )
		{
			return this._ownerView;
		}
		
		public double? positive
		{
			get
			{
				// A minus-only bar reports no plus value even if the variability holds one, yet
				// the setter below still writes through.
				if( this._errorBarOverlayView( )._erroBarDefinition( )._option.direction == ErrorBarDirection.Minus )
				{
					return null;
				}
				return this._varibility( ).plus;
			}
			set
			{
				this._varibility( ).setPlus( value );
			}
		}
		
		public double? negative
		{
			get
			{
				// Mirror of positive: a plus-only bar reports null here.
				if( this._errorBarOverlayView( )._erroBarDefinition( )._option.direction == ErrorBarDirection.Plus )
				{
					return null;
				}
				return this._varibility( ).minus;
			}
			set
			{
				this._varibility( ).setMinus( value );
			}
		}
		
		public ErrorBarOrientation orientation
		{
			get
			{
				if( this._errorBarOverlayView( )._isVertical( ) )
				{
					return ErrorBarOrientation.Vertical;
				}
				else
				{
					return ErrorBarOrientation.Horizontal;
				}
			}
		}
		
		/// <summary>
		/// The next layout pass reads the new plus, minus and join values.
		/// </summary>
		public void _updateData( IVariability varibility )
		{
			this._varibility_ = varibility;
		}
		
		protected abstract AttachmentAgentManager _getAttachmentAgentManagerByView( ICartesianPointView pointView );
		
		/// <summary>
		/// Called from layout only when the variability has a join value, after both annotations
		/// were reinitialised.
		/// </summary>
		protected abstract void _createContent( );
		
		public void _bindPointView( )
		{
			if( this._pointView_ == null )
			{
				return;
			}
			// Fresh annotations on each call, so binding again drops the earlier ones.
			this._plusAnnotation = new _TemplateAnnotation<IShapePrototype>( null, null, null );
			this._minusAnnotation = new _TemplateAnnotation<IShapePrototype>( null, null, null );
			AttachmentAgentManager attachmentAgentManager = this._getAttachmentAgentManagerByView( this._pointView_ );
			IAttachmentAgent plusAgent = this._plusAnnotation._bind( new ProxyAttachmentAgentManager( attachmentAgentManager, this ) );
			IAttachmentAgent minusAgent = this._minusAnnotation._bind( new ProxyAttachmentAgentManager( attachmentAgentManager, this ) );
			// Attachment needs both annotations to resolve to one non-null agent; otherwise the
			// parent stays unset and layout, drawing and hit testing stay inert.
			if( plusAgent != null && (object)plusAgent == (object)minusAgent )
			{
				plusAgent._onAttached( this );
				this.___parentView = this._pointView_;
			}
		}
		
		public override void _runConditionalFormatRules( )
		{
			base._runConditionalFormatRules( );
			// The NaN default, used when no rule set the property, fails the isNaN check. The
			// variability changes only when a number is supplied or TypeOf reports the value as
			// undefined.
			double? positive = _AnyTypeUtility._toNumberOrNull( this._innerProperty( "positive", double.NaN, false ) );
			if( !Functions.isNaN( positive ) || Functions.TypeOf( positive ) == "undefined" )
			{
				this.positive = positive;
			}
			double? negative = _AnyTypeUtility._toNumberOrNull( this._innerProperty( "negative", double.NaN, false ) );
			if( !Functions.isNaN( negative ) || Functions.TypeOf( negative ) == "undefined" )
			{
				this.negative = negative;
			}
		}
		
		protected override void _layoutContent( IRender render, IRenderContext context )
		{
			if( !this._attached( ) )
			{
				return;
			}
			// Reset before content is created, so a null join leaves the annotations empty rather
			// than holding last pass's shapes.
			this._plusAnnotation._init( );
			this._minusAnnotation._init( );
			double? join = this._varibility( ).join;
			if( join.HasValue )
			{
				this._createContent( );
			}
			// Only the sides named by the direction get a style and a layout; a Plus bar leaves
			// the minus annotation untouched.
			switch( this._errorBarOverlayView( )._erroBarDefinition( )._option.direction )
			{
				case ErrorBarDirection.Both:
				{
					this._layoutTemplateAnnotation( this._plusAnnotation, render, context );
					this._layoutTemplateAnnotation( this._minusAnnotation, render, context );
					return;
				}
				case ErrorBarDirection.Plus:
				{
					this._layoutTemplateAnnotation( this._plusAnnotation, render, context );
					return;
				}
				case ErrorBarDirection.Minus:
				{
					this._layoutTemplateAnnotation( this._minusAnnotation, render, context );
					return;
				}
			}
		}
		
		private void _layoutTemplateAnnotation( _TemplateAnnotation<IShapePrototype> annotation, IRender render, IRenderContext context )
		{
			this._applyBaseStyleForSubItem( annotation );
			annotation._layout( render, context );
		}
		
		private void _applyBaseStyleForSubItem( IAnnotation annotation )
		{
			// The item's own style is applied over the overlay's annotation style, so item
			// settings win wherever both give a value.
			IStyle finalStyle = _StyleCloneMaker._styleCloneMaker._cloneOf( this._errorBarOverlayView( )._annotationStyle( ) );
			_StyleUtility._applyAllStyle( finalStyle, this.style );
			annotation._applyCustomStyle( finalStyle );
		}
		
		public override bool _isVisible( )
		{
			// A hidden parent point hides its error bar, whatever the item's own visibility.
			IView parentView = this.___parentView;
			if( parentView != null && !parentView._isVisible( ) )
			{
				return false;
			}
			return base._isVisible( );
		}
		
		protected override void _drawView( IRender render, IRenderContext context )
		{
			// Filtered items are still laid out by _layoutContent but are not drawn.
			if( !this._attached( ) || this._filtered )
			{
				return;
			}
			switch( this._errorBarOverlayView( )._erroBarDefinition( )._option.direction )
			{
				case ErrorBarDirection.Both:
				{
					this._drawTemplateAnnotation( this._plusAnnotation, render, context );
					this._drawTemplateAnnotation( this._minusAnnotation, render, context );
					return;
				}
				case ErrorBarDirection.Plus:
				{
					this._drawTemplateAnnotation( this._plusAnnotation, render, context );
					return;
				}
				case ErrorBarDirection.Minus:
				{
					this._drawTemplateAnnotation( this._minusAnnotation, render, context );
					return;
				}
			}
		}
		
		private void _drawTemplateAnnotation( _TemplateAnnotation<IShapePrototype> annotation, IRender render, IRenderContext context )
		{
			annotation._render( render, context );
		}
		
		public override HitTestResult _hitTest( IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction )
		{
			// Items on other z levels are skipped before any geometry test.
			if( this._zLevel != currentZLevel )
			{
				return null;
			}
			if( !this._attached( ) || this._filtered || !this._isVisible( ) )
			{
				return null;
			}
			ErrorBarDirection direction = this._errorBarOverlayView( )._erroBarDefinition( )._option.direction;
			// Plus is tested before minus. If the point lies on the plus stroke and the predicate
			// rejects the result, null is returned without trying the minus stroke.
			if( direction == ErrorBarDirection.Both || direction == ErrorBarDirection.Plus )
			{
				_TemplateAnnotation<IShapePrototype> plusAnnotation = this._plusAnnotation;
				if( plusAnnotation != null && plusAnnotation._containStroke( point ) )
				{
					// The result reports ElementType.OverlayItem, not the ErrorBarOverlayItem
					// value of the type property.
					HitTestResult plusResult = new HitTestResult( point, this, this, ElementType.OverlayItem, null );
					if( prediction == null || prediction.predicate( plusResult ) )
					{
						return plusResult;
					}
					return null;
				}
			}
			if( direction == ErrorBarDirection.Both || direction == ErrorBarDirection.Minus )
			{
				_TemplateAnnotation<IShapePrototype> minusAnnotation = this._minusAnnotation;
				if( minusAnnotation != null && minusAnnotation._containStroke( point ) )
				{
					HitTestResult minusResult = new HitTestResult( point, this, this, ElementType.OverlayItem, null );
					if( prediction == null || prediction.predicate( minusResult ) )
					{
						return minusResult;
					}
					return null;
				}
			}
			return null;
		}
		
		public override IQueryInterface queryInterface( string name )
		{
			// Answers the model interface by name; other names go to the base class.
			if( name == "IErrorBarOverlayItemModel" )
			{
				return this;
			}
			return base.queryInterface( name );
		}
	}
}

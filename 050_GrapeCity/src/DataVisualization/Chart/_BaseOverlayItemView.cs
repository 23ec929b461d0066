/*
 * Abstract base for an overlay item that serves as both its view and its own model. Subclasses
 * supply the parent view, the overlay view and the content layout. Property reads go through a
 * ModelProxy that is created only when queryInterface("IModelProxy") is called. initialize drops
 * that proxy, and until it is requested again, reads return their fallback values. The identity
 * string and the identifier proxy are built on first use and then kept. The hover flag is held
 * locally.
 */
using GrapeCity.DataVisualization.Chart.Style;
using GrapeCity.DataVisualization.Drawing;
using System;
using GrapeCity.DataVisualization.Chart.HitTesting;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseOverlayItemView<TOwnerView> : _BaseView<TOwnerView>, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, IOverlayItemModel where TOwnerView : IView
    {
        #region members

        /// <summary>
        /// Null until _id first runs; it then holds the result of _createIdentityContent for the
        /// rest of this view's life.
        /// </summary>
        string _identityString;
        bool _hover;
        /// <summary>
        /// Set only by queryInterface("IModelProxy") and cleared by initialize, so it may be null
        /// whenever property reads run.
        /// </summary>
        ModelProxy _modelProxy;
        /// <summary>
        /// Built on the first _identifierProxy call and reused afterward.
        /// </summary>
        IIdentifierProxy _identifier;

        #endregion

        #region abstract

        public abstract IView _getParentView();

        protected abstract void _layoutContent(IRender render, IRenderContext context);

        public abstract IOverlayView _getOverlayView();

        #endregion

        #region construction

        public _BaseOverlayItemView(TOwnerView overlayView) : base(overlayView)
        {
        }

        #endregion

        #region virtual

        protected virtual string _createIdentityContent()
        {
            // Hashes a fixed string, so subclasses that need different ids per item must override
            // this.
            return _Util.HashCode("overlay-item");
        }

        #endregion

        #region protected
        protected IIdentifierProxy _identifierProxy()
        {
            if (this._identifier == null)
            {
                this._identifier = new _OverlayItemIdentifierProxy(this);
            }
            return this._identifier;
        }

        protected ModelProxy _proxy()
        {
            return this._modelProxy;
        }

        /// <summary>
        /// Returns the fallback in three cases: there is no proxy, get returns no entry, or
        /// deepInstead is set and the entry's value is null. For example, if the entry for "style"
        /// exists with a null value, the result is null when deepInstead is false and the fallback
        /// when it is true.
        /// </summary>
        protected object _innerProperty(string path, object instead = null, bool deepInstead = false)
        {
            if (this._modelProxy != null)
            {
                var v = this._modelProxy.get(path, true);
                if (v != null)
                {
                    if (deepInstead && v.value == null)
                    {
                        return instead;
                    }
                    return v.value;
                }
                return instead;
            }
            return instead;
        }

        #endregion

        #region public

        #region IView

        public virtual void _layout(IRender render, IRenderContext context)
        {
            this._layoutContent(render, context);
        }

        public virtual void _initializeStyle()
        {
        }

        public virtual void initialize()
        {
            // After this runs, _innerProperty returns its fallback, so style gives null until the
            // proxy is requested again through queryInterface.
            this._modelProxy = null;
        }

        public virtual void _runConditionalFormatRules()
        {
            // A new runner is made on each call, so nothing carries over between runs.
            _OverlayItemConditionalFormattingRuleRunner runner = new _OverlayItemConditionalFormattingRuleRunner();
            runner._apply(this);
        }

        public virtual bool _hasLegend()
        {
            return false;
        }

        public IOverlayItemModel _toOverlayItemModel()
        {
            return this;
        }

        #endregion

        #region IHoverView

        public bool _isHover()
        {
            return this._hover;
        }

        public void _updateHover(bool value)
        {
            // The field is written only when the value actually changes.
            if (this._hover != value)
            {
                this._hover = value;
            }
        }

        #endregion

        #region IIdentityView

        public string _id()
        {
            if (this._identityString == null)
            {
                this._identityString = this._createIdentityContent();
            }
            return this._identityString;
        }

        #endregion

        #region ISupportConditionalFormattingRuleView

        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule evaluates against this view, which also serves as its model.
            rule._evaluate(this);
        }

        public void _afterApplyConditionFormattingRules()
        {
        }


        #endregion

        #region IHitTestableView

        /// <summary>
        /// This always returns null, so these items are never reported by hit testing at this
        /// level.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            return null;
        }

        #endregion

        #endregion

        #region property

        #region IHoverView

        public bool hover
        {
            get
            {
                return this._isHover();
            }
            set
            {
                this._updateHover(value);
            }
        }

        #endregion

        #region ISupportStyle

        public IStyle style
        {
            get
            {
                // With no proxy or no stored value, this returns null instead of an empty style.
                var style = this._innerProperty("style");
                if (style == null)
                {
                    return null;
                }
                // A new style object is built on every read, and the stored value is deep-assigned
                // onto it.
                IStyle styleOut = _StyleUtility._buildStyle();
                _Util.deepAssign(styleOut, style);
                return styleOut;
            }
        }
        #endregion

        #region IOwnedBy

        public IOverlayModel overlay
        {
            get
            {
                // This returns null when the owner view does not also implement IOverlayModel.
                if (this._ownerView is IOverlayModel == false)
                {
                    return null;
                }
                return this._ownerView as IOverlayModel;
            }
        }

        #endregion

        #region IChildOf

        public IViewModel parent
        {
            get
            {
                // This returns null when the subclass's parent view is not an IViewModel.
                var view = this._getParentView();
                if (view is IViewModel)
                {
                    return view as IViewModel;
                }
                return null;
            }
        }

        #endregion

        #region IElementView

        public virtual GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.OverlayItem;
            }
        }

        #endregion

        #endregion

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IModelProxy":
                    // Built on the first request and returned again on later requests, until
                    // initialize clears it.
                    if (this._modelProxy == null)
                    {
                        this._modelProxy = new ModelProxy(this);
                    }
                    return this._modelProxy;
                case "IOverlayItemModel":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }
    }


}

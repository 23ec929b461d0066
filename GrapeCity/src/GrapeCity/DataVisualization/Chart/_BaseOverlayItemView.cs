/*
 * Provides the shared base for one item drawn on a chart overlay, serving as both its view and its
 * model. Layout passes from _layout to the subclass's _layoutContent, while the identity string
 * and the identifier proxy are built lazily on first request and then cached. A ModelProxy is
 * created only when queryInterface is asked for "IModelProxy" and is dropped again by initialize.
 * _innerProperty and style read through that proxy, so they yield data only after that request.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;

    using GrapeCity.DataVisualization;
    using Microsoft.VisualBasic.CompilerServices;



    using Microsoft.VisualBasic;

    /// <summary>
    ///  overlay item
    /// </summary>
    public abstract class _BaseOverlayItemView<TOwnerView> : _BaseView<TOwnerView>, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, IOverlayItemModel where TOwnerView : IView

    {
        public _BaseOverlayItemView(TOwnerView overlayView) : base(overlayView)
        {
        }

        protected virtual string _createIdentityContent()
        {
            // Every instance that does not override this gets the same id, because the hash input
            // is a fixed string; overriding it is how an item gets its own identity.
            return _Util.HashCode("overlay-item");
        }

        private string n__id;
        public string _id()

        {
            // The id is computed on first request and cached, so _createIdentityContent runs once
            // per instance unless it returns null.
            if (this.n__id == null)
                this.n__id = _createIdentityContent();
            return this.n__id;
        }

        /// <summary>
        ///  overlay item content
        /// </summary>
        protected abstract void _layoutContent(IRender render, IRenderContext context);

        public virtual void _layout(IRender render, IRenderContext context)

        {
            _layoutContent(render, context);
        }

        public abstract IView _getParentView();

        private IIdentifierProxy n__identifierView;

        protected IIdentifierProxy _identifierProxy()

        {
            // Built on first request and reused afterwards, so every caller shares one proxy bound
            // to this item.
            if (n__identifierView == null)
                n__identifierView = new _OverlayItemIdentifierProxy(this);
            return n__identifierView;
        }


        private bool n__hover = false;


        /// <summary>
        /// hover
        /// </summary>
        public bool hover

        {
            get

            {
                // Reads and writes the same flag as _isHover and _updateHover, so both paths stay
                // consistent.
                return _isHover();
            }

            set

            {
                _updateHover(value);
            }
        }

        private ModelProxy n__proxy;
        public virtual void _initializeStyle()

        {
        }

        /// <summary>
        /// This is handler method for View.initialize method.
        /// </summary>
        public virtual void initialize()

        {
            // After this, _innerProperty returns its fallback and style returns null until
            // queryInterface("IModelProxy") creates a new proxy.
            this.n__proxy = null;
        }

        protected ModelProxy _proxy()

        {
            return this.n__proxy;
        }

        protected object _innerProperty(string path, object instead = null, bool deepInstead = false)

        {
            // The fallback is returned when there is no proxy or no result for the path. Example:
            // a path that resolves to null returns null when deepInstead is false, but returns
            // instead when it is true.
            if (this.n__proxy == null)
                return instead;
            PropertyValueResult r = this.n__proxy.GetValue(path, true);
            if (r == null)
                return instead;
            if (!deepInstead)
                return r.value;
            if (r.value != null)
                return r.value;
            return instead;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has legend.
        /// </summary>
        /// <returns></returns>
        public virtual bool _hasLegend()

        {
            return false;
        }

        public virtual void _runConditionalFormatRules()

        {
            _OverlayItemConditionalFormattingRuleRunner runner = new _OverlayItemConditionalFormattingRuleRunner();
            runner._apply(this);
        }

        public IOverlayModel overlay

        {
            get

            {
                // Yields null when the owner view does not implement IOverlayModel.
                if (this._ownerView is IOverlayModel)
                    return (IOverlayModel)this._ownerView;
                return null;
            }
        }

        public IViewModel parent

        {
            get

            {
                IView pv = _getParentView();
                if (pv is IViewModel)
                    return (IViewModel)pv;
                return null;
            }
        }

        public IStyle style

        {
            get

            {
                object r = _innerProperty("style");
                if (r == null)
                    return null;
                // A new style object is built on each read and the stored value is assigned onto
                // it, so each call returns a different instance.
                IStyle s = _StyleUtility._buildStyle();
                _Util.deepAssign(s, r);
                return s;
            }
        }

        public override IQueryInterface queryInterface(string name)

        {
            // "IOverlayItemModel" returns the item itself, while "IModelProxy" creates the proxy
            // on demand.
            if (name == "IOverlayItemModel")
                return this;
            else if (name == "IModelProxy")
            {
                if (n__proxy == null)
                    this.n__proxy = new ModelProxy(this);
                return this.n__proxy;
            }
            return base.queryInterface(name);
        }

        public abstract IOverlayView _getOverlayView();

        public virtual GrapeCity.DataVisualization.Options.ElementType ElementKind

        {
            get

            {
                return GrapeCity.DataVisualization.Options.ElementType.OverlayItem;
            }
        }

        public IOverlayItemModel _toOverlayItemModel()

        {
            return this;
        }


        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)

        {
            // Lets a single rule evaluate against this item as its model.
            rule._evaluate(this);
        }

        public void _afterApplyConditionFormattingRules()

        {
        }

        public bool _isHover()
        {
            return n__hover;
        }

        public void _updateHover(bool value)
        {
            // The assignment happens only when the value changes, and nothing else is triggered
            // here.
            if (n__hover != value)
            {
                this.n__hover = value;
            }
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // The base item reports no hit for any point.
            return null;
        }
    }
}

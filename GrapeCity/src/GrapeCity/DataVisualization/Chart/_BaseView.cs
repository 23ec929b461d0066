/*
 * Supplies the default behaviour of a chart view that is drawn in z-level passes. Rendering skips
 * a hidden view and records each positive z-level it meets in the render context's `_zLevels`
 * list. It draws only when that level matches the context's `_currentZLevel`; otherwise it still
 * renders its children, which may belong to the current level. Subclasses override the class-name,
 * clipping, drawing, children and hit-test hooks.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseView<TOwnerView> : IView where TOwnerView : IView
    {

        protected readonly TOwnerView _ownerView;
        /// <summary>
        /// A new view starts with no transform, visible, at z-level 0 and z-index 0; level 0 is
        /// never added to `_zLevels`.
        /// </summary>
        public _BaseView(TOwnerView ownerView)
        {
            this._transform = null;
            this._visible = true;
            this._ownerView = ownerView;
            this._zLevel = 0;
            this._zIndex = 0;
        }

        /// <summary>
        /// Null class name, null clipping and the null `_transform` are passed straight to
        /// `drawGroup` unless overridden.
        /// </summary>
        protected virtual string _getClassName()
        {
            return null;
        }

        protected virtual IRegion _getClipping()
        {
            return null;
        }

        protected virtual void _drawView(IRender render, IRenderContext context)
        {
        }

        protected virtual void _renderChildren(IRender render, IRenderContext context)
        {
        }

        private IMatrix transformValue;
        public IMatrix _transform
        {
            get
            {
                return this.transformValue;
            }
            set
            {
                this.transformValue = value;
            }
        }

        private bool visibleValue;
        public bool _visible
        {
            get
            {
                return this.visibleValue;
            }
            set
            {
                this.visibleValue = value;
            }
        }

        private int zLevelValue;
        public int _zLevel
        {
            get
            {
                return this.zLevelValue;
            }
            set
            {
                this.zLevelValue = value;
            }
        }

        private int zIndexValue;
        public int _zIndex
        {
            get
            {
                return this.zIndexValue;
            }
            set
            {
                this.zIndexValue = value;
            }
        }

        public IView _getOwnerView()
        {
            return this._ownerView;
        }

        public virtual bool _isVisible()
        {
            return this._visible;
        }

        /// <summary>
        /// The state object is built before the visibility check, so the `drawGroup` callback can
        /// reach this view, render and context.
        /// </summary>
        public virtual void _render(IRender render, IRenderContext context)
        {
            RenderState2 state = new RenderState2();
            state.View = this;
            state.Context = context;
            state.Render = render;
            if (!this._isVisible())
            {
                return;
            }
            // Each level is recorded once: with `_zLevels` [1] and `_zLevel` 2 the list becomes
            // [1, 2], and a second view at level 2 leaves it unchanged.
            if (this._zLevel > 0 && ArrayExtension.indexOf<int>(state.Context._zLevels, this._zLevel) == -1)
            {
                ArrayExtension.push<int>(state.Context._zLevels, this._zLevel);
            }
            // At a non-matching level nothing of this view is drawn and no group is opened, but
            // descent into children continues.
            if (this._zLevel != state.Context._currentZLevel)
            {
                this._renderChildren(state.Render, state.Context);
                return;
            }
            state.Render.drawGroup(
                this._getClassName(), this._getClipping(), this._transform,
                new CallbackGroupContentDraw(state.DrawContent)
                );
        }

        /// <summary>
        /// Holds the view, context and render for the group callback.
        /// </summary>
        private sealed class RenderState2
        {
            public _BaseView<TOwnerView> View;
            public IRenderContext Context;
            public IRender Render;
            public RenderState2()
            {
            }

            /// <summary>
            /// Own content is drawn first, so children paint over it.
            /// </summary>
            internal void DrawContent(IRender render)
            {
                View._drawView(render, this.Context);
                View._renderChildren(this.Render, this.Context);
            }
        }

        /// <summary>
        /// The default reports no hit by returning null.
        /// </summary>
        public virtual HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            return null;
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}

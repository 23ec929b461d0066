/*
 * Static helpers that take a view, query it for the IControlAsOwnerModel interface, and return one
 * of that owner's parts: the control, the DOM element manager, the element event handler proxy or
 * the host element proxy. Each returns null when the view does not expose that interface. _render
 * goes further, through the control's graphics render to the renderer of its default surface.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;

using GrapeCity.DataVisualization.TypeScript;

// ReSharper disable InconsistentNaming
namespace GrapeCity.DataVisualization.Chart
{
    // dv view utility
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class _DvViewUtility
    {

        public static IControl _control(IDvView view)
        {
            // The as-cast yields null when queryInterface returns anything else, so a view that is
            // not an owner model falls through to the null return.
            var ownerView = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;

            if (ownerView != null)
            {
                return ownerView._control;
            }

            return null;
        }

        public static IDomElementManager _domManager(IDvView view)
        {
            var ownerView = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;
            if (ownerView != null)
            {
                return ownerView._domElementManager;
            }

            return null;
        }

        public static IElementEventHandlerProxy _elementEventHandlerProxy(IDvView view)
        {
            var ownerView = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;
            if (ownerView != null)
            {
                return ownerView._elementEventHandlerProxy;
            }

            return null;
        }

        public static IElementProxy _elementProxy(IDvView view)
        {
            var ownerView = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;
            if (ownerView != null)
            {
                return ownerView._hostElementProxy;
            }

            return null;
        }

        public static IRender _render(IDvView view)
        {
            // Null comes back if either the control or its graphics render is missing.
            var control = _control(view);

            if (control != null)
            {
                var render = control._graphicsRender();

                if (render != null)
                {
                    return render.defaultSurfaceRender()._render();
                }
            }

            return null;
        }
    }
}

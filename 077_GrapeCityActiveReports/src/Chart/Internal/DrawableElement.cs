/*
 * Base for elements that raise PreDraw and PostDraw around their drawing and bracket it with the
 * element's anti-alias mode. RaisePreDraw sets the mode before notifying handlers, and
 * RaisePostDraw resets it after the handlers run, even if one of them throws.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal abstract class DrawableElement : ElementBase, IDrawEventSource
    {
        protected DrawableElement() : base() { }

        public event DeviceDrawEventHandler PreDraw;
        public event DeviceDrawEventHandler PostDraw;

        public AntiAliasMode AAMode
        {
            get { return antiAliasMode; }
            set { antiAliasMode = value; }
        }

        protected void RaisePreDraw(ProjectionRenderer device)
        {
            device.SetAntiAliasMode(antiAliasMode);

            if (PreDraw != null)
                PreDraw(this, device);
        }

        /// <summary>
        /// Callers must pair this with RaisePreDraw so that each set of the mode is matched by a
        /// reset.
        /// </summary>
        protected void RaisePostDraw(ProjectionRenderer device)
        {
            try
            {
                if (PostDraw != null)
                    PostDraw(this, device);
            }
            finally
            {
                device.ResetAntiAliasMode(antiAliasMode);
            }
        }

        protected AntiAliasMode antiAliasMode;
    }
}

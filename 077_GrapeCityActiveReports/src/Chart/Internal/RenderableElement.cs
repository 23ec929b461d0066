using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Base class for chart drawable things
    /// </summary>
    internal abstract class RenderableElement : InteractiveElement
    {
        protected RenderableElement()
        {
        }

        /// <summary>
        /// Calculates layout and prepares the element for DrawAll() method
        /// If there is not enough space on a device a NotEnoughSpaceException should be thrown
        /// </summary>
        public abstract void Prepare(ProjectionRenderer device);

        /// <summary>
        /// Draws all elements and layers
        /// </summary>
        public void DrawAll(ProjectionRenderer device)
        {
            // to pretransform
            PreTransform(device);

            RaisePreDraw(device);

            DrawContent(device);

            RaisePostDraw(device);
        }

        protected abstract void DrawContent(ProjectionRenderer device);

        /// <summary>
        /// Sets the value of the <see cref="BoundRect"/> property
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="rc">Rectangle</param>
        public virtual void SetBoundRect(ProjectionRenderer device, RectangleF rc)
        {
            boundRect = rc;
        }

        /// <summary>
        /// Retrieves the edges associated with the element content without decorations.
        /// </summary>
        public RectangleF BoundRect => boundRect;

        /// <summary>
        /// Empty by default. Override it to change the device before PreDraw runs.
        /// </summary>
        protected virtual void PreTransform(ProjectionRenderer device)
        {
        }

        /// <summary>
        /// Visible is not checked here. Containers such as DockPanel skip hidden elements
        /// themselves.
        /// </summary>
        public bool Visible = true;
        protected RectangleF boundRect = new RectangleF(0, 0, 0, 0);
    }
}

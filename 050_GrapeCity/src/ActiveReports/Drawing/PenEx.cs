/*
 * Abstract pen description in which subclasses supply cloning and storage for color, width, dash
 * style and pattern, alignment, caps and line join.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing
{
    public abstract class PenEx : ICloneable, IDisposable
    {
        public abstract object Clone();
        public abstract Color Color { get; set; }
        public abstract float Width { get; set; }
        public abstract PenStyleEx DashStyle { get; set; }
        public abstract float[] DashPattern { get; set; }
        public abstract PenAlignment Alignment { get; set; }
        public abstract LineCap StartCap { get; set; }
        public abstract LineCap EndCap { get; set; }
        public abstract DashCap DashCap{ get; set; }
        public abstract LineJoin LineJoin { get; set; }
        /// <summary>
        /// Does nothing here, so subclasses that hold resources must override it.
        /// </summary>
        public virtual void Dispose()
        {
            
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Represents the basic UI for a collection of related UI glyphs in a Windows Forms 
	/// Designer user-interface (UI)
	/// </summary>
	/// 
	/// <remarks>
	/// The <see cref="Adorner"/> class is a collection of glyphs. This allows you as the 
	/// designer implementor to associate any number of related glyphs with a given adorner. 
	/// For example, you could have an adorner that represents the handles on a component. 
	/// This adorner would have eight glyphs in its collection, each corresponding to the 
	/// location of one handle.
	/// </remarks>
	/// 
	/// <seealso cref="Glyph"/>
	/// <seealso cref="BehaviorService"/>
	/// 
    public sealed class Adorner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Adorner"/> class and 
        /// associates it with the specified <see cref="BehaviorService"/>.
        /// </summary>
        /// 
        /// <param name="behaviorService">The behavior service to associate this adorner with.</param>
        public Adorner(BehaviorService behaviorService)
            : this()
        {
            // Without a behavior service the Invalidate overloads have no graphics to paint on.
            BehaviorService = behaviorService;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Adorner"/> class.
        /// </summary>        
        public Adorner()
        {
            // Every adorner starts with an empty glyph collection and enabled, whichever
            // constructor is used.
            Glyphs = new GlyphCollection();
            Enabled = true;
        }

        /// <summary>
        /// Gets or sets the behavior service associated with this adorner.
        /// </summary>
        public BehaviorService BehaviorService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets the glyphs of this adorner.
        /// </summary>
        public GlyphCollection Glyphs { get; private set; }

        /// <summary>
        /// Invalidates drawing information for this instance.
        /// </summary>
        /// <overloads>
        /// Updates graphics on behavior service's adorner window graphics.
        /// </overloads>
        public void Invalidate()
        {
            // Passes Rectangle.Empty as the clip rectangle, so each glyph is handed an empty
            // rectangle and must decide for itself what to repaint.
            Invalidate(Rectangle.Empty);
        }

        /// <summary>
        /// Invalidates drawing information for the specified rectangle.
        /// </summary>
        /// <param name="rectangle">A <see cref="Rectangle"/>  that represents the rectangular area of the client area. of the control to be redrawn.</param>
		public void Invalidate(Rectangle rectangle)
		{
			// A detached adorner has no adorner window, so invalidation quietly does nothing.
			if (BehaviorService == null)
			{
				return;
			}

            Graphics graphics = BehaviorService.AdornerWindowGraphics;
			// Glyphs paint immediately, in collection order, on the shared adorner window
			// graphics, so a later glyph draws over an earlier one where they overlap.
			foreach (Glyph glyph in Glyphs)
			{
                glyph.Paint(new PaintEventArgs(graphics, rectangle));
			}
		}

        /// <summary>
        /// Invalidates drawing information for the specified region.
        /// </summary>
        /// <param name="region">A <see cref="Region"/> of the client area of the control to invalidate.</param>
        public void Invalidate(Region region)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            // Like the rectangle overload, this one does nothing without a BehaviorService.
            if (BehaviorService == null)
            {
                return;
            }
            RectangleF boundf = region.GetBounds(BehaviorService.AdornerWindowGraphics);
            // The casts truncate toward zero, so fractional bounds such as X 10.7 and width 20.9
            // become X 10 and width 20, and the rectangle can end up slightly smaller than the
            // region.
            Rectangle bound = new Rectangle((int)boundf.Left, (int)boundf.Top, (int)boundf.Width, (int)boundf.Height);

            Invalidate(bound);
        }
    }
}

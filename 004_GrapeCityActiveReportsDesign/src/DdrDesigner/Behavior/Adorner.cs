using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Represents an object that holds a <see cref="GlyphCollection"/>.
	/// This class can not be inherited.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Adorner
	{
		/// <summary>
		/// Synthesize an adornment object used to display glyphs.
		/// </summary>
		/// <param name="behaviorService">The BehaviorService responsible.</param>
		public Adorner(BehaviorService behaviorService) : this()
		{
			this.BehaviorService = behaviorService;
		}

		/// <summary>
		/// Default constructor of <see cref="Adorner"/> class.
		/// </summary>
		public Adorner()
		{
			this.Glyphs = new GlyphCollection();
			this.Enabled = true;
		}

		/// <summary>
		/// BehaviorService that created and manages the Adorner.
		/// </summary>
		public BehaviorService BehaviorService { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether behaviors in the adorner are active.
		/// </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets the collection of <see cref="Glyph"/> objects maintained by this providers.
		/// </summary>
		public GlyphCollection Glyphs { get; private set; }

		/// <summary>
		/// Invalidates this window and all contained glyphs.
		/// </summary>
		public void Invalidate()
		{
			// An empty rectangle is passed as the clip, so every glyph gets painted.
			this.Invalidate(new Rectangle());
		}

		/// <summary>
		/// Causes a paint message to be sent to the window if any part of the rectangle intersects it, or any glyph intersects the paint area.
		/// </summary>
		/// <param name="rectangle">The rectangle expressed in adorner window coordinates.</param>
		public void Invalidate(Rectangle rectangle)
		{
			// Without a behavior service there is no adorner window graphics to paint on, so the
			// call does nothing.
			if (this.BehaviorService == null) return;
			Graphics graphics = this.BehaviorService.AdornerWindowGraphics;
			foreach (Glyph glyph in Glyphs)
			{
				// Glyphs are painted directly with the window graphics rather than queued through
				// a paint message.
				glyph.Paint(new PaintEventArgs(graphics, rectangle));
			}
		}

		/// <summary>
		/// Causes a paint message to be sent to the window if any part of the region intersects it, or any glyph intersects the paint area.
		/// </summary>
		/// <param name="region">The Region of the window to invalidate, in adorner window coordinates.</param>
		public void Invalidate(Region region)
		{
			if (region == null)
				throw new ArgumentNullException("region");
			if (this.BehaviorService == null) return;
			RectangleF bounds = region.GetBounds(BehaviorService.AdornerWindowGraphics);
			// Casting to int truncates, so a region from 10.7 to 20.2 becomes left 10, width 9,
			// which may drop a partial pixel at the edge.
			Rectangle tmpRect = new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);			
			this.Invalidate(tmpRect);
		}
	}
}

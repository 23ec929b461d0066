using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>Represents an area of the form that uses <see cref="System.Windows.Forms.Cursor" /> objects to give the user interface cues, and that can be used to customize the user experience of a particular design component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Adorner
	{
		/// <summary>Initializes a new instance of the <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> class.</summary>
		/// <param name="behaviorService">A <see cref="T:System.ComponentModel.Design.BehaviorService" /> that this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> belongs to.</param>
		public Adorner(BehaviorService behaviorService) : this()
		{
			this.BehaviorService = behaviorService;
		}

		/// <summary>Initializes a new instance of the <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> class.</summary>
		public Adorner()
		{
			this.Glyphs = new GlyphCollection();
			this.Enabled = true;
		}

		/// <summary>Gets or sets a <see cref="T:System.ComponentModel.Design.BehaviorService" /> instance that this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> belongs to.</summary>
		/// <returns>The <see cref="T:System.ComponentModel.Design.BehaviorService" /> instance that this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> belongs to.</returns>
		public BehaviorService BehaviorService { get; set; }

		/// <summary>Gets or sets a value indicating whether this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> is enabled.</summary>
		/// <returns>
		///     <see langword="true" /> if this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> should be used; otherwise, <see langword="false" />. </returns>
		public bool Enabled { get; set; }

		/// <summary>Gets or <see cref="T:System.ComponentModel.Design.Behavior.GlyphCollection" />  associated with this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" />.</summary>
		/// <returns>The <see cref="T:System.ComponentModel.Design.Behavior.GlyphCollection" /> that defines how this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> responds to user input.</returns>
		public GlyphCollection Glyphs { get; private set; }

		/// <summary>Forces the parent <see cref="T:System.ComponentModel.Design.BehaviorService" /> to repaint all areas that this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> has invalidated.</summary>
		public void Invalidate()
		{
			// An empty rectangle is passed on to each glyph's Paint call as the clip area.
			this.Invalidate(default(Rectangle));
		}

		/// <summary>Forces the parent <see cref="T:System.ComponentModel.Design.BehaviorService" /> to repaint the specified area that this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> has invalidated.</summary>
		/// <param name="rectangle">The <see cref="T:System.Drawing.Rectangle" /> that defines the area to be repainted. </param>
		public void Invalidate(Rectangle rectangle)
		{
			// An adorner not yet attached to a service has no window graphics to paint on, so
			// invalidation does nothing.
			if (this.BehaviorService == null)
			{
				return;
			}
			Graphics adornerWindowGraphics = this.BehaviorService.AdornerWindowGraphics;
			// Glyphs are painted straight onto the adorner window graphics in collection order, so
			// later glyphs draw over earlier ones.
			foreach (object obj in this.Glyphs)
			{
				((Glyph)obj).Paint(new PaintEventArgs(adornerWindowGraphics, rectangle));
			}
		}

		/// <summary>Forces the parent <see cref="T:System.ComponentModel.Design.BehaviorService" /> to repaint the specified area that this <see cref="T:System.ComponentModel.Design.Behavior.Adorner" /> has invalidated.</summary>
		/// <param name="region">The <see cref="T:System.Drawing.Region" /> that defines the area to be repainted. </param>
		/// <exception cref="T:System.ArgumentNullException">
		///         <paramref name="region" /> is <see langword="null" />. </exception>
		public void Invalidate(Region region)
		{
			if (region == null)
			{
				throw new ArgumentNullException("region");
			}
			if (this.BehaviorService == null)
			{
				return;
			}
			// Like the rectangle overload, this one does nothing without a BehaviorService, and it
			// reads its graphics before delegating.
			RectangleF bounds = region.GetBounds(this.BehaviorService.AdornerWindowGraphics);
			// Bounds are truncated toward zero, not rounded; a region spanning 10.7 to 20.9
			// becomes left 10, width 10, which can drop a partial pixel at the far edge.
			Rectangle rectangle = new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
			this.Invalidate(rectangle);
		}
	}
}

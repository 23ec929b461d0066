/*
 * Provides the design-time designer for a part item in a page report. The designer's glyph is
 * created the first time ControlGlyph is read. It paints a system-colored background, a raised 3D
 * border when the item is not bound, and a caption built from the item's Library and ReportPart.
 * It then paints the base glyph on top. CopyReportItemProperties copies only KeepTogether, and
 * only from another PartItem.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[ToolboxItem(false)]
	public sealed class PartItemDesigner: ReportItemDesigner
	{
		/// <summary>
		/// Cached glyph; stays null until ControlGlyph is first read.
		/// </summary>
		private PartItemGlyph _controlGlyph;

		internal PartItem ReportItem => Component as PartItem;

		/// <summary>
		/// Returns the behavior glyph for this designer.
		/// </summary>
		public override GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph ControlGlyph
		{
			get
			{
				// The glyph is created once per designer, so BehaviorService must be usable by the
				// first read.
				if (_controlGlyph == null)
				{
					_controlGlyph = new PartItemGlyph(BehaviorService, this);
				}
				return _controlGlyph;
			}
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Reads Site.Name, so the component must already be sited when Initialize runs.
			AccessibleName = component.Site.Name;
		}

		/// <summary>
		/// copies the properties of a report item to this item
		/// </summary>
		/// <param name="fromItem">the item to copy properties from</param>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// Sources that are not PartItems are ignored, and KeepTogether is the only property
			// copied.
			if (!(fromItem is PartItem pi))
				return;

			if (ReportItem == null)
				return;

			ReportItem.KeepTogether = pi.KeepTogether;
		}


		private sealed class PartItemGlyph: ControlBodyGlyph
		{
			private readonly PartItemDesigner _designer;
			public PartItemGlyph(BehaviorService b, PartItemDesigner designer) : base(b, designer, null)
			{
				this._designer = designer;
			}

			private PartItemDesigner Designer => _designer;

			public override void Paint(PaintEventArgs e)
			{
				using (Brush backgroundBrush = GetBackgroundBrush())
				{
					e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);


					// The raised border is drawn only when IsBound returns false; bound items get
					// just the background and the caption.
					if (!ReportDesignHelpers.IsBound(this, out ReportItemDesigner boundDesigner))
					{
						ControlPaint.DrawBorder3D(e.Graphics, e.ClipRectangle, Border3DStyle.RaisedOuter);
					}

					DrawCaption(e);
				}

				// Called after the custom drawing, so anything the base glyph paints appears over
				// the background and caption.
				base.Paint(e);
			}

			private void DrawCaption(PaintEventArgs e)
			{
				// A null Library or ReportPart becomes an empty string, so the format call always
				// receives text for both slots.
				string caption = string.Format(
					CommonResources.PartItemText,
					this.Designer.ReportItem.Library != null ? this.Designer.ReportItem.Library : "",
					this.Designer.ReportItem.ReportPart != null ? this.Designer.ReportItem.ReportPart : "");
				using (Brush foregroundBrush = GetForegroundBrush())
				using (Font captionFont = GetCaptionFont())
				{
					Rectangle bounds = e.ClipRectangle;

					// Passing the bounds width makes the measured text wrap to that width, so
					// minSize.Width never exceeds it for normal strings.
					SizeF minSize = e.Graphics.MeasureString(caption, captionFont, bounds.Width);
					RectangleF textRect;
					// For example, with bounds 200x100 at (0,0) and measured text 80x14, the text
					// rect is (60, 43, 80, 14); if the text is too tall, the whole clip rectangle
					// is used instead.
					if (minSize.Height <= bounds.Height && minSize.Width <= bounds.Width)
					{
						// if text fits we are vertically and horizontally centering the text
						textRect = new RectangleF(
							bounds.Left + (bounds.Width / 2f - minSize.Width / 2f),
							bounds.Top + (bounds.Height / 2f - minSize.Height / 2f),
							minSize.Width,
							minSize.Height);
					}
					else
						textRect = bounds;

					e.Graphics.DrawString(caption, captionFont, foregroundBrush, textRect);
				}
			}

			/// <summary>
			/// Each helper returns a new GDI object that the caller disposes through its using
			/// block.
			/// </summary>
			private Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			}

			private Brush GetForegroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText));
			}

			private Font GetCaptionFont()
			{
				return new Font(FontFamily.GenericSansSerif.Name, 8f);
			}
		}
	}
}

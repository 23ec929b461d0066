/*
 * Designer for part items whose glyph paints a placeholder: a control-coloured fill, a raised
 * border when the item is not bound, and a caption naming the item's library and report part,
 * centred when it fits. Copying properties from another part item transfers only KeepTogether.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.EditorServices.Value;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.ToolboxItem(false)]
	internal sealed class PartItemDesigner : ReportItemDesigner
	{
		internal PartItem ReportItem => Component as PartItem;

		public override Glyph ControlGlyph
		{
			get
			{
				if (_controlGlyph == null)
				{
					_controlGlyph = new PartItemGlyph(this.BehaviorService, this);
				}
				return _controlGlyph;
			}
		}

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);
			this.AccessibleName = component.Site.Name;
		}

		public override void CopyReportItemProperties(ReportItem source)
		{
			// Returns without copying when this designer has no PartItem or the source is another
			// kind of item.
			if (ReportItem == null || !(source is PartItem sourceItem))
				return;

			ReportItem.KeepTogether = sourceItem.KeepTogether;
		}

		#region Glyph
		private class PartItemGlyph : ControlBodyGlyph
		{
			public PartItemGlyph(BehaviorService behaviorService, PartItemDesigner designer)
				: base(behaviorService, designer)
			{
				this._designer = designer;
			}

			private PartItemDesigner Designer => _designer as PartItemDesigner;

			public override void Paint(PaintEventArgs e)
			{
				using (var backgroundBrush = this.GetBackgroundBrush())
				{
					e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);

					if (!Win.Internal.DesignerHelper.IsBound(this, out var _))
						ControlPaint.DrawBorder3D(e.Graphics, e.ClipRectangle, Border3DStyle.RaisedOuter);

					DrawCaption(e);
				}
				// Base painting runs after the fill, border and caption, so anything it draws
				// lands on top of them.
				base.Paint(e);
			}
						
			private void DrawCaption(PaintEventArgs e)
			{
				string text = global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PartItemText;
				// Missing names are replaced by empty text so the caption still formats.
				string library = Designer.ReportItem.Library ?? "";
				string part = Designer.ReportItem.ReportPart ?? "";
				string txt = string.Format(text, library, part);

				using (var foreBrush = this.GetForegroundBrush())
				using (var captionFont = this.GetCaptionFont())
				{
					var clipRectangle = e.ClipRectangle;
					// Measuring with the clip width as the limit wraps long text, so overflow
					// mostly shows up as extra height.
					var textSize = e.Graphics.MeasureString(txt, captionFont, clipRectangle.Width);
					RectangleF layoutRectangle;

					if (textSize.Height > clipRectangle.Height || textSize.Width > clipRectangle.Width)
						layoutRectangle = clipRectangle;
					else
					{
						// Centres the text in the clip: for a 200 by 100 clip and an 80 by 20
						// text, the box starts 60 across and 40 down from the clip's corner.
						layoutRectangle = new RectangleF(
							clipRectangle.Left + (clipRectangle.Width / 2f - textSize.Width / 2f),
							clipRectangle.Top + (clipRectangle.Height / 2f - textSize.Height / 2f),
							textSize.Width, textSize.Height);
					}

					e.Graphics.DrawString(txt, captionFont, foreBrush, layoutRectangle);
				}
			}

			/// <summary>
			/// Each helper returns a new GDI object that the caller must dispose, as the using
			/// blocks above do.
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
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}
		#endregion
	}
}

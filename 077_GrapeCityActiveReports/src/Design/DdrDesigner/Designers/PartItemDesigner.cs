/*
 * Gives a part item on the report design surface its designer. The item is drawn as a
 * control-coloured box with a caption naming its library and report part. The designer's
 * accessible name is the component's site name. The glyph is created on first access and cached,
 * so every paint reuses it. Property copying carries only KeepTogether.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Designer class for the <see cref="PartItem" />
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class PartItemDesigner : ReportItemDesigner
	{
		internal PartItem ReportItem
		{
			get { return Component as PartItem; }
		}

		private PartItemGlyph _controlGlyph;
		public override Glyph ControlGlyph
		{
			get
			{
				// Created on first access, since BehaviorService may not be ready before
				// Initialize has run.
				if (_controlGlyph == null)
					_controlGlyph = new PartItemGlyph(BehaviorService, this);
				return _controlGlyph;
			}
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
		}

		/// <summary>
		/// Takes KeepTogether from the given item and applies it to this designer's item. Nothing
		/// is copied if either side is not a PartItem.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem copy)
		{
			var tb = copy as PartItem;
			if (ReportItem == null || tb == null)
				return;
			ReportItem.KeepTogether = tb.KeepTogether;
		}

		private sealed class PartItemGlyph : ControlBodyGlyph
		{
			private readonly PartItemDesigner _designer;

			public PartItemGlyph(BehaviorService behaviorService, PartItemDesigner designer)
				: base(behaviorService, designer, null)
			{
				_designer = designer;
			}

			PartItemDesigner Designer
			{
				get { return _designer; }
			}

			/// <summary>
			/// Fills the clip area with the control colour and draws a raised 3D border only when
			/// the item is not bound. It then draws the caption, and the base glyph paints last, on
			/// top.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				using (Brush backBrush = GetBackgroundBrush())
				{
					pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);
					ReportItemDesigner designer;
					if (!DesignerHelpers.IsBound(this, out designer))
						ControlPaint.DrawBorder3D(pe.Graphics, pe.ClipRectangle, Border3DStyle.RaisedOuter);
					DrawCaption(pe);
				}
				base.Paint(pe);
			}

			private void DrawCaption(PaintEventArgs pe)
			{
				// Null library or part names become empty strings, so the format never prints
				// "null".
				string content = string.Format(CommonResources.PartItemText, Designer.ReportItem.Library ?? "", Designer.ReportItem.ReportPart ?? "");
				using (Brush forgroundBrush = GetForegroundBrush())
				{
					using (Font captionFont = GetCaptionFont())
					{
						Rectangle rect = pe.ClipRectangle;
						var tSize = pe.Graphics.MeasureString(content, captionFont, rect.Width);
						// The text is centred only if it fits. With a 200x40 clip and text
						// measured at 100x12, it starts at Left+50 and Top+14. Otherwise it wraps
						// inside the whole clip rectangle.
						var r = tSize.Height <= rect.Height && tSize.Width <= rect.Width ? new RectangleF(rect.Left + rect.Width / 2f - tSize.Width / 2,
							rect.Top + rect.Height / 2f - tSize.Height / 2, tSize.Width, tSize.Height) : (RectangleF)rect;
						pe.Graphics.DrawString(content, captionFont, forgroundBrush, r);
					}
				}
			}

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
	}
}

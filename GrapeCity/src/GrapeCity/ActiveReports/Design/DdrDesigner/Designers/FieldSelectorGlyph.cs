/*
 * Base glyph for report items that show a field-selector icon in their top-right corner. It
 * computes the icon rectangle and shows a hand cursor over it while the icon is visible. The icon
 * image is created once, then cached and scaled for the current DPI.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal abstract class FieldSelectorGlyph : ControlBodyGlyph
	{
	    private const int ImagePadding = 1;

		private Bitmap _fieldSelectorBitmap;

		protected FieldSelectorGlyph(BehaviorService beh, ReportItemDesigner rid) : base(beh, rid, null) { }

		public Rectangle FieldSelectorBounds
		{
			get
			{
				// The icon sits one pixel inside the top-right corner. With Bounds.Right 300, Top
				// 50 and a 17-pixel bitmap, the rectangle is (282, 51, 17, 17). Without a designer
				// it is empty.
				return ComponentDesigner == null ? new Rectangle() :
					new Rectangle(
						this.Bounds.Right - (FieldSelectorBitmap.Width + ImagePadding),
						this.Bounds.Top + ImagePadding,
						FieldSelectorBitmap.Width, FieldSelectorBitmap.Height);
			}
		}

		protected Bitmap FieldSelectorBitmap => _fieldSelectorBitmap ?? (_fieldSelectorBitmap = DpiScaler.ScaleToCurrentDpi(ImageHelper2.MakeTransparentCopy(CommonResources.FieldSelector), new Size(17, 17)));
		public override Cursor GetHitTest(Point p)
		{
			var targetComponentDesigner = ComponentDesigner as IFieldSelectorDesigner;
			// The hand cursor appears only while the icon is shown, matching when
			// FieldSelectorBehavior accepts clicks.
			if (targetComponentDesigner != null
				&& targetComponentDesigner.ShowFieldSelector
				&& FieldSelectorBounds.Contains(p))
			{
				return Cursors.Hand;
			}

			return base.GetHitTest(p);
		}
	}
}

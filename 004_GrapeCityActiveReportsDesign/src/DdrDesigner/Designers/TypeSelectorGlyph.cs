/*
 * Glyph that paints a type picker over a report component's body and maps points to the type under
 * them. The per-type areas come from a TypeSelectorInfo. Paint recomputes that layout only when
 * Bounds differ from the last laid-out bounds. Hit testing uses the same layout, and the cursor
 * becomes a hand over any type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed partial class TypeSelectorGlyph : ControlBodyGlyph
	{
		/// <summary>
		/// Exposes the behavior passed to the constructor.
		/// </summary>
		public override Behavior.Behavior Behavior => _behavior;

		public TypeSelectorGlyph(ReportComponentDesigner designer, Behavior.Behavior behavior,
			List<TypeInfo> types) : base(designer.BehaviorService, designer, null)
		{
			_designer = designer;
			_typeSelectorInfo = new TypeSelectorInfo(designer, types);
			_behavior = behavior;
	
		}

		/// <summary>
		/// Paint fills the whole of Bounds with the background brush before drawing, so the glyph
		/// is not treated as transparent.
		/// </summary>
		internal override bool CanBeTransparent => false;

		/// <summary>
		/// Lays out the type areas for the current Bounds and records them, so later paints skip
		/// relayout until the bounds change.
		/// </summary>
		private void Update()
		{
			_typeSelectorInfo.Layout(Bounds);
			_lastBoundsLayout = Bounds;
		}

		public override void Paint(PaintEventArgs pe)
		{
			base.Paint(pe);
			// After base painting, the type picker body is not drawn when PaintSelectionOnly
			// returns true.
			if (PaintSelectionOnly(pe))
				return;

			// For example, after a resize Bounds no longer match the recorded bounds, so the
			// layout is redone before any areas are drawn.
			if (_lastBoundsLayout != Bounds)
				Update();

			// clear background
			pe.Graphics.FillRectangle(TypeSelectorInfo.BackgroundColorBrush, Bounds);
			DesignerHelper.RenderBorders(pe.Graphics, _designer);
				
			if (_typeSelectorInfo.HasTypesToRender)
			{
				// One centred format is shared by the title and every type label, and it is
				// disposed after the loop.
				using (var sf = new StringFormat(StringFormat.GenericDefault))
				{
					sf.Alignment = StringAlignment.Center;
					pe.Graphics.DrawString(_typeSelectorInfo.Text, TypeSelectorInfo.TitleFont, TypeSelectorInfo.ForeColorBrush, _typeSelectorInfo.TextArea, sf);
					foreach (TypeInfo typeInfo in _typeSelectorInfo.TypeInfos)
					{
						pe.Graphics.DrawImage(typeInfo.Image, typeInfo.ImageArea);
						pe.Graphics.DrawString(typeInfo.Text, TypeSelectorInfo.ChartTypeFont, TypeSelectorInfo.ForeColorBrush, typeInfo.TextArea, sf);
					}
				}
			}
		}
		
		/// <summary>
		/// Get the TypeInfo at the provided point.
		/// </summary>
		/// <param name="point">Point to check.</param>
		internal TypeInfo GetTypeAtPoint(Point point)
		{
			// Points outside Bounds return null without hit testing the layout.
			if (Bounds.Contains(point))
			{
				TypeInfo typeInfo;
				if ((typeInfo = _typeSelectorInfo.HitTest(point)) != null)
					return typeInfo;
			}

			return null;
		}

		public override Cursor GetHitTest(Point point)
		{
			// Shows a hand over a type, otherwise the base glyph's cursor.
			return GetTypeAtPoint(point) == null ? base.GetHitTest(point) : Cursors.Hand;
		}
	}
}

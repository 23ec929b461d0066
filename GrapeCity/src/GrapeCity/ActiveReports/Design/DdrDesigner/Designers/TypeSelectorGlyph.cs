/*
 * A designer glyph that draws the type selector over a component body and reports which type is
 * under a point. Paint lays the selector out again only when Bounds differ from the bounds last
 * laid out. It then fills the background and draws the borders. If any cells fit, it also draws
 * the centred title and each image with its caption. The hit test uses the areas from the most
 * recent layout and shows a hand cursor over a type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class TypeSelectorGlyph : ControlBodyGlyph
	{
		private readonly ReportComponentDesigner _designer;
		private readonly TypeSelectorInfo _typeSelectorInfo;
		/// <summary>
		/// Starts as an empty rectangle, so the first paint with non-empty bounds triggers a
		/// layout.
		/// </summary>
		private RectangleF _lastBoundsLayout;
		private readonly Behavior.Behavior _behavior;

		public override Behavior.Behavior Behavior => _behavior;

		internal override bool CanBeTransparent => false;

		public TypeSelectorGlyph(ReportComponentDesigner designer, Behavior.Behavior behavior, List<TypeInfo> typeInfos) : base(designer.BehaviorService, designer, null)
		{
			_designer = designer;
			_typeSelectorInfo = new TypeSelectorInfo(designer, typeInfos);
			_behavior = behavior;
		}

		void Update()
		{
			_typeSelectorInfo.Layout(Bounds);
			_lastBoundsLayout = Bounds;
		}
		public override void Paint(PaintEventArgs pe)
		{
			base.Paint(pe);
			// A selection-only paint returns before any layout or drawing of the selector.
			if (PaintSelectionOnly(pe))
			{
				return;
			}


			// Layout measures text, so it is skipped while the bounds are unchanged.
			if (_lastBoundsLayout != Bounds)
			{
				Update();
			}
			pe.Graphics.FillRectangle(TypeSelectorInfo.BackgroundColorBrush, Bounds);
			ReportDesignHelpers.RenderBorders(pe.Graphics, _designer);

			if (_typeSelectorInfo.HasTypesToRender)
			{
				// Centre alignment applies within each text rectangle, and the format object is
				// disposed after all strings are drawn.
				using (var fmt = new StringFormat(StringFormat.GenericDefault) { Alignment = StringAlignment.Center })
				{
					pe.Graphics.DrawString(_typeSelectorInfo.Text, TypeSelectorInfo.TitleFont, TypeSelectorInfo.ForeColorBrush, _typeSelectorInfo.TextArea, fmt);
					foreach (TypeInfo typeInfo in _typeSelectorInfo.TypeInfos)
					{
						pe.Graphics.DrawImage(typeInfo.Image, typeInfo.ImageArea);
						pe.Graphics.DrawString(typeInfo.Text, TypeSelectorInfo.ChartTypeFont, TypeSelectorInfo.ForeColorBrush, typeInfo.TextArea, fmt);
					}
				}
			}
		}

		internal TypeInfo GetTypeAtPoint(Point point)
		{
			// Points outside the glyph are rejected before hit-testing against the stored cell
			// areas.
			if (Bounds.Contains(point))
			{
				var result = _typeSelectorInfo.HitTest(point);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		public override System.Windows.Forms.Cursor GetHitTest(Point point)
		{
			// A hand cursor appears over a type; anywhere else the base hit test decides.
			return GetTypeAtPoint(point) != null ? Cursors.Hand : base.GetHitTest(point);
		}
	}
}

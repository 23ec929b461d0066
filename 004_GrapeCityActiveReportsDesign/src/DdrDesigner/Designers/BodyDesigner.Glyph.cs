/*
 * Draws the extra page columns of a multi-column body in the designer's adorner layer.
 * ColumnsGlyph's bounds start at the layout panel's right edge and span the other Columns - 1
 * columns with their spacing. Paint draws each of these as a spacing strip followed by a shaded,
 * labelled column. The attached DummyColumnBehavior turns off surface drag tracking and sets every
 * drag-over effect to None, so the drawn columns take no drops.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal partial class BodyDesigner
	{
		private sealed class DummyColumnBehavior : SectionDesigner.SectionBehavior
		{
			public DummyColumnBehavior(SectionDesigner section) : base(section)
			{
			}

			protected override bool IsTrackingSurfaceDrag => false;

			public override void OnDragOver(Behavior.Glyph glyph, DragEventArgs e)
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private sealed class ColumnsGlyph : Behavior.Glyph
		{
			private readonly BodyDesigner _section;
			private readonly SectionDesigner.LayoutPanel _panel;

			/// <summary>
			/// The behavior is initialised with the root designer only when the host's root
			/// designer is a ReportDefinitionDesigner.
			/// </summary>
			public ColumnsGlyph(BodyDesigner section, SectionDesigner.LayoutPanel panel) : base(new DummyColumnBehavior(section))
			{
				_section = section;
				_panel = panel;

				var host = section.GetDesignerHost();

				if (host?.RootComponent != null)
				{
					IRootDesigner? rootDesigner = host.GetDesigner(host.RootComponent) as IRootDesigner;
					if (rootDesigner is ReportDefinitionDesigner)
						((DummyColumnBehavior)Behavior).Initilaize(rootDesigner as ReportDefinitionDesigner);
				}
			}

			public override Control ComponentDesigner => _section;

			public override Rectangle Bounds
			{
				get
				{
					if (_section.Parent == null)
						return new Rectangle();
					Rectangle rect = _section.BehaviorService.ControlRectInAdornerWindow(_panel);
					// Example: panel 200 px wide, spacing 20 px, 3 columns. The glyph starts at
					// the panel's right edge and is (20 + 200) * 2 = 440 px wide.
					int spacing = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
					var columnWidth = rect.Width;
					rect.X = rect.Right;
					rect.Width = (spacing + columnWidth) * (_section.Columns - 1);
					return rect;
				}
			}

			/// <summary>
			/// The component is null when no panel was supplied.
			/// </summary>
			public override IComponent Component => _panel == null ? null : _section.Component;

			public override Cursor GetHitTest(Point pt)
			{
				// A 2-pixel strip straddling the bottom edge gives the HSplit cursor, but only
				// when the body is not the last section. Elsewhere inside Bounds the behavior's
				// cursor is used, and outside it null.
				if (!_section.IsLast)
				{
					Rectangle hRect = new Rectangle(
						Bounds.Left,
						Bounds.Bottom - 1,
						Bounds.Width,
						2
					);
					if (hRect.Contains(pt))
						return Cursors.HSplit;
				}

				return Bounds.Contains(pt) ? Behavior.Cursor : null;
			}

			public override Guid UIContext => DesignUIContexts.DefaultUIContext;

			private static Color GetBorderColor()
			{
				return SystemColors.ControlDark;
			}

			private static Color GetSpaceColor()
			{
				return Color.Gainsboro;
			}

			private static Color GetColumnColor()
			{
				return Color.FromArgb(245, 245, 245);
			}

			private static StringFormat GetTextFormat()
			{
				StringFormat format = new StringFormat(StringFormat.GenericDefault);
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;
				return format;
			}

			private ConversionService ConversionService => _section.ConversionService;

			/// <summary>
			/// Column runs from 1 to Columns - 1, because the layout panel itself is the first
			/// column. With a 200 px panel and 20 px spacing, column 2 starts 220 px right of
			/// Bounds.X. The spacing strip is spacing - 1 px wide, and the column follows it.
			/// </summary>
			private void PaintColumn(System.Drawing.Graphics g, int column)
			{
				Rectangle rect = Bounds;
				var columnWidth = ((Control)_panel).Width;
				var spacing = ConversionService.ToDisplayWidth(_section.ColumnSpacing);
				rect.X += (columnWidth + spacing) * (column - 1);
				rect.Width = spacing - 1;
				rect.Height += 1;

				using (var brush = new SolidBrush(GetSpaceColor()))
					g.FillRectangle(brush, rect);
				using (var pen = new Pen(GetBorderColor()))
				{
					g.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
					if (column == (_section.Columns - 1))
					{
						// The last column takes what is left of Bounds after the earlier columns
						// and this spacing, plus 2 px. Example: Bounds 440, 3 columns, panel 200,
						// spacing 20 gives 440 - 220 - 20 + 2 = 202.
						columnWidth = _section.Columns >= 2 ? Bounds.Width - (_section.Columns - 2) * (columnWidth + spacing) - spacing + 2 : Bounds.Width;
					}
					if (_section.IsLast)
						g.DrawLine(pen, rect.Left, rect.Bottom, rect.Right + columnWidth, rect.Bottom);
					rect.X = rect.Right;
					rect.Width = columnWidth;
					g.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom - 1);
				}
				using (var brush = new SolidBrush(GetColumnColor()))
					g.FillRectangle(brush, rect);
				using (var font = new Font(FontName, 9f))
				{
					using (var brush = new SolidBrush(GetBorderColor()))
						g.DrawString(Resources.CommonResources.BodyColumnText + " " + (column + 1), font, brush, rect, GetTextFormat());
				}
			}

			public override void Paint(PaintEventArgs e)
			{
				if (_section.Parent == null)
					return;
				if (e == null || e.Graphics == null)
					return;

				// With one column or fewer, the loop draws nothing.
				for (int column = 1; column < _section.Columns; column++)
					PaintColumn(e.Graphics, column);
			}
		}
	}
}

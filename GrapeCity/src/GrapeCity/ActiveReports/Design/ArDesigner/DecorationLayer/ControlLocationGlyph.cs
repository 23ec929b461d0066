/*
 * Draws dimension callouts for a control on the design surface: its width and height, and its
 * distances to the left, right, top and bottom edges of its section. Each callout is a line with a
 * centered label in inches or centimetres. The flags passed to the constructor choose which
 * callouts appear. The caller sets the view rectangles (screen pixels) and CtlRect/SectionRect
 * (inch values formatted by GetUnits) before painting. PaintImpl measures each label and puts it
 * in the gap outside the control when it fits, otherwise inside the control if it fits there,
 * otherwise leaves it out. UpdateScreenArea invalidates wide bands that cover every callout the
 * flags can produce.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal sealed class ControlLocationGlyph : DecorationItem
	{
		/// <summary>
		/// Combination of LocationHelperType flags; each flag enables one callout in PaintImpl and
		/// one invalidation band in UpdateScreenArea.
		/// </summary>
		private readonly LocationHelperType _dim;

		private const int LabelSideGap = 2;

		/// <summary>
		/// Pixel gap between a control edge and the start of the width/height extension lines,
		/// written as the literal 5 in the drawing code.
		/// </summary>
		private const int CalloutGap = 5;

		private const int CalloutSerif = 4;

		/// <summary>
		/// Pixel length of the width/height extension lines, written as the literal 18 below.
		/// </summary>
		private const int CalloutLen = 18;

		internal LocationHelperType DimensionType
		{
			get
			{
				return this._dim;
			}
		}

		/// <summary>
		/// Control bounds in view pixels; every drawing position is derived from it.
		/// </summary>
		public Rectangle CtlViewRect { get; set; }

		public Rectangle SectionViewRect { get; set; }

		/// <summary>
		/// Control bounds in inches; used only for the label values.
		/// </summary>
		public RectangleF CtlRect { get; set; }

		public RectangleF SectionRect { get; set; }

		/// <summary>
		/// Label size at 1:1; PaintImpl divides it by the transform scale, and UpdateScreenArea
		/// rounds it up to pad the invalidated bands.
		/// </summary>
		public float FontSize { get; set; }

		/// <summary>
		/// Background the callouts are drawn on; passed to Defaults.GetDimensionHelperColor so the
		/// callouts turn red when the default color would be too close to it.
		/// </summary>
		public Color BackColor { get; set; }

		public ControlLocationGlyph(LocationHelperType dim)
		{
			this._dim = dim;
			this.FontSize = 8f;
		}

		public override void PaintImpl(Graphics gr)
		{
			Graphics g = gr;
			Rectangle ctlRc = this.CtlViewRect;
			float scale = g.Transform.Elements[0];
			using (SolidBrush labelBrush = new SolidBrush(Defaults.GetDimensionHelperColor(this.BackColor)))
			{
				using (Pen pen = new Pen(Defaults.GetDimensionHelperColor(this.BackColor), 1f / scale))
				{
					using (Font font = new Font(FontFamily.GenericSansSerif, this.FontSize / scale))
					{
						using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone())
						{
							// Line-drawing callback shared by the DrawHLineLabeled and
							// DrawVLineLabeled calls below.
							Action<PointF, PointF> method = delegate(PointF p1, PointF p2)
							{
								g.DrawLine(pen, p1, p2);
							};
							// Both alignments are centered, so each label sits in the middle of
							// the rectangle the helpers compute.
							StringAlignment lineAlignment = StringAlignment.Center;
							sf.LineAlignment = lineAlignment;
							sf.Alignment = lineAlignment;
							// Width callout: two extension lines run 18 px down, starting 5 px
							// below the control, and a dimension line with the label crosses them.
							// Nothing is drawn unless the padded label is narrower than the
							// control.
							if ((this._dim & LocationHelperType.Width) != LocationHelperType.None)
							{
								string t = ControlLocationGlyph.GetUnits(this.CtlRect.Width);
								// Pads the text by 2 on each side; a 40×12 text gives a 44×16
								// label.
								SizeF labelSize = g.MeasureString(t, font) + new SizeF(4f, 4f);
								if (labelSize.Width < (float)ctlRc.Width)
								{
									new int[]
									{
										ctlRc.Left,
										ctlRc.Right
									}.ForEach(delegate(int xpos)
									{
										g.DrawLine(pen, xpos, ctlRc.Bottom + 5, xpos, ctlRc.Bottom + 5 + 18);
									});
									// The dimension line sits 4 px above the ends of the extension
									// lines.
									int labelPos = ctlRc.Bottom + 5 + 18 - 4;
									ControlLocationGlyph.DrawHLineLabeled(new PointF((float)ctlRc.X, (float)labelPos), (float)ctlRc.Width, labelSize, delegate(PointF p1, PointF p2)
									{
										g.DrawLine(pen, p1, p2);
									}, delegate(RectangleF r)
									{
										g.DrawString(t, font, labelBrush, r, sf);
									});
								}
							}
							if ((this._dim & LocationHelperType.Left) != LocationHelperType.None)
							{
								string t2 = ControlLocationGlyph.GetUnits(this.CtlRect.Left);
								Size labelSize2 = g.MeasureString(t2, font).ToSize() + new Size(4, 4);
								// First choice is the gap between the section's left edge and the
								// control. Second choice draws the line across that gap and places
								// the label inside the control against its left edge. Otherwise
								// nothing is drawn.
								if (labelSize2.Width < ctlRc.Left - this.SectionViewRect.Left)
								{
									ControlLocationGlyph.DrawHLineLabeled(new PointF((float)this.SectionViewRect.Left, (float)(ctlRc.Top + ctlRc.Height / 2)), (float)(ctlRc.Left - this.SectionViewRect.Left), labelSize2, method, delegate(RectangleF r)
									{
										g.DrawString(t2, font, labelBrush, r, sf);
									});
								}
								else if (labelSize2.Width <= ctlRc.Width && labelSize2.Height <= ctlRc.Height)
								{
									int Line__pos = ctlRc.Top + ctlRc.Height / 2;
									g.DrawLine(pen, this.SectionViewRect.Left, Line__pos, ctlRc.Left, Line__pos);
									Rectangle labelRect = new Rectangle(new Point(ctlRc.Left, Line__pos - labelSize2.Height / 2), labelSize2);
									g.DrawString(t2, font, labelBrush, labelRect, sf);
								}
							}
							// Set when the right-distance line is drawn in the gap right of the
							// control. That line runs at the control's mid-height through the
							// height callout's area, so the height callout is skipped.
							bool isWidthListed = false;
							if ((this._dim & LocationHelperType.Right) != LocationHelperType.None)
							{
								string t3 = ControlLocationGlyph.GetUnits(this.SectionRect.Right - this.CtlRect.Right);
								Size labelSize3 = g.MeasureString(t3, font).ToSize() + new Size(4, 4);
								if (labelSize3.Width < this.SectionViewRect.Right - ctlRc.Right)
								{
									ControlLocationGlyph.DrawHLineLabeled(new PointF((float)ctlRc.Right, (float)(ctlRc.Top + ctlRc.Height / 2)), (float)(this.SectionViewRect.Right - ctlRc.Right), labelSize3, method, delegate(RectangleF r)
									{
										g.DrawString(t3, font, labelBrush, r, sf);
									});
									isWidthListed = true;
								}
								else if (labelSize3.Width <= ctlRc.Width && labelSize3.Height <= ctlRc.Height)
								{
									int Line__pos2 = ctlRc.Top + ctlRc.Height / 2;
									g.DrawLine(pen, ctlRc.Right, Line__pos2, this.SectionViewRect.Right, Line__pos2);
									// Label is right-aligned inside the control, ending at its
									// right edge.
									Rectangle labelRect2 = new Rectangle(new Point(ctlRc.Right - labelSize3.Width, Line__pos2 - labelSize3.Height / 2), labelSize3);
									g.DrawString(t3, font, labelBrush, labelRect2, sf);
								}
							}
							// From here the text is vertical, while MeasureString above still
							// measures it horizontally. The label rectangles therefore swap
							// dimensions: the measured width becomes the vertical extent.
							sf.FormatFlags |= StringFormatFlags.DirectionVertical;
							if ((this._dim & LocationHelperType.Height) != LocationHelperType.None && !isWidthListed)
							{
								string t4 = ControlLocationGlyph.GetUnits(this.CtlRect.Height);
								SizeF labelSize4 = g.MeasureString(t4, font) + new SizeF(4f, 4f);
								// Text width is compared with the control height because the text
								// runs vertically.
								if (labelSize4.Width < (float)ctlRc.Height)
								{
									new int[]
									{
										ctlRc.Top,
										ctlRc.Bottom
									}.ForEach(delegate(int ypos)
									{
										g.DrawLine(pen, ctlRc.Right + 5, ypos, ctlRc.Right + 5 + 18, ypos);
									});
									// Mirrors the width callout on the right side: the extension
									// lines run right from the top and bottom edges, and the
									// labeled line runs 4 px before their ends.
									ControlLocationGlyph.DrawVLineLabeled(new PointF((float)(ctlRc.Right + 5 + 18 - 4), (float)ctlRc.Top), (float)ctlRc.Height, labelSize4, method, delegate(RectangleF r)
									{
										g.DrawString(t4, font, labelBrush, r, sf);
									});
								}
							}
							if ((this._dim & LocationHelperType.Top) != LocationHelperType.None)
							{
								string t5 = ControlLocationGlyph.GetUnits(this.CtlRect.Top - this.SectionRect.Top);
								Size labelSize5 = g.MeasureString(t5, font).ToSize() + new Size(4, 4);
								// The top and bottom lines pass through the control's horizontal
								// center.
								int Line__pos3 = ctlRc.Left + ctlRc.Width / 2;
								if (labelSize5.Width < ctlRc.Top - this.SectionViewRect.Top)
								{
									ControlLocationGlyph.DrawVLineLabeled(new PointF((float)Line__pos3, (float)this.SectionViewRect.Top), (float)(ctlRc.Top - this.SectionViewRect.Top), labelSize5, method, delegate(RectangleF r)
									{
										g.DrawString(t5, font, labelBrush, r, sf);
									});
								}
								else if (labelSize5.Width <= ctlRc.Height && labelSize5.Height <= ctlRc.Width)
								{
									g.DrawLine(pen, Line__pos3, this.SectionViewRect.Top, Line__pos3, ctlRc.Top);
									// The swapped rectangle, labelSize5.Height wide and
									// labelSize5.Width tall, starts at the control's top edge
									// inside the control.
									RectangleF labelRect3 = new RectangleF((float)(Line__pos3 - labelSize5.Height / 2), (float)ctlRc.Top, (float)labelSize5.Height, (float)labelSize5.Width);
									g.DrawString(t5, font, labelBrush, labelRect3, sf);
								}
							}
							if ((this._dim & LocationHelperType.Bottom) != LocationHelperType.None)
							{
								string t6 = ControlLocationGlyph.GetUnits(this.SectionRect.Bottom - this.CtlRect.Bottom);
								Size labelSize6 = g.MeasureString(t6, font).ToSize() + new Size(4, 4);
								int Line__pos4 = ctlRc.Left + ctlRc.Width / 2;
								if (labelSize6.Width < this.SectionViewRect.Bottom - ctlRc.Bottom)
								{
									ControlLocationGlyph.DrawVLineLabeled(new PointF((float)Line__pos4, (float)ctlRc.Bottom), (float)(this.SectionViewRect.Bottom - ctlRc.Bottom), labelSize6, method, delegate(RectangleF r)
									{
										g.DrawString(t6, font, labelBrush, r, sf);
									});
								}
								else if (labelSize6.Width <= ctlRc.Height && labelSize6.Height <= ctlRc.Width)
								{
									g.DrawLine(pen, Line__pos4, ctlRc.Bottom, Line__pos4, this.SectionViewRect.Bottom);
									// Placed inside the control so it ends at the control's bottom
									// edge.
									RectangleF labelRect4 = new RectangleF((float)(Line__pos4 - labelSize6.Height / 2), (float)(ctlRc.Bottom - labelSize6.Width), (float)labelSize6.Height, (float)labelSize6.Width);
									g.DrawString(t6, font, labelBrush, labelRect4, sf);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a horizontal line of the given width from pos, leaves a gap the label's width at
		/// its middle, and centers the label there. With pos.X=10, width=100 and a 30×16 label, the
		/// lines run 10–45 and 75–110 and the label is at (45, y−8).
		/// </summary>
		private static void DrawHLineLabeled(PointF pos, float width, SizeF labelSize, Action<PointF, PointF> drawLine, Action<RectangleF> drawLabel)
		{
			float middle = pos.X + width / 2f;
			drawLine(pos, new PointF(middle - labelSize.Width / 2f, pos.Y));
			drawLine(new PointF(middle + labelSize.Width / 2f, pos.Y), pos + new SizeF(width, 0f));
			RectangleF labelRect = new RectangleF(new PointF(middle, pos.Y), labelSize);
			labelRect.Offset(-labelSize.Width / 2f, -labelSize.Height / 2f);
			drawLabel(labelRect);
		}

		/// <summary>
		/// Vertical version of DrawHLineLabeled: the label's width sets the gap length and the
		/// rectangle's height, and its height sets the rectangle's width, to suit vertical text.
		/// </summary>
		private static void DrawVLineLabeled(PointF pos, float height, SizeF labelSize, Action<PointF, PointF> drawLine, Action<RectangleF> drawLabel)
		{
			float middle = pos.Y + height / 2f;
			float x = pos.X;
			drawLine(pos, new PointF(x, middle - labelSize.Width / 2f));
			drawLine(new PointF(x, middle + labelSize.Width / 2f), new PointF(x, pos.Y + height));
			RectangleF labelRect = new RectangleF(x, middle, labelSize.Height, labelSize.Width);
			labelRect.Offset(-labelSize.Height / 2f, -labelSize.Width / 2f);
			drawLabel(labelRect);
		}

		/// <summary>
		/// Formats an inch value with two decimals and the unit name from resources. When the
		/// designer uses metric units it first multiplies by 2.54, so 1.5 becomes 3.81 with the
		/// centimetre unit.
		/// </summary>
		private static string GetUnits(float inches)
		{
			string units = CommonResources.UnitIn;
			if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
			{
				inches *= 2.54f;
				units = CommonResources.UnitCm;
			}
			return string.Format("{0:0.00} {1}", inches, units);
		}

		/// <summary>
		/// Invalidates bands rather than exact geometry. The width and height bands cover the
		/// extension-line zone. The side bands span the whole section height or width within 18 px
		/// of the control's center line. Each band is inflated by 5 plus half the rounded-up font
		/// size; with FontSize 8 that is 9 px.
		/// </summary>
		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			IInvalidAreaContainer path = container;
			int textExtent = (int)Math.Ceiling((double)this.FontSize);
			IList<Rectangle> list = new List<Rectangle>(4);
			int center_x = this.CtlViewRect.Left + this.CtlViewRect.Width / 2;
			int center_y = this.CtlViewRect.Top + this.CtlViewRect.Height / 2;
			if ((this._dim & LocationHelperType.Width) != LocationHelperType.None)
			{
				list.Add(Rectangle.FromLTRB(this.CtlViewRect.Left, this.CtlViewRect.Bottom, this.CtlViewRect.Right, this.CtlViewRect.Bottom + 5 + 18));
			}
			if ((this._dim & LocationHelperType.Height) != LocationHelperType.None)
			{
				list.Add(Rectangle.FromLTRB(this.CtlViewRect.Right, this.CtlViewRect.Top, this.CtlViewRect.Right + 5 + 18, this.CtlViewRect.Bottom));
			}
			if ((this._dim & LocationHelperType.Top) != LocationHelperType.None || (this._dim & LocationHelperType.Bottom) != LocationHelperType.None)
			{
				list.Add(Rectangle.FromLTRB(center_x - 18, this.SectionViewRect.Top, center_x + 18, this.SectionViewRect.Bottom));
			}
			if ((this._dim & LocationHelperType.Right) != LocationHelperType.None || (this._dim & LocationHelperType.Left) != LocationHelperType.None)
			{
				list.Add(Rectangle.FromLTRB(this.SectionViewRect.Left, center_y - 18, this.SectionViewRect.Right, center_y + 18));
			}
			list.ForEach(delegate(Rectangle r)
			{
				r.Inflate(5 + textExtent / 2, 5 + textExtent / 2);
				path.AddRectangle(r);
			});
		}
	}
}

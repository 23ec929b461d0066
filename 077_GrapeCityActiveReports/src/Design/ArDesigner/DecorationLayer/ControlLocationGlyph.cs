/*
 * Draws dimension callouts around a control on the design surface: its width, its height, and its
 * distances from each edge of its section. The flags given at construction choose which callouts
 * appear. Labels use report units from the RectangleF properties; positions use the view-space
 * Rectangle properties. PaintImpl draws the lines and labels. UpdateScreenArea reports the screen
 * strips those drawings can cover so they get repainted.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	/// <summary>
	/// Provides information about location and size of controls.
	/// </summary>
	internal sealed class ControlLocationGlyph : DecorationItem
	{
		private readonly LocationHelperType _dim;
		private const int LabelSideGap = 2;
		private const int CalloutGap = 5;
		private const int CalloutSerif = 4;
		private const int CalloutLen = 18;

		public ControlLocationGlyph(LocationHelperType type)
		{
			_dim = type;
			// Label font size in screen points; PaintImpl divides it by the zoom so text keeps the
			// same on-screen size.
			FontSize = 8;
		}

		internal LocationHelperType DimensionType
		{
			get { return _dim; }
		}

		/// <summary>
		/// CtlViewRect and SectionViewRect are positions in view coordinates; CtlRect and
		/// SectionRect are in report units and only feed the label text.
		/// </summary>
		public Rectangle CtlViewRect
		{
			get; set;
		}

		public Rectangle SectionViewRect
		{
			get; set;
		}

		public RectangleF CtlRect
		{
			get; set;
		}

		public RectangleF SectionRect
		{
			get; set;
		}

		public float FontSize
		{
			get; set;
		}

		public Color BackColor
		{
			get; set;
		}

		#region IDecorationItem Members
		public override void PaintImpl(Graphics graphics)
		{
			Rectangle ctlRc = CtlViewRect;
			// Element 0 of the transform matrix is the horizontal scale; dividing the pen width
			// and font size by it keeps lines one unit wide and text a fixed size at any zoom.
			float zoom = graphics.Transform.Elements[0];
			using (SolidBrush labelBrush = new SolidBrush(Defaults.GetDimensionHelperColor(BackColor)))
			{
				using (Pen pen = new Pen(Defaults.GetDimensionHelperColor(BackColor), 1f / zoom))
				{
					using (Font font = new Font(FontFamily.GenericSansSerif, FontSize / zoom))
					{
						using (StringFormat sf = (StringFormat)(StringFormat.GenericTypographic.Clone()))
						{
							sf.Alignment = StringAlignment.Center; sf.LineAlignment = StringAlignment.Center;

							System.Action<PointF, PointF> drawLine = (start, end) => { graphics.DrawLine(pen, start, end); };

							#region Width
							if ((_dim & LocationHelperType.Width) != 0)
							{
								string label = GetUnits(CtlRect.Width);
								// The 4-unit padding leaves room around the text, so a label only
								// fits when it is narrower than the space minus that margin.
								SizeF labelSize = graphics.MeasureString(label, font) + new SizeF(4, 4);

								if (labelSize.Width < ctlRc.Width)
								{
									// Two short vertical serifs hang below the control's left and
									// right edges, and the labelled width line runs between them
									// just above their ends.
									CollectionHelper.ForEach(new[] { ctlRc.Left, ctlRc.Right }, x =>
									{
										graphics.DrawLine(pen,
												x, ctlRc.Bottom + 5,
												x, ctlRc.Bottom + 5 + CalloutLen);
									});

									int lineY = ctlRc.Bottom + 5 + CalloutLen - 4;
									DrawHLineLabeled(new PointF(ctlRc.X, lineY), ctlRc.Width,
										labelSize,
										(start, end) => { graphics.DrawLine(pen, start, end); },
										rec => graphics.DrawString(label, font, labelBrush, rec, sf));
								}
							}
							#endregion

							#region Left
							if ((_dim & LocationHelperType.Left) != 0)
							{
								string label = GetUnits(CtlRect.Left);
								Size labelSize = graphics.MeasureString(label, font).ToSize() + new Size(4, 4);

								// Prefer placing the label on the line between the section's left
								// edge and the control; if that gap is too narrow, fall back to
								// putting the label inside the control at its left edge, but only
								// when it fits there.
								if (labelSize.Width < (ctlRc.Left - SectionViewRect.Left))
								{
									DrawHLineLabeled(new PointF(SectionViewRect.Left, ctlRc.Top + ctlRc.Height / 2), (ctlRc.Left - SectionViewRect.Left),
										labelSize,
										drawLine,
										rec => graphics.DrawString(label, font, labelBrush, rec, sf));
								}
								else if (labelSize.Width <= ctlRc.Width && labelSize.Height <= ctlRc.Height)
								{
									int lineY = ctlRc.Top + ctlRc.Height / 2;

									graphics.DrawLine(pen,
											SectionViewRect.Left, lineY,
											ctlRc.Left, lineY);

									Point labelLocation = new Point(ctlRc.Left, lineY - labelSize.Height / 2);
									Rectangle labelBounds = new Rectangle(labelLocation, labelSize);

									graphics.DrawString(label, font, labelBrush, labelBounds, sf);
								}
							}
							#endregion

							#region Right
							bool drawnOutside = false;
							if ((_dim & LocationHelperType.Right) != 0)
							{
								// The right distance is measured from the control's right edge to
								// the section's right edge in report units, for example 6.5 minus
								// 4.0 gives "2.50" plus the unit text.
								string label = GetUnits(SectionRect.Right - CtlRect.Right);
								Size labelSize = graphics.MeasureString(label, font).ToSize() + new Size(4, 4);

								if (labelSize.Width < (SectionViewRect.Right - ctlRc.Right))
								{
									DrawHLineLabeled(new PointF(ctlRc.Right, ctlRc.Top + ctlRc.Height / 2),
										(SectionViewRect.Right - ctlRc.Right),
										labelSize,
										drawLine,
										rec => graphics.DrawString(label, font, labelBrush, rec, sf));
									// Recorded so the height callout is skipped: the outside
									// right-distance line runs through the strip where the height
									// callout would be drawn and would cross it.
									drawnOutside = true;
								}
								else if (labelSize.Width <= ctlRc.Width && labelSize.Height <= ctlRc.Height)
								{
									int lineY = ctlRc.Top + ctlRc.Height / 2;
									graphics.DrawLine(pen,
											ctlRc.Right, lineY,
											SectionViewRect.Right, lineY);

									Point labelLocation = new Point(ctlRc.Right - labelSize.Width, lineY - labelSize.Height / 2);
									Rectangle labelBounds = new Rectangle(labelLocation, labelSize);

									graphics.DrawString(label, font, labelBrush, labelBounds, sf);
								}
							}
							#endregion

							// From here on labels are drawn vertically, so label rectangles swap
							// the measured width and height, and fit checks compare the text width
							// against vertical space.
							sf.FormatFlags |= StringFormatFlags.DirectionVertical;
							#region Height
							if ((_dim & LocationHelperType.Height) != 0 && !drawnOutside)
							{
								string label = GetUnits(CtlRect.Height);
								SizeF labelSize = graphics.MeasureString(label, font) + new SizeF(4, 4);

								if (labelSize.Width < ctlRc.Height)
								{
									CollectionHelper.ForEach(new[] { ctlRc.Top, ctlRc.Bottom }, y =>

									{
										graphics.DrawLine(pen,
												ctlRc.Right + 5, y,
												ctlRc.Right + 5 + CalloutLen, y);
									});

									int lineX = ctlRc.Right + 5 + CalloutLen - 4;
									DrawVLineLabeled(new PointF(lineX, ctlRc.Top), ctlRc.Height,
										labelSize,
										drawLine,
										rec => graphics.DrawString(label, font, labelBrush, rec, sf));
								}
							}
							#endregion

							#region Top
							if ((_dim & LocationHelperType.Top) != 0)
							{
								string label = GetUnits(CtlRect.Top - SectionRect.Top);
								Size labelSize = graphics.MeasureString(label, font).ToSize() + new Size(4, 4);
								int middle = ctlRc.Left + ctlRc.Width / 2;

								if (labelSize.Width < (ctlRc.Top - SectionViewRect.Top))
								{
									DrawVLineLabeled(new PointF(middle, SectionViewRect.Top),
										(ctlRc.Top - SectionViewRect.Top),
										labelSize,
										drawLine,
										rec => graphics.DrawString(label, font, labelBrush, rec, sf));
								}
								else if (labelSize.Width <= ctlRc.Height && labelSize.Height <= ctlRc.Width)
								{
									graphics.DrawLine(pen,
											middle, SectionViewRect.Top,
											middle, ctlRc.Top);

									RectangleF labelBounds = new RectangleF(
											middle - labelSize.Height / 2,
											ctlRc.Top,
											labelSize.Height,
											labelSize.Width);

									graphics.DrawString(label, font, labelBrush, labelBounds, sf);
								}
							}
							#endregion

							#region Bottom
							if ((_dim & LocationHelperType.Bottom) != 0)
							{
								string label = GetUnits(SectionRect.Bottom - CtlRect.Bottom);
								Size labelSize = graphics.MeasureString(label, font).ToSize() + new Size(4, 4);
								int middle = ctlRc.Left + ctlRc.Width / 2;

								if (labelSize.Width < (SectionViewRect.Bottom - ctlRc.Bottom))
								{
									DrawVLineLabeled(new PointF(middle, ctlRc.Bottom), (SectionViewRect.Bottom - ctlRc.Bottom),
										labelSize,
										drawLine,
										rec => graphics.DrawString(label, font, labelBrush, rec, sf));
								}
								else if (labelSize.Width <= ctlRc.Height && labelSize.Height <= ctlRc.Width)
								{
									graphics.DrawLine(pen,
											middle, ctlRc.Bottom,
											middle, SectionViewRect.Bottom);

									RectangleF labelBounds = new RectangleF(
											middle - labelSize.Height / 2,
											ctlRc.Bottom - labelSize.Width,
											labelSize.Height,
											labelSize.Width);

									graphics.DrawString(label, font, labelBrush, labelBounds, sf);
								}
							}
							#endregion
						}
					}
				}
			}
		}

		private static void DrawHLineLabeled(
				PointF start,
				float lineLength,
				SizeF labelSize,
				System.Action<PointF, PointF> drawLine,
				System.Action<RectangleF> drawLabel)
		{
			// With start (10,50), length 100 and a 30-wide label, middle is 60, so the line is
			// drawn from 10 to 45 and from 75 to 110, leaving a gap that the label rectangle
			// starting at x=45 fills.
			float middle = start.X + lineLength / 2;

			drawLine(start, new PointF(middle - labelSize.Width / 2, start.Y));
			drawLine(new PointF(middle + labelSize.Width / 2, start.Y), start + new SizeF(lineLength, 0));

			RectangleF labelBounds = new RectangleF(new PointF(middle, start.Y), labelSize);
			labelBounds.Offset(-labelSize.Width / 2, -labelSize.Height / 2);
			drawLabel(labelBounds);
		}

		private static void DrawVLineLabeled(
				PointF start,
				float lineLength,
				SizeF labelSize,
				System.Action<PointF, PointF> drawLine,
				System.Action<RectangleF> drawLabel)
		{
			float middle = start.Y + lineLength / 2;
			float x = start.X;

			drawLine(start, new PointF(x, middle - labelSize.Width / 2));
			drawLine(new PointF(x, middle + labelSize.Width / 2), new PointF(x, start.Y + lineLength));

			// The label box is rotated: its width is the text height and its height is the text
			// width, centred on the line's midpoint like the horizontal version.
			RectangleF labelBounds = new RectangleF(x, middle, labelSize.Height, labelSize.Width);
			labelBounds.Offset(-labelSize.Height / 2, -labelSize.Width / 2);
			drawLabel(labelBounds);
		}

		private static string GetUnits(float value)
		{
			string units = CommonResources.UnitIn;
			if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
			{
				// Design values are in inches and are converted to centimetres for metric units,
				// so 1.5 becomes 3.81 before being formatted to two decimals.
				value = value * 2.54f;
				units = CommonResources.UnitCm;
			}
			return $"{value:0.00} {units}";
		}

		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			// Each strip is inflated by 5 plus half the rounded-up font size; at FontSize 8 this
			// gives 9 on every side, which covers the callout gap and label overhang.
			int textExtent = (int)System.Math.Ceiling((double)FontSize);

			System.Collections.Generic.IList<Rectangle> rectangleList = new System.Collections.Generic.List<Rectangle>(4);

			int hCenter = CtlViewRect.Left + CtlViewRect.Width / 2;
			int vCenter = CtlViewRect.Top + CtlViewRect.Height / 2;

			if ((_dim & LocationHelperType.Width) != 0)
			{
				rectangleList.Add(Rectangle.FromLTRB(
					CtlViewRect.Left,
					CtlViewRect.Bottom,
					CtlViewRect.Right,
					CtlViewRect.Bottom + 5 + CalloutLen));
			}
			if ((_dim & LocationHelperType.Height) != 0)
			{
				rectangleList.Add(Rectangle.FromLTRB(
					CtlViewRect.Right,
					CtlViewRect.Top,
					CtlViewRect.Right + 5 + CalloutLen,
					CtlViewRect.Bottom));
			}
			// Top and bottom distance lines lie along the control's horizontal centre across the
			// whole section height, so a single band around that centre covers both of them.
			if ((_dim & LocationHelperType.Top) != 0 || (_dim & LocationHelperType.Bottom) != 0)
			{
				rectangleList.Add(Rectangle.FromLTRB(
					hCenter - CalloutLen,
					SectionViewRect.Top,
					hCenter + CalloutLen,
					SectionViewRect.Bottom));
			}
			if ((_dim & LocationHelperType.Right) != 0 || (_dim & LocationHelperType.Left) != 0)
			{
				rectangleList.Add(Rectangle.FromLTRB(
					SectionViewRect.Left,
					vCenter - CalloutLen,
					SectionViewRect.Right,
					vCenter + CalloutLen));
			}
			CollectionHelper.ForEach(rectangleList, rc =>
			{
				rc.Inflate(5 + textExtent / 2, 5 + textExtent / 2);
				container.AddRectangle(rc);
			});
		}
		#endregion

		}
}

/*
 * Lays out and paints a CSS block or inline container for formatted text. Child boxes are built
 * lazily from the element's XML nodes. When any child is block-level, runs of inline content are
 * wrapped in anonymous blocks; otherwise the text runs get bidi embedding levels and may be split.
 * Measuring sets up a FlowLayout from width, height and position styles, builds the children, lays
 * them out as inline or block, then aligns or justifies each committed line. Drawing paints
 * background, children and borders, and uses a tree of layout statuses to draw only the part of a
 * page-split box that belongs on the current page. Orphans, widows and page-break properties are
 * read from the computed style at construction and exposed through IPageBreakSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering.Bidi;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using ArrayList = System.Collections.ArrayList;
using Point = System.Drawing.Point;


namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The box owns a FlowLayout that holds its lines, floats and positioned boxes. It also caches
	/// its children, sorted children and measured size; Reset clears all three caches.
	/// </summary>
	internal class BlockBox : ContainerBox, ILineLayout, ILayoutBox, IPageBreakSettings, IContainingBlock, ICuttingBlock
	{
		/// <summary>
		/// Chains to the XmlNode constructor with a null element, so the box has empty box metrics
		/// and zero offsets. The given style is stored afterwards, and ComputedStyle then returns
		/// it instead of resolving one from content. CreateAnonymousBlock uses this to pass the
		/// parent's style to a wrapper block.
		/// </summary>
		public BlockBox(ICssStyleDeclaration style, ILayoutBox container, BoxType boxType, RenderContext context) : this((XmlNode)null, container, boxType, context)
		{
			this.overrideStyle = style;
		}

		/// <summary>
		/// The base box type is always Inline. It becomes Block only when the computed display is
		/// "block", or when there is no element at all.
		/// </summary>
		public BlockBox(ElementNode element, ILayoutBox container, RenderContext context) : base(element == null ? null : ContentNode.Create(element), container, BoxType.Inline, context)
		{
			if (element != null)
			{
				// boxStyle must be assigned before CalculateMaxSize runs, because CalculateMaxSize
				// adds the offsets of boxStyle to an explicit width or height.
				ICssStyleDeclaration style = this.ComputedStyle();
				this.ApplyBackgroundImage(style);
				this.boxStyle = new BoxStyle(style, this);
				this.flowLayout = new FlowLayout(this, this.CalculateMaxSize(), BlockBox.GetTopLeftOffset(this.boxStyle), BlockBox.GetBottomRightOffset(this.boxStyle), context);
				string text = style.GetPropertyValue("display");
				if ("block".Equals(text, StringComparison.InvariantCultureIgnoreCase))
				{
					this.DisplayType = BoxType.Block;
				}
				// Leaves the page-break defaults in place for any property the style does not set.
				this.ReadPageBreakSettings(style);
				return;
			}
			this.boxStyle = BoxStyle.Empty;
			this.flowLayout = new FlowLayout(this, this.CalculateMaxSize(), SizeF.Empty, SizeF.Empty, context);
			this.DisplayType = BoxType.Block;
		}

		/// <summary>
		/// Unlike the ElementNode overload, the caller's boxType is kept as given and the display
		/// property is not consulted.
		/// </summary>
		public BlockBox(XmlNode element, ILayoutBox container, BoxType boxType, RenderContext context) : base(element == null ? null : ContentNode.Create(element), container, boxType, context)
		{
			if (element != null)
			{
				ICssStyleDeclaration style = this.ComputedStyle();
				this.ApplyBackgroundImage(style);
				this.boxStyle = new BoxStyle(style, this);
				this.flowLayout = new FlowLayout(this, this.CalculateMaxSize(), BlockBox.GetTopLeftOffset(this.boxStyle), BlockBox.GetBottomRightOffset(this.boxStyle), context);
				this.ReadPageBreakSettings(style);
				return;
			}
			this.boxStyle = BoxStyle.Empty;
			this.flowLayout = new FlowLayout(this, this.CalculateMaxSize(), SizeF.Empty, SizeF.Empty, context);
		}

		/// <summary>
		/// Always a block with empty metrics; page-break settings are not read, so the field
		/// defaults apply.
		/// </summary>
		protected BlockBox(XmlNode element, ILayoutBox container, RenderContext context) : base((element == null) ? null : ContentNode.Create(element), container, BoxType.Block, context)
		{
			this.boxStyle = BoxStyle.Empty;
			this.flowLayout = new FlowLayout(this, this.CalculateMaxSize(), SizeF.Empty, SizeF.Empty, context);
		}

		public SizeF TopLeftOffset
		{
			get
			{
				return BlockBox.GetTopLeftOffset(this.boxStyle);
			}
		}

		public SizeF BottomRightOffset
		{
			get
			{
				return BlockBox.GetBottomRightOffset(this.boxStyle);
			}
		}

		/// <summary>
		/// The override style, when set, replaces the content's style for every lookup in this
		/// class, including display, position and text-align.
		/// </summary>
		public override ICssStyleDeclaration ComputedStyle()
		{
			if (this.overrideStyle != null)
			{
				return this.overrideStyle;
			}
			return base.ComputedStyle();
		}

		/// <summary>
		/// Set by BuildChildren when the content has block-level descendants. MeasureContent then
		/// lays the box out with LayoutBlock instead of LayoutInline.
		/// </summary>
		internal bool ContainsBlocks
		{
			get
			{
				return this.containsBlocks;
			}
			set
			{
				this.containsBlocks = value;
			}
		}

		/// <summary>
		/// Orphans and widows are read only when the value is a CssLength2 number, and the value is
		/// truncated toward zero (3.7 becomes 3). page-break-before and page-break-after accept
		/// auto, avoid, always, left and right. Any other keyword leaves the previous value
		/// unchanged.
		/// </summary>
		private void ReadPageBreakSettings(ICssStyleDeclaration style)
		{
			ICssValueBase propertyCssValue = style.GetPropertyCssValue("orphans");
			CssLength2 length;
			if (propertyCssValue != null && propertyCssValue is CssLength2)
			{
				length = (CssLength2)propertyCssValue;
				this.orphanMinimum = (int)length.GetFloatValue(CssPrimitiveType.Number);
			}
			propertyCssValue = style.GetPropertyCssValue("widows");
			if (propertyCssValue != null && propertyCssValue is CssLength2)
			{
				length = (CssLength2)propertyCssValue;
				this.widowMinimum = (int)length.GetFloatValue(CssPrimitiveType.Number);
			}
			string propertyValue = style.GetPropertyValue("page-break-before");
			if (propertyValue != null)
			{
				string a;
				if ((a = propertyValue) != null)
				{
					if (!(a == "auto"))
					{
						if (!(a == "avoid"))
						{
							if (!(a == "always"))
							{
								if (!(a == "left"))
								{
									if (a == "right")
									{
										this.pageBreakBefore = PageBreak.Right;
									}
								}
								else
								{
									this.pageBreakBefore = PageBreak.Left;
								}
							}
							else
							{
								this.pageBreakBefore = PageBreak.Always;
							}
						}
						else
						{
							this.pageBreakBefore = PageBreak.Avoid;
						}
					}
					else
					{
						this.pageBreakBefore = PageBreak.Auto;
					}
				}
			}
			propertyValue = style.GetPropertyValue("page-break-after");
			if (propertyValue != null)
			{
				string a;
				if ((a = propertyValue) != null)
				{
					if (!(a == "auto"))
					{
						if (!(a == "avoid"))
						{
							if (!(a == "always"))
							{
								if (!(a == "left"))
								{
									if (a == "right")
									{
										this.pageBreakAfter = PageBreak.Right;
									}
								}
								else
								{
									this.pageBreakAfter = PageBreak.Left;
								}
							}
							else
							{
								this.pageBreakAfter = PageBreak.Always;
							}
						}
						else
						{
							this.pageBreakAfter = PageBreak.Avoid;
						}
					}
					else
					{
						this.pageBreakAfter = PageBreak.Auto;
					}
				}
			}
			// Only auto and avoid are recognised here; any other value keeps the Avoid default.
			propertyValue = style.GetPropertyValue("page-break-inside");
			if (propertyValue != null)
			{
				if (propertyValue == "auto")
				{
					this.pageBreakInside = PageBreak.Auto;
				}
				else if (propertyValue == "avoid")
				{
					this.pageBreakInside = PageBreak.Avoid;
				}
			}
		}

		internal BoxStyle BoxMetrics
		{
			get
			{
				return this.boxStyle;
			}
		}

		/// <summary>
		/// The space left for children is MaxSize minus the offsets on both sides. For example, a
		/// MaxSize width of 10000 with a left offset of 300 and a right offset of 200 gives 9500.
		/// </summary>
		public virtual SizeF ChildSize
		{
			get
			{
				SizeF sizeF = this.MaxSize;
				SizeF sizeF2 = BlockBox.GetTopLeftOffset(this.boxStyle);
				SizeF sizeF3 = BlockBox.GetBottomRightOffset(this.boxStyle);
				sizeF.Height -= sizeF2.Height + sizeF3.Height;
				sizeF.Width -= sizeF2.Width + sizeF3.Width;
				return sizeF;
			}
		}

		/// <summary>
		/// Not cached: every read recomputes the size from the container and the current style.
		/// </summary>
		public virtual SizeF MaxSize
		{
			get
			{
				return this.CalculateMaxSize();
			}
		}

		/// <summary>
		/// -1 is a sentinel for "no child reported a width". If it is still -1 after the loop, the
		/// box's own width is returned instead.
		/// </summary>
		public override float MinimumWidth
		{
			get
			{
				float num = -1f;
				foreach (LayoutBox2 child in this.Children)
				{
					num = Math.Max(num, child.MinimumWidth);
				}
				if (num == -1f)
				{
					return this.Size.Width;
				}
				return num;
			}
		}

		/// <summary>
		/// Widest minimum content width among the children, or 0 when there are none.
		/// </summary>
		public override float MinimumContentWidth
		{
			get
			{
				float num = 0f;
				foreach (LayoutBox2 child in this.Children)
				{
					num = Math.Max(child.MinimumContentWidth, num);
				}
				return num;
			}
		}

		public override bool HasChildren
		{
			get
			{
				return this.Children.Count > 0;
			}
		}

		/// <summary>
		/// Reading this builds and caches SortedChildren as a side effect.
		/// </summary>
		public bool HasSortedChildren
		{
			get
			{
				return this.SortedChildren.Count > 0;
			}
		}

		/// <summary>
		/// Starts from the container's ChildSize, or an empty size when there is no container.
		/// Boxes without an element keep that size unchanged. Absolute and fixed boxes can only
		/// shrink it, to the span given by their edge properties. In-flow boxes replace a dimension
		/// outright with an explicit width or height plus their own offsets.
		/// </summary>
		private SizeF CalculateMaxSize()
		{
			SizeF sizeF = SizeF.Empty;
			ILayoutBox container = base.Container;
			if (container != null)
			{
				sizeF = container.ChildSize;
			}
			if (base.Content != null && base.Content.Element != null)
			{
				ICssStyleDeclaration style = this.ComputedStyle();
				string propertyValue = style.GetPropertyValue("position");
				if ("absolute".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase) || "fixed".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
				{
					float num = 0f;
					float num2 = 0f;
					float num3 = 0f;
					float num4 = 0f;
					// Each edge is either a percentage of the container's MaxSize or a point
					// length converted to twips. For example, left 20% of a 10000-wide container
					// gives 2000.
					ICssValueBase propertyCssValue = style.GetPropertyCssValue("top");
					if (propertyCssValue != null && propertyCssValue is CssLength2)
					{
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
						{
							num = (float)(this.Container.MaxSize.Height * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
							num /= 100f;
						}
						else
						{
							num = ((float)((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
						}
					}
					propertyCssValue = style.GetPropertyCssValue("bottom");
					if (propertyCssValue != null && propertyCssValue is CssLength2)
					{
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
						{
							num4 = (float)(this.Container.MaxSize.Height * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
							num4 /= 100f;
						}
						else
						{
							num4 = ((float)((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
						}
					} 
					else
					{
						// Without bottom, the bottom edge becomes top plus height. For example,
						// top 1000 twips and height 50pt (1000 twips) give 2000.
						propertyCssValue = style.GetPropertyCssValue("height");
						if (propertyCssValue != null && propertyCssValue is CssLength2)
						{
							if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
							{
								num4 = (float)(this.Container.MaxSize.Height * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
								num4 /= 100f;
								num4 += num;
							}
							else
							{
								num4 = ((float)((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips() + num;
							}
						}
					}
					propertyCssValue = style.GetPropertyCssValue("left");
					if (propertyCssValue != null && propertyCssValue is CssLength2)
					{
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
						{
							num2 = (float)(this.Container.MaxSize.Width * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
							num2 /= 100f;
						}
						else
						{
							num2 = ((float)((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
						}
					}
					propertyCssValue = style.GetPropertyCssValue("right");
					if (propertyCssValue != null && propertyCssValue is CssLength2)
					{
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
						{
							num3 = (float)(this.Container.MaxSize.Width * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
							num3 /= 100f;
						}
						else
						{
							num3 = ((float)((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
						}
					}
					else
					{
						// Without right, the right edge becomes left plus width. For example, left
						// 2000 and width 50pt give 3000, a span of 1000.
						propertyCssValue = style.GetPropertyCssValue("width");
						if (propertyCssValue != null && propertyCssValue is CssLength2)
						{
							if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
							{
								num3 = (float)(this.Container.MaxSize.Width * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
								num3 /= 100f;
								num3 += num2;
							}
							else
							{
								num3 = ((float)((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips() + num2;
							}
						}
					}
					// The span is the right value minus the left value. It is applied only when
					// positive and smaller than the inherited size, so a missing or zero span
					// leaves the container's size.
					if (num3 - num2 > 0f && sizeF.Width > num3 - num2)
					{
						sizeF.Width = num3 - num2;
					}
					if (num4 - num > 0f && sizeF.Height > num4 - num)
					{
						sizeF.Height = num4 - num;
					}
				}
				else
				{
					// For example, width 100pt becomes 2000 twips. A left offset of 300 and a
					// right offset of 200 then make the max width 2500.
					ICssValueBase propertyCssValue = style.GetPropertyCssValue("width");
					if (propertyCssValue != null && propertyCssValue is CssLength2)
					{
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
						{
							float num2 = (float)(this.Container.MaxSize.Width * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
							num2 /= 100f;
							sizeF.Width = num2;
						}
						else
						{
							double floatValue = ((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt);
							sizeF.Width = ((float)floatValue).FromPointsToTwips();
						}
						sizeF.Width = sizeF.Width + BlockBox.GetTopLeftOffset(this.boxStyle).Width;
						sizeF.Width = sizeF.Width + BlockBox.GetBottomRightOffset(this.boxStyle).Width;
					}
					propertyCssValue = style.GetPropertyCssValue("height");
					if (propertyCssValue != null && propertyCssValue is CssLength2)
					{
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
						{
							float num5 = (float)(this.Container.MaxSize.Height * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
							num5 /= 100f;
							sizeF.Height = num5;
						}
						else
						{
							double floatValue2 = ((CssLength2)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt);
							sizeF.Height = ((float)floatValue2).FromPointsToTwips();
						}
						sizeF.Height = sizeF.Height + BlockBox.GetTopLeftOffset(this.boxStyle).Height;
						sizeF.Height = sizeF.Height + BlockBox.GetBottomRightOffset(this.boxStyle).Height;
					}
				}
			}
			return sizeF;
		}

		/// <summary>
		/// Throws ArgumentNullException on null. Any value that is not a primitive RGB colour
		/// returns Color.Empty, whose alpha of 0 makes Draw skip the fill.
		/// </summary>
		internal static Color GetColor(ICssValueBase value)
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}
			Color empty = Color.Empty;
			CssPrimitiveValue primitiveValue = value as CssPrimitiveValue;
			if (primitiveValue == null)
			{
				return empty;
			}
			if (primitiveValue.PrimitiveType == CssPrimitiveType.RgbColor)
			{
				ICssRgbColor rgbColorValue = primitiveValue.GetRgbColorValue();
				if (rgbColorValue != null)
				{
					empty = rgbColorValue.Color;
				}
			}
			return empty;
		}

		/// <summary>
		/// Draws the whole box by giving Draw a status tree that marks every level as fully laid
		/// out.
		/// </summary>
		public void Draw(GraphicsRenderContext context)
		{
			this.Draw(context, new BlockBox.BoxStatusTracker
			{
				CurrentBoxStatus = this.CreateFullStatus()
			});
		}

		/// <summary>
		/// Root status for this box, holding child statuses only for nested page-break-aware
		/// children; see FillChildStatuses.
		/// </summary>
		private LayoutBox CreateFullStatus()
		{
			LayoutBox status = new LayoutBox(0, -1, this.SortedChildren.Count, BoxLayoutStatus.All);
			BlockBox.FillChildStatuses(this, status);
			return status;
		}

		/// <summary>
		/// Adds a status only for children that implement IPageBreakSettings and have sorted
		/// children of their own, in SortedChildren order. Draw consumes these statuses by position
		/// in the same order, so the two filters must stay identical.
		/// </summary>
		private static void FillChildStatuses(IPageBreakSettings parent, LayoutBox status)
		{
			foreach (LayoutBox2 child in parent.SortedChildren)
			{
				IPageBreakSettings settings;
				if ((settings = (child as IPageBreakSettings)) != null && settings.SortedChildren.Count > 0)
				{
					LayoutBox childStatus = new LayoutBox(0, -1, settings.SortedChildren.Count, BoxLayoutStatus.All);
					BlockBox.FillChildStatuses(settings, childStatus);
					status.Children.Add(childStatus);
				}
			}
		}

		/// <summary>
		/// Draws the part of this box given by content.CurrentBoxStatus. Boxes whose status is
		/// Complete or None draw nothing. The canvas state is pushed and translated to this box's
		/// location, so every coordinate below is local to the box. The state is popped at the end.
		/// </summary>
		public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
		{
			if (content.CurrentBoxStatus.Status == BoxLayoutStatus.Complete)
			{
				return;
			}
			if (content.CurrentBoxStatus.Status == BoxLayoutStatus.None)
			{
				return;
			}
			this.StartAccessibleElement(context);
			LayoutBox status = content.CurrentBoxStatus;
			context.Canvas.PushState();
			context.Canvas.Transform = context.Canvas.Transform.Translate(this.Location.X, this.Location.Y, MatrixOrderEx.Prepend);
			ICssStyleDeclaration style = this.ComputedStyle();
			ICssValueBase propertyCssValue = style.GetPropertyCssValue("background-color");
			Color transparent = Color.Transparent;
			if (propertyCssValue != null)
			{
				transparent = BlockBox.GetColor(propertyCssValue);
			}
            // When the box has sorted children and its status shows it is only partly laid out,
            // the top or bottom border edge is left off. This keeps the edge from being drawn
            // where a page cuts the box.
            bool drawTop = true;
			bool drawBottom = true;
			if (this.SortedChildren.Count > 0)
			{
                if (!BorderPainter.IsExhausted(this, status))
                {
                    drawTop = false;
                }
                if (!BorderPainter.IsAllLaidOut(status))
                {
					drawBottom = false;
                }
            }
			RectangleF rect = new RectangleF(0f, 0f, this.Size.Width, this.Size.Height);
			if (!drawTop)
			{
				// Moves the rectangle's top down to the first unfinished descendant by adding the
				// Y of each container up to this box. For example, a child at Y 100 inside a box
				// at Y 400 gives 500.
				LayoutBox2 box = BorderPainter.FindFirstUnfinishedBox(this, status);
				float num = box.Location.Y;
				box = box.Container as LayoutBox2;
				while (box != null)
				{
					if (box == this)
					{
						break;
					}
					num += box.Location.Y;
					box = box.Container as LayoutBox2;
				}
				rect.Y += num;
				rect.Height -= num;
			}
			if (!drawBottom)
			{
				// Moves the rectangle's bottom up to the bottom of the last unfinished descendant.
				// For example, with a height of 3000 and that bottom at 1800, the height shrinks
				// by 1200.
				LayoutBox2 box = BorderPainter.FindLastUnfinishedBox(this, status);
				float num = box.Location.Y;
				num += box.Size.Height;
				box = box.Container as LayoutBox2;
				while (box != null)
				{
					if (box == this)
					{
						break;
					}
					num += box.Location.Y;
					box = box.Container as LayoutBox2;
				}
				rect.Height -= this.Size.Height - num;
			}
			// Margin indices are 0 top, 1 right, 2 bottom, 3 left, the same order GetTopLeftOffset
			// and GetBottomRightOffset use. Top and bottom margins are skipped on edges that are
			// not drawn. Boxes with no border colours get no inset.
			if (!this.boxStyle.HasNoBorderColors)
			{
				rect.X += this.boxStyle.Margins[3];
				rect.Y += (drawTop ? this.boxStyle.Margins[0] : 0f);
				rect.Width -= this.boxStyle.Margins[1] + this.boxStyle.Margins[3];
				rect.Height -= (drawBottom ? this.boxStyle.Margins[2] : 0f) + (drawTop ? this.boxStyle.Margins[0] : 0f);
			}
			// A background image takes precedence over background-color; the colour is filled only
			// when its alpha differs from Transparent's.
			if (!string.IsNullOrEmpty(this.BackgroundImage))
			{
				IImageLocatorService imageService = this.Context.ImageService;
				BackgroundRepeatOption repeatSetting = TextLayoutHelper.ParseBackgroundRepeat(style.GetPropertyCssValue("background-repeat").CssText);
				GrapeCity.ActiveReports.Rendering.GraphicalUtils.FillBackground(BorderPainter.GetImage(imageService, this.BackgroundImage), context.Canvas, rect, repeatSetting);
			}
			else if (transparent.A != Color.Transparent.A)
			{
				using (BrushEx brushEx = context.Canvas.CreateSolidBrush(transparent))
				{
					context.Canvas.FillRectangle(brushEx, rect);
				}
			}
			// overflow:hidden pushes a second canvas state with the clip. It is popped before the
			// borders, so borders are never clipped by it.
			bool flag = false;
			string propertyValue = this.ComputedStyle().GetPropertyValue("overflow");
			if ("hidden".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
			{
				flag = true;
				context.Canvas.PushState();
				context.Canvas.IntersectClip(rect);
			}
			// Index into status.Children. It advances only when a nested page-break-aware child
			// consumes a status, matching the order FillChildStatuses used.
			int num2 = 0;
			for (int i = 0; i < this.SortedChildren.Count; i++)
			{
				IPageBreakSettings settings;
                // A nested child gets its own status through the shared tracker. The tracker is
                // restored afterwards so the next sibling reads this box's status again.
                if ((settings = (this.SortedChildren[i] as IPageBreakSettings)) != null && settings.SortedChildren.Count > 0 && status.HasChildren && status.Children.Count > num2)
                {
                    content.CurrentBoxStatus = content.CurrentBoxStatus.Children[num2];
					this.SortedChildren[i].Draw(context, content);
					num2++;
					content.CurrentBoxStatus = status;
				}
                else if (i >= status.StartIndex && (i <= status.EndIndex || status.Status == BoxLayoutStatus.All))
                {
                    // Other children inside the status range, or every child when the status is
                    // All, are drawn completely with a fresh full status that keeps the current
                    // page number.
                    BlockBox.BoxStatusTracker movingPageContent = new BlockBox.BoxStatusTracker();
					movingPageContent.CurrentBoxStatus = new LayoutBox(0, -1, int.MaxValue, BoxLayoutStatus.All);
					movingPageContent.CurrentPageNumber = content.CurrentPageNumber;
					this.SortedChildren[i].Draw(context, movingPageContent);
                }
            }
			if (flag)
			{
				context.Canvas.PopState();
			}
			// Borders are drawn after the children so they paint over child content, using the
			// possibly trimmed rectangle and the top and bottom flags.
			BoxBorderRenderer borderRenderer = new BoxBorderRenderer(this.boxStyle, rect, context.Canvas, drawTop, drawBottom);
			borderRenderer.ProcessDrawBorders();
			content.CurrentBoxStatus = status;
			context.Canvas.PopState();
			this.EndAccessibleElement(context);
		}

		/// <summary>
		/// Runs only on canvases that implement IAccessibleCanvas. ol and ul open a list, p opens a
		/// paragraph, and h1 to h6 open a heading whose level is the digit after "h".
		/// </summary>
		private void StartAccessibleElement(GraphicsRenderContext drawingContext)
		{
			IAccessibleCanvas accessibleCanvas = drawingContext.Canvas as IAccessibleCanvas;
			if (accessibleCanvas != null)
			{
				if (this.LocalName.ToLower() == "ol" || this.LocalName.ToLower() == "ul")
				{
					accessibleCanvas.StartElement(new AccessibleList());
				}
				if (this.LocalName.ToLower() == "p")
				{
					accessibleCanvas.StartElement(new AccessibleParagraph());
				}
				if (this.LocalName.ToLower().StartsWith("h") && BlockBox.accessibleTags.Contains<string>(this.LocalName.ToLower()))
				{
					int level = 1;
					int.TryParse(this.LocalName.Substring(1), out level);
					accessibleCanvas.StartElement(new AccessibleHeading(level));
				}
			}
		}

		/// <summary>
		/// Ends an element for every tag in accessibleTags, which pairs with each element
		/// StartAccessibleElement opened.
		/// </summary>
		private void EndAccessibleElement(GraphicsRenderContext drawingContext)
		{
			IAccessibleCanvas accessibleCanvas = drawingContext.Canvas as IAccessibleCanvas;
			if (accessibleCanvas != null)
			{
				string b = this.LocalName.ToLower();
				if (BlockBox.accessibleTags.Contains<string>(b))
				{
					accessibleCanvas.EndElement();
				}
			}
		}

		/// <summary>
		/// Returns this box's bottom edge (Y plus height) when it fits within availableHeight.
		/// Otherwise the cut position comes from ResolveClearance.
		/// </summary>
		public float CalcCut(float availableHeight)
		{
			float num = 0f;
			float num2 = this.Location.Y + this.Size.Height;
			if (num2 > availableHeight)
			{
				return this.ResolveClearance(availableHeight, num, 0f);
			}
			return num2;
		}

		/// <summary>
		/// Works out a target width and height, with -1 meaning unconstrained, and notes whether
		/// each came from an explicit length. It then builds the children, measures list markers,
		/// and runs inline or block layout. Finally it asks FlowLayout for the size and, for block
		/// boxes, caps it at an explicit width or height.
		/// </summary>
		protected override SizeF MeasureContent(SizeF availableSize)
		{
			// A box that was measured before still has lines, floats or positioned boxes in its
			// flow; they are cleared so a second measure starts fresh.
			if (this.Lines.Count > 0 || this.Floats.Count > 0 || this.PositionedBoxes.Count > 0)
			{
				this.Flow.Reset();
			}
			float num = 0f;
			float num2 = 0f;
			bool flag = false;
			bool flag2 = false;
			if (this.Content != null && this.Content.Element != null)
			{
				string propertyValue = this.ComputedStyle().GetPropertyValue("position");
				ICssValueBase propertyCssValue = this.ComputedStyle().GetPropertyCssValue("width");
				if (propertyCssValue != null)
				{
					// A percentage width is taken from the container's MaxSize. Bordered boxes cap
					// it at that width minus horizontal margins, borders and paddings. For
					// example, with 10000 and edges of 400, 100% gives 9600 instead of 10000.
					if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
					{
						num = (float)(this.Container.MaxSize.Width * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
						num /= 100f;
						if (!this.boxStyle.HasNoBorderColors)
						{
							float val = this.Container.MaxSize.Width - (this.boxStyle.Margins[3] + this.boxStyle.Margins[1] + this.boxStyle.BorderWidths[3] + this.boxStyle.BorderWidths[1] + this.boxStyle.Paddings[3] + this.boxStyle.Paddings[1]);
							num = Math.Min(num, val);
						}
					}
					else if ("auto".Equals(propertyCssValue.CssText, StringComparison.InvariantCultureIgnoreCase))
					{
						// An auto width on a block fills the available width, less its own
						// horizontal edges when it has border colours. Absolute and fixed boxes
						// measure against the container's MaxSize, in-flow boxes against its
						// ChildSize. An auto width on a non-block box is unconstrained (-1).
						if (this.DisplayType == BoxType.Block)
						{
							if (!this.boxStyle.HasNoBorderColors)
							{
								if ("absolute".Equals(propertyValue, StringComparison.InvariantCulture) || "fixed".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
								{
									num = this.Container.MaxSize.Width - (this.boxStyle.Margins[3] + this.boxStyle.Margins[1] + this.boxStyle.BorderWidths[3] + this.boxStyle.BorderWidths[1] + this.boxStyle.Paddings[3] + this.boxStyle.Paddings[1]);
								}
								else
								{
									num = this.Container.ChildSize.Width - (this.boxStyle.Margins[3] + this.boxStyle.Margins[1] + this.boxStyle.BorderWidths[3] + this.boxStyle.BorderWidths[1] + this.boxStyle.Paddings[3] + this.boxStyle.Paddings[1]);
								}
							}
							else
							{
								num = this.Container.MaxSize.Width;
							}
							bool flag3 = false;
							bool flag4 = false;
							float num3 = 0f;
							float num4 = 0f;
							// Left and right lengths are subtracted only when the parent has a
							// non-empty MaxSize. For example, 9600 with left 10pt (200) and right
							// 5pt (100) gives 9300.
							ICssValueBase propertyCssValue2 = this.ComputedStyle().GetPropertyCssValue("left");
							if (propertyCssValue2 != null && propertyCssValue2 is CssLength2)
							{
								num3 = ((float)((CssLength2)propertyCssValue2).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
								flag4 = true;
							}
							propertyCssValue2 = this.ComputedStyle().GetPropertyCssValue("right");
							if (propertyCssValue2 != null && propertyCssValue2 is CssLength2)
							{
								num4 = ((float)((CssLength2)propertyCssValue2).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
								flag3 = true;
							}
							if (!this.Parent.MaxSize.IsEmpty)
							{
								if (flag3)
								{
									num -= num4;
								}
								if (flag4)
								{
									num -= num3;
								}
							}
						}
						else
						{
							num = -1f;
						}
					}
					else
					{
						// An explicit width also widens the flow's max width by the horizontal
						// edges, so the content area itself gets the full specified width.
						num = ((float)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
						flag = true;
						if (!this.boxStyle.HasNoBorderColors)
						{
							this.flowLayout.MaxSize = new SizeF(num + (this.boxStyle.Margins[3] + this.boxStyle.Margins[1] + this.boxStyle.BorderWidths[3] + this.boxStyle.BorderWidths[1] + this.boxStyle.Paddings[3] + this.boxStyle.Paddings[1]), this.flowLayout.MaxSize.Height);
						}
						else
						{
							this.flowLayout.MaxSize = new SizeF(num, this.flowLayout.MaxSize.Height);
						}
					}
				}
				// A percentage height is taken from the container's ChildSize, whereas a
				// percentage width uses MaxSize.
				propertyCssValue = this.ComputedStyle().GetPropertyCssValue("height");
				if (propertyCssValue != null)
				{
					if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
					{
						num2 = (float)(this.Container.ChildSize.Height * (double)((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
						num2 /= 100f;
					}
					else if ("auto".Equals(propertyCssValue.CssText, StringComparison.InvariantCultureIgnoreCase))
					{
						// An auto height is bounded only for absolute or fixed blocks, by the
						// container's MaxSize less vertical edges for bordered boxes. In-flow
						// blocks stay unconstrained (-1), and any top or bottom lengths are
						// subtracted from that value.
						if (this.DisplayType == BoxType.Block)
						{
							if (!this.boxStyle.HasNoBorderColors)
							{
								if ("absolute".Equals(propertyValue, StringComparison.InvariantCulture) || "fixed".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
								{
									num2 = this.Container.MaxSize.Height - (this.boxStyle.Margins[0] + this.boxStyle.Margins[2] + this.boxStyle.BorderWidths[0] + this.boxStyle.BorderWidths[2] + this.boxStyle.Paddings[0] + this.boxStyle.Paddings[2]);
								}
								else
								{
									num2 = -1f;
								}
							}
							else if ("absolute".Equals(propertyValue, StringComparison.InvariantCulture) || "fixed".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
							{
								num2 = this.Container.MaxSize.Height;
							}
							else
							{
								num2 = -1f;
							}
							bool flag5 = false;
							bool flag6 = false;
							float num3 = 0f;
							float num4 = 0f;
							ICssValueBase propertyCssValue2 = this.ComputedStyle().GetPropertyCssValue("top");
							if (propertyCssValue2 != null && propertyCssValue2 is CssLength2)
							{
								if (((CssPrimitiveValue)propertyCssValue2).PrimitiveType == CssPrimitiveType.Percentage)
								{
									num3 = (float)(this.Container.MaxSize.Height * (double)((CssPrimitiveValue)propertyCssValue2).GetFloatValue(CssPrimitiveType.Percentage));
									num3 /= 100f;
									flag5 = true;
								}
								else
								{
									num3 = ((float)((CssLength2)propertyCssValue2).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
									flag5 = true;
								}
							}
							propertyCssValue2 = this.ComputedStyle().GetPropertyCssValue("bottom");
							if (propertyCssValue2 != null && propertyCssValue2 is CssLength2)
							{
								if (((CssPrimitiveValue)propertyCssValue2).PrimitiveType == CssPrimitiveType.Percentage)
								{
									num4 = (float)(this.Container.MaxSize.Height * (double)((CssPrimitiveValue)propertyCssValue2).GetFloatValue(CssPrimitiveType.Percentage));
									num4 /= 100f;
									flag6 = true;
								}
								else
								{
									num4 = ((float)((CssLength2)propertyCssValue2).GetFloatValue(CssPrimitiveType.Pt)).FromPointsToTwips();
									flag6 = true;
								}
							}
							if (this.Parent is LayoutBox2  && !this.Parent.MaxSize.IsEmpty)
							{
								if (flag6)
								{
									if (flag5)
									{
										num2 -= num4 + num3;
									}
									else
									{
										num2 -= num4;
									}
								} 
								else if (flag5)
								{
									num2 -= num3;
								}
							}
						}
						else
						{
							num2 = -1f;
						}
					}
					else
					{
						// An explicit height is converted to twips and, like width, the flow's max
						// height is widened by the vertical edges of a bordered box.
						num2 = ((CssPrimitiveValue)propertyCssValue).GetTwipsValue();
						flag2 = true;
						if (!this.boxStyle.HasNoBorderColors)
						{
							this.flowLayout.MaxSize = new SizeF(this.flowLayout.MaxSize.Width, num2 + (this.boxStyle.Margins[0] + this.boxStyle.Margins[2] + this.boxStyle.BorderWidths[0] + this.boxStyle.BorderWidths[2] + this.boxStyle.Paddings[0] + this.boxStyle.Paddings[2]));
						}
						else
						{
							this.flowLayout.MaxSize = new SizeF(this.flowLayout.MaxSize.Width, num2);
						}
					}
				}
			}
			// Children must exist before list markers are measured or any layout runs.
			this.BuildChildren();
			if (this.listLineCount > 0)
			{
				this.MeasureListMarkers(availableSize);
			}
			// True when at least one child is not floated. A box whose children are all floats
			// therefore goes through LayoutBlock.
			bool flag7 = false;
			using (IEnumerator<LayoutBox2> enumerator = this.Children.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.FloatSide == FloatLocation.None)
					{
						flag7 = true;
						break;
					}
				}
			}
			if (!this.containsBlocks & flag7)
			{
				LayoutEngine.LayoutInline(this);
			}
			else
			{
				LayoutEngine.LayoutBlock(this);
			}
			// For a block, the explicit target is grown by both offsets before capping. For
			// example, width 100pt (2000) plus edges of 500 gives 2500, and a measured width of
			// 3000 is cut to 2500.
			this.size = this.flowLayout.CalcSize(num, num2);
			if (this.DisplayType == BoxType.Block)
			{
				num2 += this.BottomRightOffset.Height + this.TopLeftOffset.Height;
				num += this.BottomRightOffset.Width + this.TopLeftOffset.Width;
                if (flag && num > 0f && this.size.Width > num)
				{
					this.size.Width = num;
				}

				if (flag2 && num2 > 0f && this.size.Height > num2)
				{
					this.size.Height = num2;
				}
			}
			return this.size;
		}

		internal FlowLayout Flow
		{
			get
			{
				return this.flowLayout;
			}
		}

		/// <summary>
		/// The last line is passed as such so that text-align justify leaves it unstretched.
		/// </summary>
		protected override void OnMeasured()
		{
			LineBox lastLine = this.Lines.LastOrDefault<LineBox>();
			foreach (LineBox line in this.Lines)
			{
				this.AlignLine(line, line.Equals(lastLine));
			}
		}

		/// <summary>
		/// Resolves each list item's marker and records the widest marker text. Each marker takes
		/// this box's ChildIndex so it follows the block's direction.
		/// </summary>
		private void MeasureListMarkers(SizeF availableSize)
		{
			foreach (LayoutBox2 child in this.Children)
			{
				ListItemBox listItem;
				if ((listItem = (child as ListItemBox)) != null)
				{
					listItem.ResolveMarker();
					ListItemBox2 marker = listItem.Marker;
					if (marker != null)
					{
						SizeF sizeF = marker.GetTextSize();
						if (sizeF.Width > this.maxListMarkerWidth)
						{
							this.maxListMarkerWidth = sizeF.Width;
						}
						marker.ChildIndex = this.ChildIndex;
					}
				}
				
			}
		}

		/// <summary>
		/// Left (index 3) and top (index 0) sums of border, margin and padding. A box with no
		/// border colours reports zero, so its margins and paddings are ignored as well. For
		/// example, a left border of 20, margin 100 and padding 60 give a width of 180.
		/// </summary>
		internal static SizeF GetTopLeftOffset(BoxStyle style)
		{
			if (style.HasNoBorderColors)
			{
				return SizeF.Empty;
			}
			SizeF sizeF = SizeF.Empty;
			sizeF.Width = style.BorderWidths[3];
			sizeF.Width += style.Margins[3];
			sizeF.Width += style.Paddings[3];
			sizeF.Height = style.BorderWidths[0];
			sizeF.Height += style.Margins[0];
			sizeF.Height += style.Paddings[0];
			return sizeF;
		}

		/// <summary>
		/// Right (index 1) and bottom (index 2) counterparts of GetTopLeftOffset, with the same
		/// zero rule.
		/// </summary>
		internal static SizeF GetBottomRightOffset(BoxStyle style)
		{
			if (style.HasNoBorderColors)
			{
				return SizeF.Empty;
			}
			SizeF sizeF = SizeF.Empty;
			sizeF.Width = style.BorderWidths[1];
			sizeF.Width += style.Margins[1];
			sizeF.Width += style.Paddings[1];
			sizeF.Height = style.BorderWidths[2];
			sizeF.Height += style.Margins[2];
			sizeF.Height += style.Paddings[2];
			return sizeF;
		}

		/// <summary>
		/// While no line has been committed yet, the requesting box is marked FirstLine and the
		/// line is indented by text-indent, read only when the box has an element.
		/// </summary>
		public virtual LineBox RequestLineBox(LayoutBox2 box)
		{
			float num = 0f;
			if (this.flowLayout.Lines.Count == 0)
			{
				box.PseudoState |= PseudoSelectors.FirstLine;
				if (base.Content != null && base.Content.Element != null)
				{
					num = TextLayoutHelper.GetTextIndent(this.ComputedStyle(), this);
				}
			}
			LineBox lineBox = this.flowLayout.RequestLineBox(box, num);
			// The line count is still zero until the first line is committed, so the returned line
			// is tagged FirstLine too.
			if (this.flowLayout.Lines.Count == 0)
			{
				lineBox.PseudoState |= PseudoSelectors.FirstLine;
			}
			return lineBox;
		}

		public bool RequestFloatClearance(Clearance clearance)
		{
			return this.flowLayout.RequestFloatClearance(clearance);
		}

		public LineBox ResizeLineBox(LineBox lineBox, LayoutBox2 box, SizeF size)
		{
			return this.flowLayout.ResizeLineBox(lineBox, box, size);
		}

		public void EstablishFloatBox(LayoutBox2 box)
		{
			this.flowLayout.EstablishFloatBox(box);
		}

		public void EstablishPositionedBox(LayoutBox2 box)
		{
			this.flowLayout.EstablishPositionedBox(box);
		}

		public IList<LayoutBox2> PositionedBoxes
		{
			get
			{
				return this.flowLayout.PositionedBoxes;
			}
		}

		/// <summary>
		/// After remeasuring, trailing boxes that allow a break are removed while more than two
		/// boxes remain. The trimmed line is then committed to the flow.
		/// </summary>
		public void CommitLineBox(LineBox lineBox, bool isFullLine)
		{
			lineBox.Remeasure();
			while (lineBox.Boxes.Count > 2 && lineBox.Boxes[lineBox.Boxes.Count - 1].AllowsBreak(false))
			{
				lineBox.Boxes.RemoveAt(lineBox.Boxes.Count - 1);
			}
			this.flowLayout.CommitLineBox(lineBox);
		}

		/// <summary>
		/// Shifts every box on the line to match text-align; boxes without an element are left
		/// alone. Without a text-align value, the default is left when IsVisible is true (direction
		/// not rtl) and right otherwise. For example, centring content 3800 wide in a 5000-wide
		/// line shifts it by 600.
		/// </summary>
		internal void AlignLine(LineBox line, bool isLastLine)
		{
			if (this.Content == null || this.Content.Element == null)
			{
				return;
			}
			string text = this.ComputedStyle().GetPropertyValue("text-align");
			if (string.IsNullOrEmpty(text))
			{
				text = (this.IsVisible ? "left" : "right");
			}
			float num = 0f;
			if ("center".Equals(text, StringComparison.InvariantCultureIgnoreCase))
			{
				num = line.Size.Width;
				num -= line.Measure(this.MaxSize).Width;
				num /= 2f;
			}
			else if ("right".Equals(text, StringComparison.InvariantCultureIgnoreCase))
			{
				num = line.Size.Width;
				num -= line.Measure(this.MaxSize).Width;
			}
			else if ("justify".Equals(text, StringComparison.InvariantCultureIgnoreCase))
			{
				// justify stretches every line but the last and skips empty lines. justify-all
				// also stretches the last line.
				if (!isLastLine && line.Boxes.Count > 0)
				{
					this.JustifyLine(line);
				}
			}
			else if ("justify-all".Equals(text, StringComparison.InvariantCultureIgnoreCase))
			{
				this.JustifyLine(line);
			}
			if (num != 0f)
			{
				foreach (LayoutBox2 box in line.Boxes)
				{
					box.Location = new PointF(box.Location.X + num, box.Location.Y);
				}
			}
		}

		/// <summary>
		/// Spreads the line's slack (line width minus content width) over text boxes with normal
		/// white space, widening them and moving every later box right. Each box moves by the extra
		/// given to earlier boxes, not its own. A line with no such text box is left unchanged,
		/// which also rules out a division by zero.
		/// </summary>
		private void JustifyLine(LineBox line)
		{
			float num = line.Size.Width - line.Measure(this.MaxSize).Width;
			var boxes = line.Boxes;
			if (!boxes.OfType<TextBox2>().Any((TextBox2 b) => b.IsNormalWhiteSpace))
			{
				return;
			}
			float num2 = 0f;
			int num3 = (from b in boxes.OfType<TextBox2>()
				where b.IsNormalWhiteSpace
				select b).Count<TextBox2>();
			float num4 = num / (float)num3;

			int num5 = (from b in boxes.OfType<TextBox2>()
				where b.IsNormalWhiteSpace
				select b.Text).Sum((string text) => text.Count((char c) => char.IsWhiteSpace(c)));
			// Slack is shared in proportion to white-space characters. For example, slack 600 over
			// boxes with 2 and 1 spaces gives 400 and 200. With no white space at all, each
			// eligible box gets an equal share, such as 600 over 3 boxes giving 200 each.
			if (num5 > 0)
			{
				foreach (LayoutBox2 element in boxes)
				{
					TextBox2 textBox = element as TextBox2;
					if (textBox != null && textBox.IsNormalWhiteSpace)
                    {
                        num4 = textBox.Text.Count((char c) => char.IsWhiteSpace(c)) * (num / num5);
                        textBox.SetSize2(new SizeF(textBox.Size.Width + num4, textBox.Size.Height));
                    }
                    else
                    {
                        num4 = 0f;
                    }
					element.Location = new PointF(element.Location.X + num2, element.Location.Y);
					num2 += num4;
				}
			}
			else
			{
				foreach (LayoutBox2 element in boxes)
				{
					TextBox2 textBox;
					if ((textBox = (element as TextBox2)) != null && textBox.IsNormalWhiteSpace)
					{
						textBox.SetSize2(new SizeF(textBox.Size.Width + num4, textBox.Size.Height));
					}
					element.Location = new PointF(element.Location.X + num2, element.Location.Y);
					if (textBox != null && textBox.IsNormalWhiteSpace)
						num2 += num4;
				}
			}
		}

		/// <summary>
		/// An empty size means "not measured", so the first read computes an unconstrained size
		/// from the flow. A box that measures to zero recomputes on every read.
		/// </summary>
		public override SizeF Size
		{
			get
			{
				if (this.size.IsEmpty)
				{
					this.size = this.flowLayout.CalcSize(-1f, -1f);
				}
				return this.size;
			}
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				base.ToString(),
				" Size: ",
				this.size.ToString(),
				" MaxSize: ",
				this.MaxSize.ToString(),
				", ChildSize: ",
				this.ChildSize.ToString()
			});
		}

		public IList<LineBox> Lines
		{
			get
			{
				return this.flowLayout.Lines;
			}
		}

		public IList<LayoutBox2> Floats
		{
			get
			{
				return this.flowLayout.Floats;
			}
		}

		/// <summary>
		/// Clears the flow and the cached size, marker width, children and sorted children, so the
		/// next access rebuilds them from content.
		/// </summary>
		public void Reset()
		{
			this.flowLayout.Reset();
			this.size = SizeF.Empty;
			this.maxListMarkerWidth = 0f;
			if (this.children != null)
			{
				this.children.Clear();
				this.children = null;
			}
			if (this.sortedChildren != null)
			{
				this.sortedChildren.Clear();
				this.sortedChildren = null;
			}
		}

		/// <summary>
		/// Built once and cached until Reset. If the first line starts with a block that has
		/// page-break settings, each line contributes its first box when that box has page-break
		/// settings. Otherwise the lines themselves are used. Floats and positioned boxes are then
		/// appended and everything is sorted with the boxes' own comparison.
		/// </summary>
		public override List<LayoutBox2> SortedChildren
		{
			get
			{
				if (this.sortedChildren == null)
				{
					this.sortedChildren = new List<LayoutBox2>();
					IEnumerable<LayoutBox2> enumerable;
					if (this.Lines.Count > 0 && this.Lines[0].Boxes.Count > 0 && this.Lines[0].Boxes[0].DisplayType == BoxType.Block && this.Lines[0].Boxes[0] is IPageBreakSettings)
					{
						enumerable = (from line in this.Lines
							select line.Boxes[0]).Where((LayoutBox2 box) => box is IPageBreakSettings);
					}
					else
					{
						IEnumerable<LayoutBox2> lines = this.Lines;
						enumerable = lines;
					}
					IEnumerable<LayoutBox2> enumerable2 = enumerable;
					this.sortedChildren.AddRange(enumerable2);
					this.sortedChildren.AddRange(this.Floats);
					this.sortedChildren.AddRange(this.PositionedBoxes);
					this.sortedChildren.Sort();
				}
				return this.sortedChildren;
			}
		}

		public float MaxListMarkerWidth
		{
			get
			{
				return this.maxListMarkerWidth;
			}
		}

		public int ListLineCount
		{
			get
			{
				return this.listLineCount;
			}
		}

		public ILayoutBox Parent
		{
			get
			{
				return this.Container;
			}
		}

		public int OrphanMinimum
		{
			get
			{
				return this.orphanMinimum;
			}
		}

		/// <summary>
		/// Always false for block boxes.
		/// </summary>
		public bool ContentCanOverflow
		{
			get
			{
				return false;
			}
		}

		public int WidowMinimum
		{
			get
			{
				return this.widowMinimum;
			}
		}

		public PageBreak PageBreakBefore
		{
			get
			{
				return this.pageBreakBefore;
			}
		}

		public PageBreak PageBreakAfter
		{
			get
			{
				return this.pageBreakAfter;
			}
		}

		public PageBreak PageBreakInside
		{
			get
			{
				return this.pageBreakInside;
			}
		}

		/// <summary>
		/// Building is idempotent: BuildChildren returns at once when the list already exists.
		/// </summary>
		public override IList<LayoutBox2> Children
		{
			get
			{
				this.BuildChildren();
				return this.children;
			}
		}

		/// <summary>
		/// Absolute offset, computed once as the parent's offset plus this box's location and then
		/// cached. PointF.Empty marks "not computed", so a box at the absolute origin recomputes
		/// each time.
		/// </summary>
		public PointF CurrentOffset
		{
			get
			{
				if (this.currentOffset.Equals(PointF.Empty))
				{
					this.currentOffset = new PointF(this.Parent.CurrentOffset.X + this.Location.X, this.Parent.CurrentOffset.Y + this.Location.Y);
				}
				return this.currentOffset;
			}
		}

		/// <summary>
		/// Creates the child list once. It is assigned before any child is added, so the Children
		/// calls below re-enter BuildChildren and return at once. Content with no element yields an
		/// empty list.
		/// </summary>
		protected virtual void BuildChildren()
		{
			if (this.children != null)
			{
				return;
			}
			this.children = new List<LayoutBox2>();
			if (base.Content != null)
			{
                if (base.Content.Element == null)
                {
                    return;
                }
                ICssStyleDeclaration style = this.ComputedStyle();
                // For blocks, direction sets IsVisible (true unless rtl) and a ChildIndex level of
                // 0 or 1. unicode-bidi:bidi-override then picks the matching override direction.
                if (this.DisplayType == BoxType.Block)
				{
					string propertyValue = this.ComputedStyle().GetPropertyValue("direction");
					this.IsVisible = !"rtl".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase);
					this.BidiOverride = DirectionalOverrideStatus.Neutral;
					if (this.IsVisible)
					{
						this.ChildIndex = 0;
						string propertyValue2 = style.GetPropertyValue("unicode-bidi");
						if ("bidi-override".Equals(propertyValue2, StringComparison.InvariantCultureIgnoreCase))
						{
							this.BidiOverride = DirectionalOverrideStatus.LeftToRight;
						}
					}
					else
					{
						this.ChildIndex = 1;
						string propertyValue3 = style.GetPropertyValue("unicode-bidi");
						if ("bidi-override".Equals(propertyValue3, StringComparison.InvariantCultureIgnoreCase))
						{
							this.BidiOverride = DirectionalOverrideStatus.RightToLeft;
						}
					}
				}
				// An element with no child nodes is enumerated as itself. The enumerator flag is
				// false for img and true for every other element.
				if (base.Content.Element.FirstChild == null)
				{
					bool flag = base.Content.Element.Name.Equals("img", StringComparison.InvariantCultureIgnoreCase);
					this.AddInlineChildren(BoxEnumerator.Create(base.Content.Element, this, !flag, this.Context));
					return;
				}
				bool flag2 = BlockBox.ContainsBlockContent(base.Content.Element.ChildNodes);
				this.containsBlocks = flag2;
				if (flag2)
				{
					this.DisplayType = BoxType.Block;
					LayoutBox2 runIn = null;
					List<LayoutBox2> list = new List<LayoutBox2>();
					List<XmlNode> list2 = base.Content.Element.ChildNodes.Cast<XmlNode>().ToList<XmlNode>();
					// Trailing br elements with empty inner XML are dropped before grouping.
					while (list2.Count > 0 && (list2[list2.Count - 1].LocalName == "br" && string.IsNullOrEmpty(list2[list2.Count - 1].InnerXml)))
					{
						list2.RemoveAt(list2.Count - 1);
					}
					// Comments and display:none are skipped. Inline elements without block
					// descendants, and non-element nodes such as text, pile up in a pending list.
					// Each block, list-item, table or other display first flushes that list into
					// an anonymous block. A pending run-in is inserted at the start of the next
					// block child and is added only that way.
					foreach (XmlNode xmlNode in list2)
					{
						if (xmlNode.NodeType != XmlNodeType.Comment)
						{
							ElementNode element;
							if ((element = (xmlNode as ElementNode)) != null)
							{
								string computedStringValue = element.GetComputedStringValue("display", PseudoSelectors.None);
								if (!"none".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
								{
									if ("block".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
									{
										if (list.Count > 0)
										{
											this.Children.Add(this.CreateAnonymousBlock(list, this, style));
											list.Clear();
										}
										if (runIn != null)
										{
											BlockBox block = new BlockBox(xmlNode, this, BoxType.Block, this.Context);
											block.Children.Insert(0, runIn);
											this.Children.Add(block);
											runIn = null;
										}
										else
										{
											this.AddBox(ContentNode.Create(xmlNode), this, this.Context, this.Children);
										}
									}
									else if ("run-in".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase) && BlockBox.GetRunInType(element) == BoxType.Inline)
									{
										runIn = LayoutBox2.Create(ContentNode.Create(xmlNode), this, this.Context);
										if (list.Count > 0)
										{
											this.Children.Add(this.CreateAnonymousBlock(list, this, style));
											list.Clear();
										}
									}
									else if ("list-item".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
									{
										if (list.Count > 0)
										{
											this.Children.Add(this.CreateAnonymousBlock(list, this, style));
											list.Clear();
										}
										this.AddBox(ContentNode.Create(xmlNode), this, this.Context, this.Children);
										// Counted so MeasureContent knows to measure list markers.
										this.listLineCount++;
									}
									else if ("table".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
									{
										if (list.Count > 0)
										{
											this.Children.Add(this.CreateAnonymousBlock(list, this, style));
											list.Clear();
										}
										this.AddBox(ContentNode.Create(xmlNode), this, this.Context, this.Children);
									}
									else if ("inline".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase) && (!xmlNode.HasChildNodes || !BlockBox.ContainsBlockContent(xmlNode.ChildNodes)))
									{
										list.Add(new BlockBox(xmlNode, this, BoxType.Inline, this.Context));
									}
									else
									{
										if (list.Count > 0)
										{
											this.Children.Add(this.CreateAnonymousBlock(list, this, style));
											list.Clear();
										}
										this.Children.Add(new BlockBox(xmlNode, this, BoxType.Block, this.Context));
									}
								}
							}
							else
							{
								list.Add(new BlockBox(xmlNode, this, BoxType.Inline, this.Context));
							}
						}
					}
					if (list.Count > 0)
					{
						this.Children.Add(this.CreateAnonymousBlock(list, this, style));
						list.Clear();
						return;
					}
				}
				else
				{
					this.AddInlineChildren(BoxEnumerator.Create(base.Content.Element.FirstChild, this, false, this.Context));
				}
			}
		}

		/// <summary>
		/// Creates a box through the LayoutBox2 factory and skips it when the factory returns null.
		/// </summary>
		private void AddBox(ContentNode content, ILayoutBox container, RenderContext context, ICollection<LayoutBox2> target)
		{
			LayoutBox2 box = LayoutBox2.Create(content, container, context);
			if (box != null)
			{
				target.Add(box);
			}
		}

		/// <summary>
		/// A single pending box is rebuilt from its element, as a LinkBox for "a" or as a new
		/// BlockBox otherwise. Several boxes are re-created from their content inside a new block
		/// that carries the parent's style, with the given container as their container. An empty
		/// list returns null.
		/// </summary>
		private BlockBox CreateAnonymousBlock(IList<LayoutBox2> boxes, ILayoutBox container, ICssStyleDeclaration style)
		{
			if (boxes.Count == 1)
			{
				BlockBox single = boxes[0] as BlockBox;
				if (object.Equals(single.LocalName, "a"))
				{
					return new LinkBox(single.Content.Element as ElementNode, container, BoxType.Inline, this.Context);
				}
				return new BlockBox(single.Content.Element, container, this.Context);
			}
			else
			{
				if (boxes.Count == 0)
				{
					return null;
				}
				BlockBox block = new BlockBox(style, container, BoxType.Block, this.Context);
				for (int i = 0; i < boxes.Count; i++)
				{
					LayoutBox2 box = boxes[i];
					if (box != null)
					{
						this.AddBox(box.Content, container, this.Context, block.Children);
					}
				}
				return block;
			}
		}

		/// <summary>
		/// True when any non-comment node, at any depth, is a non-floated block, list-item or
		/// table, or a run-in that GetRunInType resolves to Block.
		/// </summary>
		private static bool ContainsBlockContent(XmlNodeList nodes)
		{
			foreach (XmlNode xmlNode in nodes)
			{
				if (xmlNode.NodeType != XmlNodeType.Comment)
				{
					ElementNode element;
					if ((element = (xmlNode as ElementNode)) != null)
					{
						string computedStringValue = element.GetComputedStringValue("display", PseudoSelectors.None);
						if ("block".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
						{
							string computedStringValue2 = element.GetComputedStringValue("float", PseudoSelectors.None);
							if ("none".Equals(computedStringValue2, StringComparison.InvariantCultureIgnoreCase))
							{
								return true;
							}
						}
						else if ("list-item".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
						{
							string computedStringValue3 = element.GetComputedStringValue("float", PseudoSelectors.None);
							if ("none".Equals(computedStringValue3, StringComparison.InvariantCultureIgnoreCase))
							{
								return true;
							}
						}
						else if ("table".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase))
						{
							string computedStringValue4 = element.GetComputedStringValue("float", PseudoSelectors.None);
							if ("none".Equals(computedStringValue4, StringComparison.InvariantCultureIgnoreCase))
							{
								return true;
							}
						}
						else if ("run-in".Equals(computedStringValue, StringComparison.InvariantCultureIgnoreCase) && BlockBox.GetRunInType(element) == BoxType.Block)
						{
							return true;
						}
					}
					if (xmlNode.HasChildNodes && BlockBox.ContainsBlockContent(xmlNode.ChildNodes))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the children from the enumerator and sets the IsFloated and IsPositioned markers.
		/// It also adds first-letter, before and after pseudo-element boxes. For blocks, it then
		/// splits or relabels text boxes by bidi embedding level.
		/// </summary>
		private void AddInlineChildren(BoxEnumerator boxes)
		{
			ElementNode styledElement = StyleResolver.DetermineStyledElement(base.Content.Element);
			if (styledElement != null && styledElement.PseudoElements != PseudoSelectors.None)
			{
				if ((styledElement.PseudoElements & PseudoSelectors.FirstLetter) != PseudoSelectors.None && boxes.MoveNext())
				{
					LayoutBox2 first = boxes.Current;
					TextBox2 textBox;
					if ((textBox = (first as TextBox2)) != null)
					{
						// The first-letter box takes leading non-letter, non-digit characters up
						// to the first letter or digit. For example, with a quotation mark before
						// "Hello", the quote and H form the letter box and "ello" becomes a second
						// box.
						int num = 1;
						string text = textBox.Text;
						while (text.Length > num && !char.IsLetterOrDigit(text[num - 1]))
						{
							num++;
						}
						LayoutBox2 letterBox = LayoutBox2.Create(new TextContent(textBox.Content.Element, 0, num), textBox.Container, this.Context);
						letterBox.PseudoState |= PseudoSelectors.FirstLetter;
						letterBox.ChildIndex = this.ChildIndex;
						letterBox.BidiOverride = this.BidiOverride;
						this.Children.Add(letterBox);
						if (text.Length > num)
						{
							LayoutBox2 restBox = LayoutBox2.Create(new TextContent(textBox.Content.Element, num, text.Length - num), textBox.Container, this.Context);
							restBox.ChildIndex = this.ChildIndex;
							restBox.BidiOverride = this.BidiOverride;
							this.Children.Add(restBox);
						}
					}
					else
					{
						// When the first box is not text, the first-letter style is pushed onto
						// the first child element and the enumerator is rewound so that box is
						// emitted normally.
						XmlNode firstChild = styledElement.FirstChild;
						if (firstChild != null)
						{
							ElementNode childElement = StyleResolver.DetermineStyledElement(firstChild);
							if (childElement != null)
							{
								childElement.PseudoElements |= PseudoSelectors.FirstLetter;
								childElement.ApplyPseudoElement(PseudoSelectors.FirstLetter, styledElement);
							}
						}
						boxes.Reset();
					}
				}
			}
			// IsFloated marks the first box of each element run and IsPositioned marks the last,
			// judged by whether neighbouring boxes come from the same element and how they nest.
			// The final box is always marked IsPositioned.
			LayoutBox2 previous = null;
			LayoutBox2 current = null;
			while (boxes.MoveNext())
			{
				current = boxes.Current;
				current.IsFloated = false;
				if (previous == null)
				{
					current.IsFloated = true;
				}
				else if (current.Content.Element != previous.Content.Element)
				{
					if (BlockBox.IsNestedIn(previous.Content.Element, current.Content.Element))
					{
						previous.IsPositioned = true;
					}
					else if (BlockBox.IsNestedIn(current.Content.Element, previous.Content.Element))
					{
						current.IsFloated = true;
					}
					else
					{
						current.IsFloated = true;
						previous.IsPositioned = true;
					}
				}
				if (current is ListItemBox)
				{
					this.listLineCount++;
				}
				current.ChildIndex = this.ChildIndex;
				current.BidiOverride = this.BidiOverride;
				this.Children.Add(current);
				previous = current;
			}
			if (previous != null)
			{
				previous.IsPositioned = true;
			}
			if (styledElement != null)
			{
				if ((styledElement.PseudoElements & PseudoSelectors.Before) != PseudoSelectors.None)
				{
					// Only a string value for content creates a box. The keyword normal and empty
					// strings add nothing. Before content goes first in the list and after content
					// goes last.
					ICssValueBase propertyCssValue = StyleResolver.ResolveStyle(styledElement, PseudoSelectors.Before, true).GetPropertyCssValue("content");
					if (propertyCssValue != null)
					{
						string text2 = string.Empty;
						if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.String)
						{
							text2 = ((CssPrimitiveValue)propertyCssValue).GetStringValue();
						}
						if (!"normal".Equals(text2, StringComparison.InvariantCultureIgnoreCase) && text2 != null && text2.Length > 0)
						{
							TextBox2 beforeBox = new TextBox2(new TextContent2(text2, 0, text2.Length, styledElement), this.Container, this.Context);
							beforeBox.ChildIndex = this.ChildIndex;
							beforeBox.BidiOverride = this.BidiOverride;
							this.Children.Insert(0, beforeBox);
						}
					}
				}
				if ((styledElement.PseudoElements & PseudoSelectors.After) != PseudoSelectors.None)
				{
					ICssValueBase propertyCssValue2 = StyleResolver.ResolveStyle(styledElement, PseudoSelectors.After, true).GetPropertyCssValue("content");
					if (propertyCssValue2 != null)
					{
						string text3 = string.Empty;
						if (((CssPrimitiveValue)propertyCssValue2).PrimitiveType == CssPrimitiveType.String)
						{
							text3 = ((CssPrimitiveValue)propertyCssValue2).GetStringValue();
						}
						if (!"normal".Equals(text3, StringComparison.InvariantCultureIgnoreCase) && text3 != null && text3.Length > 0)
						{
							TextBox2 afterBox = new TextBox2(new TextContent2(text3, 0, text3.Length, styledElement), this.Container, this.Context);
							afterBox.ChildIndex = this.ChildIndex;
							afterBox.BidiOverride = this.BidiOverride;
							this.Children.Add(afterBox);
						}
					}
				}
			}
			if (this.DisplayType == BoxType.Block)
			{
				// Collects all text with one map entry per text box. If Helper.GetCodes reports
				// either of the two codes tested here, the explicit-embedding path splits the text
				// boxes; otherwise levels are resolved and applied. Both paths walk the children
				// in the same order CollectText used.
				List<MapEntry> list = new List<MapEntry>();
				string text4 = string.Empty;
				BlockBox.CollectText(this, list, ref text4);
				LevelOverride @override = new LevelOverride(this.ChildIndex, this.BidiOverride);
				List<CharType> list2 = Helper.CreateCharTypesFromTextInternal(text4, @override);
				if (Helper.GetCodes(text4).Any((byte b) => b == 4 || b == 6))
				{
					int start = 0;
					BlockBox.ApplyExplicitEmbeddings(this.Children, list, this.Context, ref text4, ref start);
			        return;
				}
				CharType[] array = BiDiHelper.ResolveEmbeddingLevels(list2, @override, list);
				BlockBox.ApplyEmbeddingLevels(this.Children, list, array, this.Context);
			}
		}

		/// <summary>
		/// Walks the boxes depth-first in CollectText's order and takes entries[0] for each text
		/// box, emptying the caller's list as it goes. A replacement list is spliced in place. For
		/// example, a box at index 2 replaced by three parts fills 2 to 4, and the index then moves
		/// on to 5.
		/// </summary>
		internal static void ApplyEmbeddingLevels(IList<LayoutBox2> boxes, IList<MapEntry> entries, CharType[] charTypes, RenderContext context)
		{
			int i = 0;
			while (i < boxes.Count)
			{
				LayoutBox2 box = boxes[i];
				if (box.HasChildren)
				{
					BlockBox.ApplyEmbeddingLevels(((ILayoutBox)box).Children, entries, charTypes, context);
				}
				else
				{
					TextBox2 textBox;
					if ((textBox = (box as TextBox2)) != null)
					{
						MapEntry mapEntry = entries[0];
						IList<LayoutBox2> list = BlockBox.SplitByLevels(BlockBox.GetCharTypes(charTypes, mapEntry.Start, mapEntry.Length), textBox, context);
						if (list != null)
						{
							boxes.RemoveAt(i);
							foreach (LayoutBox2 item in list)
							{
								boxes.Insert(i++, item);
							}
							i--;
						}
						entries.RemoveAt(0);
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Takes the char types for one text box. A type whose high value is a high surrogate uses
		/// two units of the UTF-16 length. For example, a length of 3 starting with a surrogate
		/// pair yields 2 entries.
		/// </summary>
		private static CharType[] GetCharTypes(CharType[] charTypes, int start, int length)
		{
			List<CharType> list = new List<CharType>();
			int num = 0;
			int num2 = start;
			while (num < length && num2 < charTypes.Length)
			{
				CharType charType = charTypes[num2];
				if (char.IsHighSurrogate(charType.HighValue))
				{
					num++;
				}
				list.Add(charType);
				num++;
				num2++;
			}
			return list.ToArray();
		}

		/// <summary>
		/// Cuts each text box's slice out of the collected text; offset is the number of characters
		/// already removed, so Start minus offset indexes the shrinking string. The slice takes in
		/// one preceding embed or override mark and one following Pop mark. The text box is then
		/// replaced with a box holding that slice.
		/// </summary>
		internal static void ApplyExplicitEmbeddings(IList<LayoutBox2> boxes, IList<MapEntry> entries, RenderContext context, ref string text, ref int offset)
		{
			int i = 0;
			while (i < boxes.Count)
			{
				LayoutBox2 box = boxes[i];
				if (box.HasChildren)
				{
					BlockBox.ApplyExplicitEmbeddings(((ILayoutBox)box).Children, entries, context, ref text, ref offset);
				}
				else
				{
					TextBox2 textBox;
					if ((textBox = (box as TextBox2)) != null)
					{
						MapEntry mapEntry = entries[0];
						char[] array = text.ToCharArray();
						int num = mapEntry.Length;
						int num2 = mapEntry.Start - offset;
						// For example, with an embed mark at index 0 and an entry at Start 1,
						// Length 2 and offset 0, the slice becomes indexes 0 to 2 and offset grows
						// to 3.
						if (num2 > 0)
						{
							UnicodeClass unicodeClass = BidiClassTable.GetUnicodeClass(array[num2 - 1]);
							if (unicodeClass == UnicodeClass.OverrideRtl || unicodeClass == UnicodeClass.OverrideLtr || unicodeClass == UnicodeClass.EmbedRtl || unicodeClass == UnicodeClass.EmbedLtr)
							{
								num2--;
								num++;
							}
						}
						int num3 = num2 + num;
						if (num3 < array.Length)
						{
							UnicodeClass unicodeClass2 = BidiClassTable.GetUnicodeClass(array[num3]);
							if (unicodeClass2 == UnicodeClass.Pop)
							{
								num++;
							}
						}
						char[] array2 = new char[num];
						System.Array.Copy(array, num2, array2, 0, num);
						string remaining = new string(array);
						text = remaining.Remove(num2, num);
						offset = num + offset;
						IList<LayoutBox2> list = BlockBox.CreateTextBoxes(textBox, context, array2);
						if (list != null)
						{
							boxes.RemoveAt(i);
							foreach (LayoutBox2 item in list)
							{
								boxes.Insert(i++, item);
							}
							i--;
						}
						entries.RemoveAt(0);
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Returns null when the box is kept and only its level and override are updated from its
		/// first char type. Otherwise it returns a replacement list: one box per level range when a
		/// split is needed, or a single box when the reordered text differs from the layout text.
		/// New boxes copy the original's layout state.
		/// </summary>
		private static IList<LayoutBox2> SplitByLevels(CharType[] charTypes, TextBox2 textBox, RenderContext context)
		{
			TextBox2 replacement = null;
			string text = Helper.StringFromCharType(charTypes);
			if (string.Compare(textBox.GetLayoutText(null), text, false, CultureInfo.InvariantCulture) != 0)
			{
				replacement = (LayoutBox2.Create(new TextContent2(text, 0, charTypes.Length, textBox.Content.Element), textBox.Container, context) as TextBox2);
				TextLayoutHelper.CopyLayoutState(replacement, textBox);
			}
			if (Helper.NeedsSplit(charTypes))
			{
				List<LayoutBox2> list = new List<LayoutBox2>();
				foreach (MapEntry m in Helper.GetSplitRanges(charTypes))
				{
					text = Helper.StringFromCharType(charTypes, m.Start, m.Length);
					TextBox2 part = LayoutBox2.Create(new TextContent2(text, 0, text.Length, textBox.Content.Element), textBox.Container, context) as TextBox2;
					TextLayoutHelper.CopyLayoutState(part, textBox);
					part.ChildIndex = charTypes[m.Start].LevelOverride.Level;
					part.BidiOverride = charTypes[m.Start].LevelOverride.OverrideStatus;
					list.Add(part);
				}
				return list;
			}
			if (replacement != null)
			{
				if (charTypes.Length != 0)
				{
					replacement.ChildIndex = charTypes[0].LevelOverride.Level;
					replacement.BidiOverride = charTypes[0].LevelOverride.OverrideStatus;
				}
				return new List<LayoutBox2>
				{
					replacement
				};
			}
			if (charTypes.Length != 0)
			{
				textBox.ChildIndex = charTypes[0].LevelOverride.Level;
				textBox.BidiOverride = charTypes[0].LevelOverride.OverrideStatus;
			}
			return null;
		}

		/// <summary>
		/// Always returns a one-item list with a new text box holding the given characters and the
		/// original's layout state.
		/// </summary>
		private static IList<LayoutBox2> CreateTextBoxes(TextBox2 textBox, RenderContext context, char[] chars)
		{
			TextBox2 replacement = null;
			string text = new string(chars);
			replacement = (LayoutBox2.Create(new TextContent2(text, 0, text.Length, textBox.Content.Element), textBox.Container, context) as TextBox2);
			TextLayoutHelper.CopyLayoutState(replacement, textBox);
			return new List<LayoutBox2>
			{
				replacement
			};
		}

		/// <summary>
		/// Depth-first text gathering. For boxes with unicode-bidi embed or bidi-override, their
		/// children are wrapped in an opening control character chosen by that value and the
		/// direction, and a closing character. Each text box records its start and length in the
		/// text so far.
		/// </summary>
		private static void CollectText(LayoutBox2 box, IList<MapEntry> entries, ref string text)
		{
			if (box.HasChildren)
			{
				string propertyValue = box.ComputedStyle().GetPropertyValue("unicode-bidi");
				bool flag = "embed".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase);
				bool flag2 = "bidi-override".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase);
				string propertyValue2 = box.ComputedStyle().GetPropertyValue("direction");
				bool flag3 = !"rtl".Equals(propertyValue2, StringComparison.InvariantCultureIgnoreCase);
				if (flag)
				{
					if (flag3)
					{
						text += char.ConvertFromUtf32(8234);
					}
					else
					{
						text += char.ConvertFromUtf32(8235);
					}
				}
				else if (flag2)
				{
					if (flag3)
					{
						text += char.ConvertFromUtf32(8237);
					}
					else
					{
						text += char.ConvertFromUtf32(8238);
					}
				}
				foreach (LayoutBox2 child in ((ILayoutBox)box).Children)
				{
					BlockBox.CollectText(child, entries, ref text);
				}
				if (flag || flag2)
				{
					text += char.ConvertFromUtf32(8236);
				}
				return;
			}
			TextBox2 textBox;
			if ((textBox = (box as TextBox2)) != null)
			{
				string layoutText = textBox.GetLayoutText(null);
				entries.Add(new MapEntry(text.Length, layoutText.Length));
				text += layoutText;
			}
		}

		/// <summary>
		/// Walks up from node's parent through styled elements while the parent still belongs to an
		/// HtmlDocument. It returns true on reaching ancestor's styled element, so a node never
		/// counts as nested in itself through the start.
		/// </summary>
		internal static bool IsNestedIn(XmlNode node, XmlNode ancestor)
		{
			ElementNode current = StyleResolver.DetermineStyledElement(node.ParentNode);
			ElementNode target = StyleResolver.DetermineStyledElement(ancestor);
			while (current != null)
			{
				if (current == target)
				{
					return true;
				}
				if (current.ParentNode != null)
				{
					if (current.ParentNode.OwnerDocument is HtmlDocument)
					{
						current = StyleResolver.DetermineStyledElement(current.ParentNode);
						continue;
					}
				}
				current = null;
			}
			return false;
		}

		/// <summary>
		/// Block when any child element is display:block. Otherwise Inline when the immediate next
		/// sibling is a block element, so a text node in between makes it Block. Every other case
		/// is Block.
		/// </summary>
		internal static BoxType GetRunInType(ElementNode element)
		{
            foreach (XmlNode xmlNode in element.ChildNodes)
            {
                ElementNode child;
                if ((child = (xmlNode as ElementNode)) != null && "block".Equals(child.GetComputedStringValue("display", PseudoSelectors.None), StringComparison.InvariantCultureIgnoreCase))
                {
                    return BoxType.Block;
                }
            }
            if (element.NextSibling != null && element.NextSibling is ElementNode && "block".Equals(((ElementNode)element.NextSibling).GetComputedStringValue("display", PseudoSelectors.None), StringComparison.InvariantCultureIgnoreCase))
            {
                return BoxType.Inline;
            }
            return BoxType.Block;
		}

		/// <summary>
		/// Splits only when the measured height exceeds the space given.
		/// </summary>
		public override bool ForceToSplit(float maxHeight)
		{
			return this.Size.Height > maxHeight;
		}

		/// <summary>
		/// Set only by the style constructor; when non-null, ComputedStyle returns it.
		/// </summary>
		private ICssStyleDeclaration overrideStyle;

		private bool containsBlocks;

		private BoxStyle boxStyle;

		private FlowLayout flowLayout;

		/// <summary>
		/// SizeF.Empty means not measured yet; see Size.
		/// </summary>
		private SizeF size = SizeF.Empty;

		/// <summary>
		/// Null until SortedChildren first builds it; Reset sets it back to null.
		/// </summary>
		private List<LayoutBox2> sortedChildren;

		private float maxListMarkerWidth = 0f;

		/// <summary>
		/// Incremented for list items found while building children; MeasureContent measures
		/// markers only when it is above zero.
		/// </summary>
		private int listLineCount = 0;

		private PointF currentOffset = Point.Empty;

		/// <summary>
		/// Defaults to 2 for orphans and widows, kept unless the style supplies a number.
		/// </summary>
		private int orphanMinimum = 2;

		private int widowMinimum = 2;

		private PageBreak pageBreakBefore;

		private PageBreak pageBreakAfter;

		/// <summary>
		/// page-break-inside defaults to Avoid, while before and after default to the enum's zero
		/// value.
		/// </summary>
		private PageBreak pageBreakInside = PageBreak.Avoid;

		/// <summary>
		/// Null means BuildChildren has not run since construction or the last Reset.
		/// </summary>
		private IList<LayoutBox2> children = null;

		/// <summary>
		/// Mutable holder for the status and page number that Draw passes down. Draw swaps its
		/// status for each nested child and restores it after.
		/// </summary>
		private sealed class BoxStatusTracker : IBoxStatusTracker
		{
			public LayoutBox CurrentBoxStatus
			{
				get
				{
					return this.currentBoxStatus;
				}
				set
				{
					this.currentBoxStatus = value;
				}
			}

			public int CurrentPageNumber
			{
				get
				{
					return this.currentPageNumber;
				}
				set
				{
					this.currentPageNumber = value;
				}
			}

			private LayoutBox currentBoxStatus;

			private int currentPageNumber;
		}
		/// <summary>
		/// Tags that open an accessible structure element. StartAccessibleElement and
		/// EndAccessibleElement both check this list, which keeps their calls paired.
		/// </summary>
		private static readonly string[] accessibleTags = new string[]
		{
			"p",
			"h1",
			"h2",
			"h3",
			"h4",
			"h5",
			"h6",
			"ol",
			"ul"
		};
	}
}

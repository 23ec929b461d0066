/*
 * Builds the layout boxes for styled, HTML-like formatted text: box edge metrics, XML entity
 * references, hyperlinks and images. BoxStyle resolves a computed CSS style into four-element
 * arrays for margins, paddings, border widths, styles and colors. EntityReferenceBox lays out an
 * entity's inner text as an ordinary text box. LinkBox reads its href and, before layout, ORs a
 * link pseudo-state into every descendant box. ImageBox measures an image together with its
 * margins, borders and paddings, caches where the image sits inside the box, then draws it with an
 * optional hyperlink action, accessibility tags and a border, and registers the same rectangle as
 * an interactive area.
 */
using gcc = GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Svg;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
/// <summary>
/// Resolved edge metrics for one box. Every array is indexed 0 = top, 1 = right, 2 = bottom, 3 =
/// left. ImageBox's border drawing reads them.
/// </summary>
internal class BoxStyle
{
	/// <summary>
	/// Margins are stored as read and never clamped, so they may be negative. Paddings and border
	/// widths are clamped to zero or more.
	/// </summary>
	internal float[] Margins;

	internal float[] Paddings;

	internal float[] BorderWidths;

	internal Color[] BorderColors;

	internal BorderStyle[] BorderStyles;

	/// <summary>
	/// Guard used before indexing the arrays. It is true for Empty, whose arrays are all null.
	/// </summary>
	internal bool HasNoBorderColors => BorderColors == null || BorderColors.Length == 0;

	/// <summary>
	/// Shared instance with every array null. ToString returns an empty string for it.
	/// </summary>
	public static readonly BoxStyle Empty = new BoxStyle();

	internal BoxStyle()
	{
	}

	/// <summary>
	/// Percentages for all four margins and paddings, vertical ones included, resolve against
	/// container.Container.MaxSize.Width. Values that are missing or not primitive leave that side
	/// at 0.
	/// </summary>
	internal BoxStyle(ICssStyleDeclaration computedStyle, LayoutBox2 container)
	{
		float top = 0f;
		float left = 0f;
		float bottom = 0f;
		float right = 0f;
		ICssValueBase propertyCssValue = computedStyle.GetPropertyCssValue("margin-top");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
			{
				// Example: margin-top 10% with a max width of 300 gives 300 * 10 / 100 = 30.
				top = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
				top /= 100f;
			}
			else
			{
				top = ((CssPrimitiveValue)propertyCssValue).GetLength();
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("margin-left");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
			{
				left = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
				left /= 100f;
			}
			else
			{
				left = ((CssPrimitiveValue)propertyCssValue).GetLength();
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("margin-bottom");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
			{
				bottom = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
				bottom /= 100f;
			}
			else
			{
				bottom = ((CssPrimitiveValue)propertyCssValue).GetLength();
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("margin-right");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
			{
				right = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
				right /= 100f;
			}
			else
			{
				right = ((CssPrimitiveValue)propertyCssValue).GetLength();
			}
		}
		Margins = new float[4] { top, right, bottom, left };
		// Resets the locals so that padding sides with no value default to 0 instead of keeping
		// the margin values.
		top = right = bottom = left = 0f;
		propertyCssValue = computedStyle.GetPropertyCssValue("padding-top");
		if (propertyCssValue != null)
		{
			if (propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
				{
					top = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
					top /= 100f;
				}
				else
				{
					top = ((CssPrimitiveValue)propertyCssValue).GetLength();
				}
				// Negative padding is clamped to 0. Margins above get no such clamp.
				if (top < 0f)
				{
					top = 0f;
				}
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("padding-left");
		if (propertyCssValue != null)
		{
			if (propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
				{
					left = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
					left /= 100f;
				}
				else
				{
					left = ((CssPrimitiveValue)propertyCssValue).GetLength();
				}
				if (left < 0f)
				{
					left = 0f;
				}
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("padding-bottom");
		if (propertyCssValue != null)
		{
			if (propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
				{
					bottom = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
					bottom /= 100f;
				}
				else
				{
					bottom = ((CssPrimitiveValue)propertyCssValue).GetLength();
				}
				if (bottom < 0f)
				{
					bottom = 0f;
				}
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("padding-right");
		if (propertyCssValue != null)
		{
			if (propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				if (((CssPrimitiveValue)propertyCssValue).PrimitiveType == CssPrimitiveType.Percentage)
				{
					right = (float)((double)container.Container.MaxSize.Width * ((CssPrimitiveValue)propertyCssValue).GetFloatValue(CssPrimitiveType.Percentage));
					right /= 100f;
				}
				else
				{
					right = ((CssPrimitiveValue)propertyCssValue).GetLength();
				}
				if (right < 0f)
				{
					right = 0f;
				}
			}
		}
		Paddings = new float[4] { top, right, bottom, left };
		top = right = bottom = left = 0f;
		// Sides are read in the order top, left, bottom, right, but each one is stored at its
		// fixed index (0, 3, 2, 1).
		BorderStyles = new BorderStyle[4];
		string text = computedStyle.GetPropertyValue("border-top-style");
		BorderStyles[0] = ParseBorderStyle(text);
		// A width is read only for a style other than the enum's zero value and Hidden. Otherwise
		// the side's width is forced to 0, even if border-top-width is set. Border widths are read
		// as lengths only, with no percentage branch.
		if (BorderStyles[0] != 0 && BorderStyles[0] != BorderStyle.Hidden)
		{
			propertyCssValue = computedStyle.GetPropertyCssValue("border-top-width");
			if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				top = ((CssPrimitiveValue)propertyCssValue).GetLength();
				if (top < 0f)
				{
					top = 0f;
				}
			}
		}
		else
		{
			top = 0f;
		}
		text = computedStyle.GetPropertyValue("border-left-style");
		BorderStyles[3] = ParseBorderStyle(text);
		if (BorderStyles[3] != 0 && BorderStyles[3] != BorderStyle.Hidden)
		{
			propertyCssValue = computedStyle.GetPropertyCssValue("border-left-width");
			if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				left = ((CssPrimitiveValue)propertyCssValue).GetLength();
				if (left < 0f)
				{
					left = 0f;
				}
			}
		}
		else
		{
			left = 0f;
		}
		text = computedStyle.GetPropertyValue("border-bottom-style");
		BorderStyles[2] = ParseBorderStyle(text);
		if (BorderStyles[2] != 0 && BorderStyles[2] != BorderStyle.Hidden)
		{
			propertyCssValue = computedStyle.GetPropertyCssValue("border-bottom-width");
			if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				bottom = ((CssPrimitiveValue)propertyCssValue).GetLength();
				if (bottom < 0f)
				{
					bottom = 0f;
				}
			}
		}
		else
		{
			bottom = 0f;
		}
		text = computedStyle.GetPropertyValue("border-right-style");
		BorderStyles[1] = ParseBorderStyle(text);
		if (BorderStyles[1] != 0 && BorderStyles[1] != BorderStyle.Hidden)
		{
			propertyCssValue = computedStyle.GetPropertyCssValue("border-right-width");
			if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
			{
				right = ((CssPrimitiveValue)propertyCssValue).GetLength();
				if (right < 0f)
				{
					right = 0f;
				}
			}
		}
		else
		{
			right = 0f;
		}
		BorderWidths = new float[4] { top, right, bottom, left };
		// The CSS color property, or Transparent if it is absent, is the fallback for every border
		// side.
		Color color = Color.Transparent;
		propertyCssValue = computedStyle.GetPropertyCssValue("color");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			color = BlockBox.ToColor(propertyCssValue);
		}
		Color topColor = color;
		Color leftColor = color;
		Color bottomColor = color;
		Color rightColor = color;
		propertyCssValue = computedStyle.GetPropertyCssValue("border-top-color");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			topColor = BlockBox.ToColor(propertyCssValue);
			// Only alpha is compared, so any fully transparent border color falls back to the text
			// color. For example, rgba(255,0,0,0) becomes the value of color.
			if (topColor.A == Color.Transparent.A)
			{
				topColor = color;
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("border-left-color");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			leftColor = BlockBox.ToColor(propertyCssValue);
			if (leftColor.A == Color.Transparent.A)
			{
				leftColor = color;
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("border-bottom-color");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			bottomColor = BlockBox.ToColor(propertyCssValue);
			if (bottomColor.A == Color.Transparent.A)
			{
				bottomColor = color;
			}
		}
		propertyCssValue = computedStyle.GetPropertyCssValue("border-right-color");
		if (propertyCssValue != null && propertyCssValue.CssValueType == CssValueType.PrimitiveValue)
		{
			rightColor = BlockBox.ToColor(propertyCssValue);
			if (rightColor.A == Color.Transparent.A)
			{
				rightColor = color;
			}
		}
		// Stored in the same top, right, bottom, left order as the other arrays.
		BorderColors = new Color[4] { topColor, rightColor, bottomColor, leftColor };
	}

	/// <summary>
	/// Matches case-insensitively by lowercasing. Any unrecognised keyword maps to None. ToLower is
	/// called on value, so it must not be null.
	/// </summary>
	private static BorderStyle ParseBorderStyle(string value)
	{
		BorderStyle result = BorderStyle.None;
		string a = value.ToLower();
		if (!(a == "none"))
		{
			if (!(a == "hidden"))
			{
				if (!(a == "dotted"))
				{
					if (!(a == "dashed"))
					{
						if (!(a == "solid"))
						{
							if (!(a == "double"))
							{
								if (!(a == "groove"))
								{
									if (!(a == "ridge"))
									{
										if (!(a == "inset"))
										{
											if (!(a == "outset"))
											{
												return result;
											}
											return BorderStyle.Outset;
										}
										return BorderStyle.Inset;
									}
									return BorderStyle.Ridge;
								}
								return BorderStyle.Groove;
							}
							return BorderStyle.Double;
						}
						return BorderStyle.Solid;
					}
					return BorderStyle.Dashed;
				}
				return BorderStyle.Dotted;
			}
			return BorderStyle.Hidden;
		}
		return BorderStyle.None;
	}

	/// <summary>
	/// Returns an empty string unless BorderWidths, Paddings and BorderColors are all set. Sides
	/// are listed top, bottom, left, right, each reading its own array index.
	/// </summary>
	public override string ToString()
	{
		string text = "";
		if (BorderWidths != null)
		{
			if (Paddings != null)
			{
				if (BorderColors != null)
				{
					text += $"Top border width:{BorderWidths[0]} style:{BorderStyles[0]} color:{BorderColors[0]} margin:{Margins[0]} padding:{Paddings[0]}";
					text = text + $";Bottom border width:{BorderWidths[2]} style:{BorderStyles[2]} color:{BorderColors[2]} margin:{Margins[2]} padding:{Paddings[2]}";
					text = text + $";Left border width:{BorderWidths[3]} style:{BorderStyles[3]} color:{BorderColors[3]} margin:{Margins[3]} padding:{Paddings[3]}";
					text = text + $";Right border width:{BorderWidths[1]} style:{BorderStyles[1]} color:{BorderColors[1]} margin:{Margins[1]} padding:{Paddings[1]}";
				}
			}
		}
		return text;
	}
}
/// <summary>
/// A text box whose content is the entity's whole inner text, from 0 to its length. It also keeps
/// the entity's local name.
/// </summary>
internal class EntityReferenceBox : TextBox2
{
	private string entityName;

	internal string EntityName => entityName;

	public EntityReferenceBox(XmlEntityReference entity, ILayoutBox container, RenderContext context)
		: base(new TextContent2(entity.InnerText, 0, entity.InnerText.Length, entity), container, context)
	{
		entityName = entity.LocalName;
	}
}
/// <summary>
/// A block box for a link element. It records the target URL and passes a pseudo-state down to its
/// descendants before layout.
/// </summary>
internal class LinkBox : BlockBox
{
	private string href;

	private LinkState linkState;

	internal string Href => href;

	public LinkBox(ElementNode element, ILayoutBox container, BoxType type, RenderContext context)
		: base(element, container, type, context)
	{
		// A missing href becomes an empty string, so Href is never null for a constructed box.
		if (element.HasAttribute("href"))
		{
			href = element.GetAttribute("href");
		}
		else
		{
			href = string.Empty;
		}
		linkState = LinkState.Normal;
	}

	/// <summary>
	/// Any state other than Active, Visited, Hover or Focus maps to the Link pseudo-selector. The
	/// chosen flag is set on this box and then on every descendant.
	/// </summary>
	public override void PrepareToLayout()
	{
		UpdateLinkState();
		switch (linkState)
		{
		case LinkState.Active:
			PseudoState = PseudoSelectors.Active;
			break;
		case LinkState.Visited:
			PseudoState = PseudoSelectors.Visited;
			break;
		case LinkState.Hover:
			PseudoState = PseudoSelectors.Hover;
			break;
		case LinkState.Focus:
			PseudoState = PseudoSelectors.Focus;
			break;
		default:
			PseudoState = PseudoSelectors.Link;
			break;
		}
		ApplyPseudoState(Children, PseudoState);
	}

	/// <summary>
	/// Recurses depth-first through boxes that implement ILayoutBox and have children. The flag is
	/// ORed in, so pseudo-states already set on a descendant are kept.
	/// </summary>
	private static void ApplyPseudoState(IList<LayoutBox2> children, PseudoSelectors value)
	{
		foreach (LayoutBox2 child in children)
		{
			child.PseudoState |= value;
			if (child is ILayoutBox && child.HasChildren)
			{
				ApplyPseudoState(((ILayoutBox)child).Children, value);
			}
		}
	}

	private void UpdateLinkState()
	{
	}
}
/// <summary>
/// A leaf box for one image. Margins, borders and paddings come from the computed style, and the
/// image size comes from explicit width and height or from the image data.
/// </summary>
internal class ImageBox : LayoutBox2
{
	private ImageContentRange imageRange;

	private BoxStyle boxStyle;

	/// <summary>
	/// The image rectangle relative to the box origin: offset by top/left margin, border and
	/// padding, and sized to the image. A non-empty value makes MeasureContent return the cached
	/// Size.
	/// </summary>
	private RectangleF imageBounds = Rectangle.Empty;

	/// <summary>
	/// Location holds the top/left margins. Width and Height add up border, padding, image, padding
	/// and border along each axis.
	/// </summary>
	private RectangleF boxBounds = Rectangle.Empty;

	internal string ImageUrl => imageRange?.ImageSource ?? string.Empty;

	public ImageBox(ImageContentRange imageRange, ILayoutBox container, BoxType type, RenderContext context)
		: base(imageRange, container, type, context)
	{
		this.imageRange = imageRange;
		// Computed once, with this box as container, so its percentages resolve against this box's
		// Container.MaxSize.Width.
		boxStyle = new BoxStyle(ComputedStyle(), this);
	}

	/// <summary>
	/// An image cannot break across pages, so it asks for a split whenever its measured height
	/// exceeds the space left.
	/// </summary>
	public override bool ForceToSplit(float maxHeight)
	{
		return Size.Height > maxHeight;
	}

	/// <summary>
	/// RectangleF.IsEmpty is true when width or height is 0 or less, so the cache is used only
	/// after a measure that produced a positive image size. Example with width 100, margin-left 5,
	/// solid border-left 2, padding-left 3 and the mirrored right side: imageBounds.X = 10,
	/// boxBounds spans 5 to 115, and the result width is 115 + 5 = 120.
	/// </summary>
	protected override SizeF MeasureContent(SizeF availableSize)
	{
		if (!imageBounds.IsEmpty)
		{
			return Size;
		}
		ICssStyleDeclaration style = ComputedStyle();
		SizeF result = SizeF.Empty;
		// Margins here are taken as plain lengths. Unlike BoxStyle, there is no percentage branch.
		CssPrimitiveValue marginTop = style.GetPropertyCssValue("margin-top") as CssPrimitiveValue;
		if (marginTop != null && marginTop.CssValueType == CssValueType.PrimitiveValue)
		{
			boxBounds.Y = marginTop.GetLength();
		}
		CssPrimitiveValue marginLeft = style.GetPropertyCssValue("margin-left") as CssPrimitiveValue;
		if (marginLeft != null && marginLeft.CssValueType == CssValueType.PrimitiveValue)
		{
			boxBounds.X = marginLeft.GetLength();
		}
		// The image starts at the margin corner and is then pushed right and down by the border
		// and padding widths.
		imageBounds.Location = boxBounds.Location;
		string propertyValue = style.GetPropertyValue("border-top-style");
		if (!"none".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase) && !"hidden".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
		{
			CssPrimitiveValue borderTopWidth = style.GetPropertyCssValue("border-top-width") as CssPrimitiveValue;
			if (borderTopWidth != null && borderTopWidth.CssValueType == CssValueType.PrimitiveValue)
			{
				float num = System.Math.Max(0f, borderTopWidth.GetLength());
				imageBounds.Y += num;
				// The height is assigned rather than added here, because this is the first term of
				// the vertical extent.
				boxBounds.Height = num;
			}
		}
		propertyValue = style.GetPropertyValue("border-left-style");
		if (!"none".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase) && !"hidden".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
		{
			CssPrimitiveValue borderLeftWidth = style.GetPropertyCssValue("border-left-width") as CssPrimitiveValue;
			if (borderLeftWidth != null && borderLeftWidth.CssValueType == CssValueType.PrimitiveValue)
			{
				boxBounds.Width = System.Math.Max(0f, borderLeftWidth.GetLength());
				imageBounds.X += boxBounds.Width;
			}
		}
		CssPrimitiveValue paddingTop = style.GetPropertyCssValue("padding-top") as CssPrimitiveValue;
		if (paddingTop != null && paddingTop.CssValueType == CssValueType.PrimitiveValue)
		{
			float num2 = System.Math.Max(0f, paddingTop.GetLength());
			imageBounds.Y += num2;
			boxBounds.Height += num2;
		}
		CssPrimitiveValue paddingLeft = style.GetPropertyCssValue("padding-left") as CssPrimitiveValue;
		if (paddingLeft != null && paddingLeft.CssValueType == CssValueType.PrimitiveValue)
		{
			float num3 = System.Math.Max(0f, paddingLeft.GetLength());
			imageBounds.X += num3;
			boxBounds.Width += num3;
		}
		// -1 means "not given": that dimension is filled later from the image's own dimensions.
		float width = -1f;
		CssPrimitiveValue widthValue = style.GetPropertyCssValue("width") as CssPrimitiveValue;
		if (widthValue != null && widthValue.CssValueType == CssValueType.PrimitiveValue)
		{
			if (widthValue.PrimitiveType == CssPrimitiveType.Percentage)
			{
				// Percentages use Container.ChildSize.Width minus the horizontal margins, borders
				// and paddings from boxStyle. Example: 50% of 400 = 200, minus 5+5, 2+2 and 3+3,
				// leaves 180. A negative result clamps to 0.
				width = (float)((double)Container.ChildSize.Width * widthValue.GetFloatValue(CssPrimitiveType.Percentage));
				width /= 100f;
				if (!boxStyle.HasNoBorderColors)
				{
					width -= boxStyle.Margins[3] + boxStyle.Margins[1] + boxStyle.BorderWidths[3] + boxStyle.BorderWidths[1] + boxStyle.Paddings[3] + boxStyle.Paddings[1];
				}
				if (width < 0f)
				{
					width = 0f;
				}
			}
			else if (widthValue.PrimitiveType != CssPrimitiveType.Ident)
			{
				width = widthValue.GetLength();
				if (width < 0f)
				{
					// A negative explicit length is treated as not given, so the intrinsic width
					// is used instead.
					width = -1f;
				}
			}
		}
		float height = -1f;
		CssPrimitiveValue heightValue = style.GetPropertyCssValue("height") as CssPrimitiveValue;
		if (heightValue != null && heightValue.CssValueType == CssValueType.PrimitiveValue)
		{
			if (heightValue.PrimitiveType == CssPrimitiveType.Percentage)
			{
				height = (float)((double)Container.ChildSize.Height * heightValue.GetFloatValue(CssPrimitiveType.Percentage));
				height /= 100f;
				if (!boxStyle.HasNoBorderColors)
				{
					height -= boxStyle.Margins[0] + boxStyle.Margins[2] + boxStyle.BorderWidths[0] + boxStyle.BorderWidths[2] + boxStyle.Paddings[0] + boxStyle.Paddings[2];
				}
				if (height < 0f)
				{
					height = 0f;
				}
			}
			else if (heightValue.PrimitiveType != CssPrimitiveType.Ident)
			{
				height = heightValue.GetLength();
				if (height < 0f)
				{
					height = -1f;
				}
			}
		}
		// A missing image or stream gives an empty size and leaves imageBounds empty, so later
		// calls measure again.
		GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageInfo = imageRange.GetImage(Context.ImageService);
		if (imageInfo == null || imageInfo.Stream == null)
		{
			return SizeF.Empty;
		}
		// SVG images are measured as empty.
		if (imageInfo.MimeType == "image/svg+xml")
		{
			return SizeF.Empty;
		}
		// The stream is opened only when a dimension is missing, and the using block disposes of
		// it. Unsupported or invalid image data gives an empty size.
		if (width == -1f || height == -1f)
		{
			using (Stream stream = imageInfo.Stream)
			{
				try
				{
					// Each missing dimension is taken from the image on its own, and the aspect
					// ratio is not kept. Example: width 100 with height auto on a 400x200 image
					// gives 100x200.
					SizeF dimensions = GrapeCity.ActiveReports.Rendering.Image.ImageHelper.GetDimensions(stream);
					if (width == -1f)
					{
						width = dimensions.Width;
					}
					if (height == -1f)
					{
						height = dimensions.Height;
					}
				}
				catch (Exception ex) when (ex is NotSupportedException || ex is InvalidDataException)
				{
					return SizeF.Empty;
				}
			}
		}
		imageBounds.Width = width;
		imageBounds.Height = height;
		// Set to the image height first, then overwritten below with the full measured height.
		Baseline = imageBounds.Height;
		boxBounds.Height += imageBounds.Height;
		boxBounds.Width += imageBounds.Width;
		CssPrimitiveValue paddingBottom = style.GetPropertyCssValue("padding-bottom") as CssPrimitiveValue;
		if (paddingBottom != null && paddingBottom.CssValueType == CssValueType.PrimitiveValue)
		{
			boxBounds.Height += System.Math.Max(0f, paddingBottom.GetLength());
		}
		CssPrimitiveValue paddingRight = style.GetPropertyCssValue("padding-right") as CssPrimitiveValue;
		if (paddingRight != null && paddingRight.CssValueType == CssValueType.PrimitiveValue)
		{
			boxBounds.Width += System.Math.Max(0f, paddingRight.GetLength());
		}
		propertyValue = style.GetPropertyValue("border-bottom-style");
		if (!"none".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase) && !"hidden".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
		{
			CssPrimitiveValue borderBottomWidth = style.GetPropertyCssValue("border-bottom-width") as CssPrimitiveValue;
			if (borderBottomWidth != null && borderBottomWidth.CssValueType == CssValueType.PrimitiveValue)
			{
				boxBounds.Height += System.Math.Max(0f, borderBottomWidth.GetLength());
			}
		}
		propertyValue = style.GetPropertyValue("border-right-style");
		if (!"none".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase) && !"hidden".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
		{
			CssPrimitiveValue borderRightWidth = style.GetPropertyCssValue("border-right-width") as CssPrimitiveValue;
			if (borderRightWidth != null && borderRightWidth.CssValueType == CssValueType.PrimitiveValue)
			{
				boxBounds.Width += System.Math.Max(0f, borderRightWidth.GetLength());
			}
		}
		// Bottom and Right already include the top/left margin offset held in boxBounds' location.
		// The bottom and right margins, which are not clamped, are added on top.
		result.Height = boxBounds.Bottom;
		result.Width = boxBounds.Right;
		CssPrimitiveValue marginBottom = style.GetPropertyCssValue("margin-bottom") as CssPrimitiveValue;
		if (marginBottom != null && marginBottom.CssValueType == CssValueType.PrimitiveValue)
		{
			result.Height += marginBottom.GetLength();
		}
		CssPrimitiveValue marginRight = style.GetPropertyCssValue("margin-right") as CssPrimitiveValue;
		if (marginRight != null && marginRight.CssValueType == CssValueType.PrimitiveValue)
		{
			result.Width += marginRight.GetLength();
		}
		SetSize(result);
		Baseline = result.Height;
		return Size;
	}

	/// <summary>
	/// Draws the image at the cached offset inside the box's current location. The border is drawn
	/// afterwards.
	/// </summary>
	public override void Draw(gcc.GraphicsRenderContext context, IBoxStatusTracker content)
	{
		ICssStyleDeclaration style = ComputedStyle();
		RectangleF bounds = new RectangleF(Location, Size);
		RectangleF rectangle;
		if (style != null)
		{
			RectangleF imageRect = new RectangleF(bounds.X + imageBounds.X, bounds.Y + imageBounds.Y, imageBounds.Width, imageBounds.Height);
			// A hyperlink is emitted only when the direct container is a LinkBox and the canvas
			// can render actions. It covers the image rectangle, not the whole box.
			if (context.Canvas is IActionRenderer actionRenderer && Container is LinkBox linkBox)
			{
				actionRenderer.RenderAction(new HyperLinkAction2(linkBox.Href), imageRect, content.CurrentPageNumber);
			}
			// The image is fetched from the image service again at draw time. Nothing is drawn for
			// it if there is no stream.
			GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageInfo = imageRange.GetImage(Context.ImageService);
			if (imageInfo != null && imageInfo.Stream != null)
			{
				// The alt attribute may be absent, in which case the accessible element gets a
				// null description.
				string text = Content.Element.Attributes["alt"]?.Value;
				IAccessibleCanvas accessibleCanvas = context.Canvas as IAccessibleCanvas;
				if (accessibleCanvas != null)
				{
					// StartElement and EndElement wrap only the image draw, so the border below is
					// not part of the accessible image element.
					accessibleCanvas.StartElement(new AccessibleImage(text, imageRect));
				}
				using (gcc.ImageEx imageEx = context.Canvas.CreateImage(imageInfo))
				{
					context.Canvas.DrawImage(imageEx, imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height, 100f);
				}
				if (accessibleCanvas != null)
				{
					accessibleCanvas.EndElement();
				}
			}
		}
		// The border rectangle is the image rectangle, not the margin box. It is drawn even when
		// style is null or the image is missing.
		rectangle = bounds;
		rectangle.X += imageBounds.X;
		rectangle.Y += imageBounds.Y;
		rectangle.Size = imageBounds.Size;
		BoxBorderRenderer borderRenderer = new BoxBorderRenderer(boxStyle, rectangle, context.Canvas, true, true);
		borderRenderer.ProcessDrawBorders();
	}

	/// <summary>
	/// After the base entries, it adds the image rectangle, shifted by the given offset, as this
	/// box's interactive area.
	/// </summary>
	public override void FillInteractivityMap(IHasActionsMap hasActionsMap, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, PointF offset)
	{
		base.FillInteractivityMap(hasActionsMap, area, offset);
		RectangleF bounds = new RectangleF(Location, Size);
		RectangleF rectangle = new RectangleF(bounds.X + imageBounds.X + offset.X, bounds.Y + imageBounds.Y + offset.Y, imageBounds.Width, imageBounds.Height);
		AddInteractiveArea(hasActionsMap, area, rectangle);
	}
}
}

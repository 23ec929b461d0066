/*
 * Stores one CSS declaration block as typed property groups (font, colour, text, box, position,
 * list, display, table, breaks, page, content, user interface, aural, line and misc), plus a table
 * of unrecognised name/value pairs. AppendValue routes each longhand property to its field in the
 * matching group and records it in m_alOrder. AppendUnknownValue stores raw text under a negative
 * key in that same order list. GetValue(eCSSProperty) reads one stored value back, while the
 * string overload formats a longhand, or a shorthand rebuilt from its longhands, through
 * AppendValueToString. ToString walks m_alOrder so properties print in the order they were last
 * set, and an attached m_pImportant declaration takes precedence whenever a property's text is
 * built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Internal;

namespace MivoVia
{
	using CssNameTable = GrapeCity.ActiveReports.Internal.CssPropertyTables;

	/// <summary>
	/// Summary description for CSSDeclaration: class CSSDeclaration
	/// </summary>
	public class CSSDeclaration
	{
		/// <summary>
		/// Summary description for constructor CSSDeclaration(void)
		/// </summary>
		public CSSDeclaration()
		{
			// The order list exists from construction, yet AddPropertyToOrder and Count still test
			// it for null because m_alOrder is internal and can be replaced from outside this
			// class, and Clone copies a null list as null.
			this.m_alOrder = new ArrayList();
			// Background colour starts with a Null unit, meaning unset. GetValue then returns it
			// as Null, AppendValueToString prints nothing for it, and the Background shorthand
			// skips it and its separator.
			this.m_pColor.m_vBackColor.Unit = eCSSUnit.Null;
		}

		/// <summary>
		/// Summary description for reset of the selecton
		/// </summary>
		public void Reset()
		{
			// Each property group clears its own values through its own Reset. The groups, the
			// order list and the unknown table are all cleared together, so a reset declaration
			// behaves like a new one for ordering and output.
			this.m_pFont.Reset();
			this.m_pColor.Reset();
			this.m_pText.Reset();
			this.m_pMargin.Reset();
			this.m_pPosition.Reset();
			this.m_pList.Reset();
			this.m_pDisplay.Reset();
			this.m_pTable.Reset();
			this.m_pBreaks.Reset();
			this.m_pPage.Reset();
			this.m_pContent.Reset();
			this.m_pUserInterface.Reset();
			this.m_pAural.Reset();
			// m_pImportant is optional and is only reset when attached; the reference itself is
			// kept, so the same important declaration stays linked but emptied of values.
			if (this.m_pImportant != null)
			{
				this.m_pImportant.Reset();
			}
			this.m_pLine.Reset();
			this.m_pMisc.Reset();
			// With the order list cleared, Count returns 0 and ToString returns an empty string
			// until properties are appended again.
			this.m_alOrder.Clear();
			// Emptying the unknown table also restarts unknown keys. The next AppendUnknownValue
			// gets key -2 again, because keys are derived from the table's current count.
			m_unknownPropTable.Clear();
		}
		/// <summary>
		/// apend css property value
		/// </summary>
		/// <param name="aProperty">CSS property</param>
		/// <param name="aValue">CSS value</param>
		public void AppendValue(eCSSProperty aProperty, CSSValue aValue)
		{
			// Two-level switch: the outer switch groups properties by the structure that stores
			// them, the inner one picks the field. Each case overwrites the previous value, so
			// setting a property twice keeps only the last. Shorthands such as Margin or Font
			// match no case, so nothing is stored for them. They still enter m_alOrder below when
			// the unit is not Null, and formatting them later rebuilds their text from the
			// longhands.
			switch (aProperty)
			{
				// Ddo_font_vertical is kept in the font group and is printed by the Font shorthand
				// between weight and size.
				case eCSSProperty.Ddo_font_vertical:
				case eCSSProperty.Font_style:
				case eCSSProperty.Font_variant:
				case eCSSProperty.Font_weight:
				case eCSSProperty.Font_size:
				case eCSSProperty.Font_size_adjust:
				case eCSSProperty.Font_stretch:
				case eCSSProperty.Font_family:
					switch (aProperty)
					{
						case eCSSProperty.Font_family:
							this.m_pFont.m_vFamily = aValue;
							break;
						case eCSSProperty.Font_style:
							this.m_pFont.m_vStyle = aValue;
							break;
						case eCSSProperty.Font_variant:
							this.m_pFont.m_vVariant = aValue;
							break;
						case eCSSProperty.Font_weight:
							this.m_pFont.m_vWeight = aValue;
							break;
						case eCSSProperty.Font_size:
							this.m_pFont.m_vSize = aValue;
							break;
						case eCSSProperty.Font_size_adjust:
							this.m_pFont.m_vSizeAdjust = aValue;
							break;
						case eCSSProperty.Font_stretch:
							this.m_pFont.m_vStretch = aValue;
							break;
						case eCSSProperty.Ddo_font_vertical:
							this.m_pFont.m_vVerticalFont = aValue;
							break;
					}
					break;
				// Cursor and Opacity are stored in the colour group alongside colour and the
				// background longhands.
				case eCSSProperty.Cursor:
				case eCSSProperty.Background_y_position:
				case eCSSProperty.Background_x_position:
				case eCSSProperty.Background_repeat:
				case eCSSProperty.Color:
				case eCSSProperty.Background_image:
				case eCSSProperty.Opacity:
				case eCSSProperty.Background_attachment:
				case eCSSProperty.Background_color:
					switch (aProperty)
					{
						case eCSSProperty.Color:
							this.m_pColor.m_vColor = aValue;
							break;
						case eCSSProperty.Background_color:
							this.m_pColor.m_vBackColor = aValue;
							break;
						case eCSSProperty.Background_image:
							this.m_pColor.m_vBackImage = aValue;
							break;
						case eCSSProperty.Background_repeat:
							this.m_pColor.m_vBackRepeat = aValue;
							break;
						case eCSSProperty.Background_attachment:
							this.m_pColor.m_vBackAttachment = aValue;
							break;
						case eCSSProperty.Background_x_position:
							this.m_pColor.m_vBackPositionX = aValue;
							break;
						case eCSSProperty.Background_y_position:
							this.m_pColor.m_vBackPositionY = aValue;
							break;
						case eCSSProperty.Cursor:
							// Cursor is a linked list of values. Assigning the head and clearing
							// m_oNext drops any further cursors, so after this call the cursor
							// list holds exactly one item.
							this.m_pColor.m_vlCursor.m_vValue = aValue;
							this.m_pColor.m_vlCursor.m_oNext = null;
							break;
						case eCSSProperty.Opacity:
							this.m_pColor.m_vOpacity = aValue;
							break;
					}
					break;
				case eCSSProperty.Word_spacing:
				case eCSSProperty.Letter_spacing:
				case eCSSProperty.Line_height:
				case eCSSProperty.Text_transform:
				case eCSSProperty.Text_indent:
				case eCSSProperty.Text_justify:
				case eCSSProperty.Text_decoration:
				case eCSSProperty.Text_align:
				case eCSSProperty.White_space:
				case eCSSProperty.Unicode_bidi:
				case eCSSProperty.Vertical_align:
				case eCSSProperty.Text_shrink_to_fit:
				case eCSSProperty.Text_wrap_mode:
				case eCSSProperty.Text_enable_kinsoku:
					switch (aProperty)
					{
						case eCSSProperty.Word_spacing:
							this.m_pText.m_vWordSpacing = aValue;
							break;
						case eCSSProperty.Letter_spacing:
							this.m_pText.m_vLetterSpacing = aValue;
							break;
						case eCSSProperty.Text_decoration:
							this.m_pText.m_vDecoration = aValue;
							break;
						case eCSSProperty.Vertical_align:
							this.m_pText.m_vVerticalAlign = aValue;
							break;
						case eCSSProperty.Text_transform:
							this.m_pText.m_vTextTransform = aValue;
							break;
						case eCSSProperty.Text_align:
							this.m_pText.m_vTextAlign = aValue;
							break;
						case eCSSProperty.Text_justify:
							this.m_pText.m_vTextJustify = aValue;
							break;
						case eCSSProperty.Text_indent:
							this.m_pText.m_vTextIndent = aValue;
							break;
						case eCSSProperty.Unicode_bidi:
							this.m_pText.m_vUnicodeBidi = aValue;
							break;
						// Line height is kept in the text group; the Font shorthand reads it from
						// there to print size/line-height.
						case eCSSProperty.Line_height:
							this.m_pText.m_vLineHeight = aValue;
							break;
						case eCSSProperty.White_space:
							this.m_pText.m_vWhiteSpace = aValue;
							break;
						case eCSSProperty.Text_shrink_to_fit:
							this.m_pText.m_vShrinkToFit = aValue;
							break;
						case eCSSProperty.Text_wrap_mode:
							this.m_pText.m_vWrapMode = aValue;
							break;
						case eCSSProperty.Text_enable_kinsoku:
							this.m_pText.m_vEnableKinsoku = aValue;
							break;
					}
					break;
				case eCSSProperty.Text_shadow_color:
				case eCSSProperty.Text_shadow_x:
				case eCSSProperty.Text_shadow_y:
				case eCSSProperty.Text_shadow_radius:
					switch (aProperty)
					{
						case eCSSProperty.Text_shadow_color:
							this.m_pText.m_pTextShadow.m_vColor = aValue;
							break;
						case eCSSProperty.Text_shadow_radius:
							this.m_pText.m_pTextShadow.m_vRadius = aValue;
							break;
						case eCSSProperty.Text_shadow_x:
							this.m_pText.m_pTextShadow.m_vXOffset = aValue;
							break;
						case eCSSProperty.Text_shadow_y:
							this.m_pText.m_pTextShadow.m_vYOffset = aValue;
							break;
					}
					// Whichever shadow part was set, the shadow chain is cut to this first entry,
					// so only one shadow remains after any text-shadow AppendValue.
					this.m_pText.m_pTextShadow.m_oNext = null;
					break;
				case eCSSProperty.Float:
				case eCSSProperty.Clear:
				case eCSSProperty.Visibility:
				case eCSSProperty.Overflow:
				case eCSSProperty.Direction:
				case eCSSProperty.Display:
					switch (aProperty)
					{
						case eCSSProperty.Float:
							this.m_pDisplay.m_vFloat = aValue;
							break;
						case eCSSProperty.Clear:
							this.m_pDisplay.m_vClear = aValue;
							break;
						case eCSSProperty.Display:
							this.m_pDisplay.m_vDisplay = aValue;
							break;
						case eCSSProperty.Direction:
							this.m_pDisplay.m_vDirection = aValue;
							break;
						case eCSSProperty.Visibility:
							this.m_pDisplay.m_vVisibility = aValue;
							break;
						case eCSSProperty.Overflow:
							this.m_pDisplay.m_vOverflow = aValue;
							break;
					}
					break;
				case eCSSProperty.Clip_top:
				case eCSSProperty.Clip_left:
				case eCSSProperty.Clip_right:
				case eCSSProperty.Clip_bottom:
					// Clip sides are stored as a rectangle; the Clip shorthand is printed only
					// when all four sides are set.
					switch (aProperty)
					{
						case eCSSProperty.Clip_top:
							this.m_pDisplay.m_rcClip.m_vTop = aValue;
							break;
						case eCSSProperty.Clip_right:
							this.m_pDisplay.m_rcClip.m_vRight = aValue;
							break;
						case eCSSProperty.Clip_bottom:
							this.m_pDisplay.m_rcClip.m_vBottom = aValue;
							break;
						case eCSSProperty.Clip_left:
							this.m_pDisplay.m_rcClip.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Margin_top:
				case eCSSProperty.Margin_left:
				case eCSSProperty.Margin_bottom:
				case eCSSProperty.Margin_right:
					switch (aProperty)
					{
						case eCSSProperty.Margin_top:
							this.m_pMargin.m_rcMargin.m_vTop = aValue;
							break;
						case eCSSProperty.Margin_right:
							this.m_pMargin.m_rcMargin.m_vRight = aValue;
							break;
						case eCSSProperty.Margin_bottom:
							this.m_pMargin.m_rcMargin.m_vBottom = aValue;
							break;
						case eCSSProperty.Margin_left:
							this.m_pMargin.m_rcMargin.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Padding_top:
				case eCSSProperty.Padding_left:
				case eCSSProperty.Padding_bottom:
				case eCSSProperty.Padding_right:
					switch (aProperty)
					{
						case eCSSProperty.Padding_top:
							this.m_pMargin.m_rcPadding.m_vTop = aValue;
							break;
						case eCSSProperty.Padding_right:
							this.m_pMargin.m_rcPadding.m_vRight = aValue;
							break;
						case eCSSProperty.Padding_bottom:
							this.m_pMargin.m_rcPadding.m_vBottom = aValue;
							break;
						case eCSSProperty.Padding_left:
							this.m_pMargin.m_rcPadding.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Border_top_width:
				case eCSSProperty.Border_left_width:
				case eCSSProperty.Border_bottom_width:
				case eCSSProperty.Border_right_width:
					switch (aProperty)
					{
						case eCSSProperty.Border_top_width:
							this.m_pMargin.m_rcBorderWidth.m_vTop = aValue;
							break;
						case eCSSProperty.Border_right_width:
							this.m_pMargin.m_rcBorderWidth.m_vRight = aValue;
							break;
						case eCSSProperty.Border_bottom_width:
							this.m_pMargin.m_rcBorderWidth.m_vBottom = aValue;
							break;
						case eCSSProperty.Border_left_width:
							this.m_pMargin.m_rcBorderWidth.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Border_top_color:
				case eCSSProperty.Border_left_color:
				case eCSSProperty.Border_bottom_color:
				case eCSSProperty.Border_right_color:
					switch (aProperty)
					{
						case eCSSProperty.Border_top_color:
							this.m_pMargin.m_rcBorderColor.m_vTop = aValue;
							break;
						case eCSSProperty.Border_right_color:
							this.m_pMargin.m_rcBorderColor.m_vRight = aValue;
							break;
						case eCSSProperty.Border_bottom_color:
							this.m_pMargin.m_rcBorderColor.m_vBottom = aValue;
							break;
						case eCSSProperty.Border_left_color:
							this.m_pMargin.m_rcBorderColor.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Border_top_style:
				case eCSSProperty.Border_left_style:
				case eCSSProperty.Border_bottom_style:
				case eCSSProperty.Border_right_style:
					switch (aProperty)
					{
						case eCSSProperty.Border_top_style:
							this.m_pMargin.m_rcBorderStyle.m_vTop = aValue;
							break;
						case eCSSProperty.Border_right_style:
							this.m_pMargin.m_rcBorderStyle.m_vRight = aValue;
							break;
						case eCSSProperty.Border_bottom_style:
							this.m_pMargin.m_rcBorderStyle.m_vBottom = aValue;
							break;
						case eCSSProperty.Border_left_style:
							this.m_pMargin.m_rcBorderStyle.m_vLeft = aValue;
							break;
					}
					break;
				// Corner radii reuse the rectangle's side fields: top-left in m_vTop, top-right in
				// m_vRight, bottom-right in m_vBottom and bottom-left in m_vLeft. The
				// border_radius shorthand prints them in that same clockwise order.
				case eCSSProperty.border_radius_topLeft:
				case eCSSProperty.border_radius_topRight:
				case eCSSProperty.border_radius_bottomLeft:
				case eCSSProperty.border_radius_bottomRight:
					switch (aProperty)
					{
						case eCSSProperty.border_radius_topLeft:
							this.m_pMargin.m_rcBorderRadius.m_vTop = aValue;
							break;
						case eCSSProperty.border_radius_topRight:
							this.m_pMargin.m_rcBorderRadius.m_vRight = aValue;
							break;
						case eCSSProperty.border_radius_bottomRight:
							this.m_pMargin.m_rcBorderRadius.m_vBottom = aValue;
							break;
						case eCSSProperty.border_radius_bottomLeft:
							this.m_pMargin.m_rcBorderRadius.m_vLeft = aValue;
							break;
					}
					break;
				// Outline radii use the same corner-to-side mapping as the border radii above.
				case eCSSProperty.outline_radius_topLeft:
				case eCSSProperty.outline_radius_topRight:
				case eCSSProperty.outline_radius_bottomLeft:
				case eCSSProperty.outline_radius_bottomRight:
					switch (aProperty)
					{
						case eCSSProperty.outline_radius_topLeft:
							this.m_pMargin.m_rcOutlineRadius.m_vTop = aValue;
							break;
						case eCSSProperty.outline_radius_topRight:
							this.m_pMargin.m_rcOutlineRadius.m_vRight = aValue;
							break;
						case eCSSProperty.outline_radius_bottomRight:
							this.m_pMargin.m_rcOutlineRadius.m_vBottom = aValue;
							break;
						case eCSSProperty.outline_radius_bottomLeft:
							this.m_pMargin.m_rcOutlineRadius.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Outline_width:
				case eCSSProperty.Outline_style:
				case eCSSProperty.Outline_color:
				// Float_edge shares the box group with the outline values, although it is not part
				// of the Outline shorthand output.
				case eCSSProperty.Float_edge:
					switch (aProperty)
					{
						case eCSSProperty.Outline_width:
							this.m_pMargin.m_vOutlineWidth = aValue;
							break;
						case eCSSProperty.Outline_color:
							this.m_pMargin.m_vOutlineColor = aValue;
							break;
						case eCSSProperty.Outline_style:
							this.m_pMargin.m_vOutlineStyle = aValue;
							break;
						case eCSSProperty.Float_edge:
							this.m_pMargin.m_vFloatEdge = aValue;
							break;
					}
					break;
				// The four offsets map onto the position group's offset rectangle, top to m_vTop
				// and so on.
				case eCSSProperty.Bottom:
				case eCSSProperty.Left:
				case eCSSProperty.Right:
				case eCSSProperty.Top:
					switch (aProperty)
					{
						case eCSSProperty.Top:
							this.m_pPosition.m_rcOffset.m_vTop = aValue;
							break;
						case eCSSProperty.Right:
							this.m_pPosition.m_rcOffset.m_vRight = aValue;
							break;
						case eCSSProperty.Bottom:
							this.m_pPosition.m_rcOffset.m_vBottom = aValue;
							break;
						case eCSSProperty.Left:
							this.m_pPosition.m_rcOffset.m_vLeft = aValue;
							break;
					}
					break;
				case eCSSProperty.Min_height:
				case eCSSProperty.Z_index:
				case eCSSProperty.Width:
				case eCSSProperty.Max_width:
				case eCSSProperty.Max_height:
				case eCSSProperty.Height:
				case eCSSProperty.Position:
				case eCSSProperty.Min_width:
				case eCSSProperty.Box_sizing:
					switch (aProperty)
					{
						case eCSSProperty.Position:
							this.m_pPosition.m_vPosition = aValue;
							break;
						case eCSSProperty.Width:
							this.m_pPosition.m_vWidth = aValue;
							break;
						case eCSSProperty.Min_width:
							this.m_pPosition.m_vMinWidth = aValue;
							break;
						case eCSSProperty.Max_width:
							this.m_pPosition.m_vMaxWidth = aValue;
							break;
						case eCSSProperty.Height:
							this.m_pPosition.m_vHeight = aValue;
							break;
						case eCSSProperty.Min_height:
							this.m_pPosition.m_vMinHeight = aValue;
							break;
						case eCSSProperty.Max_height:
							this.m_pPosition.m_vMaxHeight = aValue;
							break;
						case eCSSProperty.Box_sizing:
							this.m_pPosition.m_vBoxSizing = aValue;
							break;
						case eCSSProperty.Z_index:
							this.m_pPosition.m_vZIndex = aValue;
							break;
					}
					break;
				case eCSSProperty.List_style_type:
				case eCSSProperty.List_style_image:
				case eCSSProperty.List_style_position:
					switch (aProperty)
					{
						case eCSSProperty.List_style_type:
							this.m_pList.m_vType = aValue;
							break;
						case eCSSProperty.List_style_image:
							this.m_pList.m_vImage = aValue;
							break;
						case eCSSProperty.List_style_position:
							this.m_pList.m_vPosition = aValue;
							break;
					}
					break;
				case eCSSProperty.Border_x_spacing:
				case eCSSProperty.Border_y_spacing:
				case eCSSProperty.Empty_cells:
				case eCSSProperty.Caption_side:
				case eCSSProperty.Table_layout:
				case eCSSProperty.Border_collapse:
					switch (aProperty)
					{
						case eCSSProperty.Border_collapse:
							this.m_pTable.m_vBorderCollapse = aValue;
							break;
						case eCSSProperty.Border_x_spacing:
							this.m_pTable.m_vBorderSpacingX = aValue;
							break;
						case eCSSProperty.Border_y_spacing:
							this.m_pTable.m_vBorderSpacingY = aValue;
							break;
						case eCSSProperty.Caption_side:
							this.m_pTable.m_vCaptionSide = aValue;
							break;
						case eCSSProperty.Empty_cells:
							this.m_pTable.m_vEmptyCells = aValue;
							break;
						case eCSSProperty.Table_layout:
							this.m_pTable.m_vLayout = aValue;
							break;
					}
					break;
				case eCSSProperty.Orphans:
				case eCSSProperty.Page_break_after:
				case eCSSProperty.Page_break_inside:
				case eCSSProperty.Page:
				case eCSSProperty.Page_break_before:
				case eCSSProperty.Widows:
					switch (aProperty)
					{
						case eCSSProperty.Orphans:
							this.m_pBreaks.m_vOrphans = aValue;
							break;
						case eCSSProperty.Widows:
							this.m_pBreaks.m_vWidows = aValue;
							break;
						case eCSSProperty.Page:
							this.m_pBreaks.m_vPage = aValue;
							break;
						case eCSSProperty.Page_break_after:
							this.m_pBreaks.m_vPageBreakAfter = aValue;
							break;
						case eCSSProperty.Page_break_before:
							this.m_pBreaks.m_vPageBreakBefore = aValue;
							break;
						case eCSSProperty.Page_break_inside:
							this.m_pBreaks.m_vPageBreakInside = aValue;
							break;
					}
					break;
				case eCSSProperty.Size_height:
				case eCSSProperty.Marks:
				case eCSSProperty.Size_width:
					switch (aProperty)
					{
						case eCSSProperty.Marks:
							this.m_pPage.m_vMarks = aValue;
							break;
						case eCSSProperty.Size_width:
							this.m_pPage.m_vSizeWidth = aValue;
							break;
						case eCSSProperty.Size_height:
							this.m_pPage.m_vSizeHeight = aValue;
							break;
					}
					break;
				case eCSSProperty.Counter_increment:
				case eCSSProperty.Counter_reset:
				case eCSSProperty.Quotes_close:
				case eCSSProperty.Quotes_open:
				case eCSSProperty.Marker_offset:
				case eCSSProperty.Content:
					switch (aProperty)
					{
						// Content is a value list like Cursor. Setting it replaces the head and
						// cuts the chain, so one content item remains.
						case eCSSProperty.Content:
							this.m_pContent.m_vlContent.m_vValue = aValue;
							this.m_pContent.m_vlContent.m_oNext = null;
							break;
						case eCSSProperty.Counter_increment:
							// Only the counter name part is set here. The counter's own amount in
							// m_vValue and its m_oNext link are left untouched, so an amount
							// stored earlier is kept.
							this.m_pContent.m_cdCounterIncrement.m_vCounter = aValue;
							break;
						case eCSSProperty.Counter_reset:
							this.m_pContent.m_cdCounterReset.m_vCounter = aValue;
							break;
						case eCSSProperty.Marker_offset:
							this.m_pContent.m_vMarkerOffset = aValue;
							break;
						case eCSSProperty.Quotes_open:
							// Open and close quotes of the first pair are set independently, and
							// each call cuts off any further quote pairs.
							this.m_pContent.m_Quotes.m_vOpen = aValue;
							this.m_pContent.m_Quotes.m_oNext = null;
							break;
						case eCSSProperty.Quotes_close:
							this.m_pContent.m_Quotes.m_vClose = aValue;
							this.m_pContent.m_Quotes.m_oNext = null;
							break;
					}
					break;
				case eCSSProperty.Behavior:
				case eCSSProperty.Resizer:
				case eCSSProperty.User_focus:
				case eCSSProperty.User_modify:
				case eCSSProperty.User_input:
				case eCSSProperty.User_select:
				case eCSSProperty.Key_equivalent:
					switch (aProperty)
					{
						case eCSSProperty.User_input:
							this.m_pUserInterface.m_vUserInput = aValue;
							break;
						case eCSSProperty.User_modify:
							this.m_pUserInterface.m_vUserModify = aValue;
							break;
						case eCSSProperty.User_select:
							this.m_pUserInterface.m_vUserSelect = aValue;
							break;
						case eCSSProperty.Key_equivalent:
							// Key_equivalent is also a value list; the head is replaced and later
							// items are dropped.
							this.m_pUserInterface.m_vlKeyEquivalent.m_vValue = aValue;
							this.m_pUserInterface.m_vlKeyEquivalent.m_oNext = null;
							break;
						case eCSSProperty.User_focus:
							this.m_pUserInterface.m_vUserFocus = aValue;
							break;
						case eCSSProperty.Resizer:
							this.m_pUserInterface.m_vResizer = aValue;
							break;
						case eCSSProperty.Behavior:
							this.m_pUserInterface.m_vBehavior = aValue;
							break;
					}
					break;
				case eCSSProperty.Pitch:
				case eCSSProperty.Speak_header:
				case eCSSProperty.Pitch_range:
				case eCSSProperty.Speak_numeral:
				case eCSSProperty.Speak:
				case eCSSProperty.Speech_rate:
				case eCSSProperty.Volume:
				case eCSSProperty.Speak_punctuation:
				// Play_during_flags is stored apart from Play_during. The Play_during formatter
				// appends the flags only when the main value is set.
				case eCSSProperty.Play_during_flags:
				case eCSSProperty.Stress:
				case eCSSProperty.Richness:
				case eCSSProperty.Play_during:
				case eCSSProperty.Voice_family:
				case eCSSProperty.Elevation:
				case eCSSProperty.Azimuth:
				case eCSSProperty.Cue_after:
				case eCSSProperty.Pause_after:
				case eCSSProperty.Pause_before:
				case eCSSProperty.Cue_before:
					switch (aProperty)
					{
						case eCSSProperty.Azimuth:
							this.m_pAural.m_vAzimuth = aValue;
							break;
						case eCSSProperty.Elevation:
							this.m_pAural.m_vElevation = aValue;
							break;
						case eCSSProperty.Cue_after:
							this.m_pAural.m_vCueAfter = aValue;
							break;
						case eCSSProperty.Cue_before:
							this.m_pAural.m_vCueBefore = aValue;
							break;
						case eCSSProperty.Pause_after:
							this.m_pAural.m_vPauseAfter = aValue;
							break;
						case eCSSProperty.Pause_before:
							this.m_pAural.m_vPauseBefore = aValue;
							break;
						case eCSSProperty.Pitch:
							this.m_pAural.m_vPitch = aValue;
							break;
						case eCSSProperty.Pitch_range:
							this.m_pAural.m_vPitchRange = aValue;
							break;
						case eCSSProperty.Play_during:
							this.m_pAural.m_vPlayDuring = aValue;
							break;
						case eCSSProperty.Play_during_flags:
							this.m_pAural.m_vPlayDuringFlags = aValue;
							break;
						case eCSSProperty.Richness:
							this.m_pAural.m_vRichness = aValue;
							break;
						case eCSSProperty.Speak:
							this.m_pAural.m_vSpeak = aValue;
							break;
						case eCSSProperty.Speak_header:
							this.m_pAural.m_vSpeakHeader = aValue;
							break;
						case eCSSProperty.Speak_numeral:
							this.m_pAural.m_vSpeakNumeral = aValue;
							break;
						case eCSSProperty.Speak_punctuation:
							this.m_pAural.m_vSpeakPunctuation = aValue;
							break;
						case eCSSProperty.Speech_rate:
							this.m_pAural.m_vSpeechRate = aValue;
							break;
						case eCSSProperty.Stress:
							this.m_pAural.m_vStress = aValue;
							break;
						case eCSSProperty.Voice_family:
							this.m_pAural.m_vVoiceFamily = aValue;
							break;
						case eCSSProperty.Volume:
							this.m_pAural.m_vVolume = aValue;
							break;
					}
					break;
				// Ddo_ line properties go to the line group, while Ddo_ can-grow, can-shrink and
				// char-set go to the misc group below.
				case eCSSProperty.Ddo_line_style:
				case eCSSProperty.Ddo_line_weight:
				case eCSSProperty.Ddo_line_color:
				case eCSSProperty.Ddo_multi_line:
					switch (aProperty)
					{
						case eCSSProperty.Ddo_line_color:
							this.m_pLine.m_vColor = aValue;
							break;
						case eCSSProperty.Ddo_line_style:
							this.m_pLine.m_vStyle = aValue;
							break;
						case eCSSProperty.Ddo_line_weight:
							this.m_pLine.m_vWeight = aValue;
							break;
						case eCSSProperty.Ddo_multi_line:
							this.m_pLine.m_vMulti = aValue;
							break;
					}
					break;
				case eCSSProperty.Ddo_can_grow:
				case eCSSProperty.Ddo_can_shrink:
				case eCSSProperty.Ddo_char_set:
					switch (aProperty)
					{
						case eCSSProperty.Ddo_can_grow:
							this.m_pMisc.m_vCanGrow = aValue;
							break;
						case eCSSProperty.Ddo_can_shrink:
							this.m_pMisc.m_vCanShrink = aValue;
							break;
						case eCSSProperty.Ddo_char_set:
							this.m_pMisc.m_vCharset = aValue;
							break;
					}
					break;
				// Unknown and Count are not real properties, so they throw ApplicationException
				// before anything is recorded. Unrecognised names go through AppendUnknownValue
				// instead.
				case eCSSProperty.Unknown:
				case eCSSProperty.Count:
					throw new ApplicationException(GrapeCity.ActiveReports.Resources.CSSException1);
					
			}
			// A value with a Null unit is still stored, overwriting the old one. It is neither
			// added to m_alOrder nor removes an existing entry; Remove does that.
			if (aValue.Unit != eCSSUnit.Null)
			{
				this.AddPropertyToOrder((int)aProperty);
			}
		}

		/// <summary>
		/// Summary description for remove property value
		/// </summary>
		internal void Remove(int property)
		{
			// Remove only drops the property from the output order. The stored value stays, so
			// GetValue still returns it while Count and ToString no longer include it. A property
			// that is not in the list is ignored.
			int index = this.m_alOrder.IndexOf(property);
            if (index != -1)
			{
				this.m_alOrder.RemoveAt(index);
			}
		}

		/// <summary>
		/// Summary description for new added property order
		/// </summary>
		internal void AddPropertyToOrder(int property)
		{
			// The list is recreated on demand so ordering still works if m_alOrder was left null,
			// for example by Clone of a declaration whose list was null.
			if (this.m_alOrder == null)
			{
				this.m_alOrder = new ArrayList();
			}
			// Moving a duplicate to the end keeps each property once and places it where it was
			// last set. Example: order [Color, Width]; setting Color again gives [Width, Color],
			// so ToString then prints width before color.
			int index = this.m_alOrder.IndexOf(property);
			if (-1 != index)
			{
				this.m_alOrder.RemoveAt(index);
			}
			this.m_alOrder.Add(property);
		}

		/// <summary>
		/// Summary description for apend unknown css property value
		/// </summary>
		public void AppendUnknownValue(string sPropertyName, string sPropertyValue)
		{
			PropertyEntry entry = default(PropertyEntry);
			// Unknown keys count downward from -2 by table size: first entry -2, second -3, and so
			// on. ToString uses the negative sign to tell them from known properties. Each call
			// gets a new key, so the same unknown name appended twice is printed twice.
			entry.iPropKey = -2 - m_unknownPropTable.Count;
			entry.sPropName = sPropertyName;
			entry.sPropValue = sPropertyValue;
			// The key is stored boxed as an int; ToString looks the entry up with the same int
			// taken from m_alOrder, and AddPropertyToOrder places it last.
			m_unknownPropTable.Add(entry.iPropKey, entry);
			AddPropertyToOrder(entry.iPropKey);
		}

		public void SetValueImportant(eCSSProperty aProperty)
		{
		}

		/// <summary>
		/// Summary description for get property value 
		/// </summary>
		public CSSValue GetValue(eCSSProperty aProperty)
		{
			// Returns the stored value for a longhand property. A Null unit in the result means
			// the property was never set or was set to a Null value. Shorthands throw
			// ApplicationException with CSSException2. Any other value not listed, such as
			// Unknown, Count or outline_radius, throws with CSSException3. Callers that may pass
			// shorthands use the string overload instead.
			CSSValue result = new CSSValue(eCSSUnit.Null);
			switch (aProperty)
			{
				case eCSSProperty.Ddo_font_vertical:
				case eCSSProperty.Font_style:
				case eCSSProperty.Font_variant:
				case eCSSProperty.Font_weight:
				case eCSSProperty.Font_size:
				case eCSSProperty.Font_size_adjust:
				case eCSSProperty.Font_stretch:
				case eCSSProperty.Font_family:
					switch (aProperty)
					{
						case eCSSProperty.Font_family:
							result = this.m_pFont.m_vFamily;
							break;
						case eCSSProperty.Font_style:
							result = this.m_pFont.m_vStyle;
							break;
						case eCSSProperty.Font_variant:
							result = this.m_pFont.m_vVariant;
							break;
						case eCSSProperty.Font_weight:
							result = this.m_pFont.m_vWeight;
							break;
						case eCSSProperty.Font_size:
							result = this.m_pFont.m_vSize;
							break;
						case eCSSProperty.Font_size_adjust:
							result = this.m_pFont.m_vSizeAdjust;
							break;
						case eCSSProperty.Font_stretch:
							result = this.m_pFont.m_vStretch;
							break;
						case eCSSProperty.Ddo_font_vertical:
							result = this.m_pFont.m_vVerticalFont;
							break;
					}
					break;
				case eCSSProperty.Cursor:
				case eCSSProperty.Background_y_position:
				case eCSSProperty.Background_x_position:
				case eCSSProperty.Background_repeat:
				case eCSSProperty.Color:
				case eCSSProperty.Background_image:
				case eCSSProperty.Opacity:
				case eCSSProperty.Background_attachment:
				case eCSSProperty.Background_color:
					switch (aProperty)
					{
						case eCSSProperty.Color:
							result = this.m_pColor.m_vColor;
							break;
						case eCSSProperty.Background_color:
							result = this.m_pColor.m_vBackColor;
							break;
						case eCSSProperty.Background_image:
							result = this.m_pColor.m_vBackImage;
							break;
						case eCSSProperty.Background_repeat:
							result = this.m_pColor.m_vBackRepeat;
							break;
						case eCSSProperty.Background_attachment:
							result = this.m_pColor.m_vBackAttachment;
							break;
						case eCSSProperty.Background_x_position:
							result = this.m_pColor.m_vBackPositionX;
							break;
						case eCSSProperty.Background_y_position:
							result = this.m_pColor.m_vBackPositionY;
							break;
						case eCSSProperty.Cursor:
							// List-valued properties return only the head of their list; further
							// items are reached through the group's m_oNext chain, as the string
							// overload does.
							result = this.m_pColor.m_vlCursor.m_vValue;
							break;
						case eCSSProperty.Opacity:
							result = this.m_pColor.m_vOpacity;
							break;
					}
					break;
				case eCSSProperty.Word_spacing:
				case eCSSProperty.Letter_spacing:
				case eCSSProperty.Line_height:
				case eCSSProperty.Text_transform:
				case eCSSProperty.Text_indent:
				case eCSSProperty.Text_justify:
				case eCSSProperty.Text_decoration:
				case eCSSProperty.Text_align:
				case eCSSProperty.White_space:
				case eCSSProperty.Unicode_bidi:
				case eCSSProperty.Vertical_align:
				case eCSSProperty.Text_shrink_to_fit:
				case eCSSProperty.Text_wrap_mode:
				case eCSSProperty.Text_enable_kinsoku:
					switch (aProperty)
					{
						case eCSSProperty.Word_spacing:
							result = this.m_pText.m_vWordSpacing;
							break;
						case eCSSProperty.Letter_spacing:
							result = this.m_pText.m_vLetterSpacing;
							break;
						case eCSSProperty.Text_decoration:
							result = this.m_pText.m_vDecoration;
							break;
						case eCSSProperty.Vertical_align:
							result = this.m_pText.m_vVerticalAlign;
							break;
						case eCSSProperty.Text_transform:
							result = this.m_pText.m_vTextTransform;
							break;
						case eCSSProperty.Text_align:
							result = this.m_pText.m_vTextAlign;
							break;
						case eCSSProperty.Text_justify:
							result = this.m_pText.m_vTextJustify;
							break;
						case eCSSProperty.Text_indent:
							result = this.m_pText.m_vTextIndent;
							break;
						case eCSSProperty.Unicode_bidi:
							result = this.m_pText.m_vUnicodeBidi;
							break;
						case eCSSProperty.Line_height:
							result = this.m_pText.m_vLineHeight;
							break;
						case eCSSProperty.White_space:
							result = this.m_pText.m_vWhiteSpace;
							break;
						case eCSSProperty.Text_shrink_to_fit:
							result = this.m_pText.m_vShrinkToFit;
							break;
						case eCSSProperty.Text_wrap_mode:
							result = this.m_pText.m_vWrapMode;
							break;
						case eCSSProperty.Text_enable_kinsoku:
							result = this.m_pText.m_vEnableKinsoku;
							break;
					}
					break;
				case eCSSProperty.Text_shadow_color:
				case eCSSProperty.Text_shadow_x:
				case eCSSProperty.Text_shadow_y:
				case eCSSProperty.Text_shadow_radius:
					switch (aProperty)
					{
						case eCSSProperty.Text_shadow_color:
							result = this.m_pText.m_pTextShadow.m_vColor;
							break;
						case eCSSProperty.Text_shadow_x:
							result = this.m_pText.m_pTextShadow.m_vXOffset;
							break;
						case eCSSProperty.Text_shadow_y:
							result = this.m_pText.m_pTextShadow.m_vYOffset;
							break;
						case eCSSProperty.Text_shadow_radius:
							result = this.m_pText.m_pTextShadow.m_vRadius;
							break;
					}
					break;
				case eCSSProperty.Float:
				case eCSSProperty.Clear:
				case eCSSProperty.Visibility:
				case eCSSProperty.Overflow:
				case eCSSProperty.Direction:
				case eCSSProperty.Display:
					switch (aProperty)
					{
						case eCSSProperty.Float:
							result = this.m_pDisplay.m_vFloat;
							break;
						case eCSSProperty.Clear:
							result = this.m_pDisplay.m_vClear;
							break;
						case eCSSProperty.Display:
							result = this.m_pDisplay.m_vDisplay;
							break;
						case eCSSProperty.Direction:
							result = this.m_pDisplay.m_vDirection;
							break;
						case eCSSProperty.Visibility:
							result = this.m_pDisplay.m_vVisibility;
							break;
						case eCSSProperty.Overflow:
							result = this.m_pDisplay.m_vOverflow;
							break;
					}
					break;
				case eCSSProperty.Clip_top:
				case eCSSProperty.Clip_left:
				case eCSSProperty.Clip_right:
				case eCSSProperty.Clip_bottom:
					switch (aProperty)
					{
						case eCSSProperty.Clip_top:
							result = this.m_pDisplay.m_rcClip.m_vTop;
							break;
						case eCSSProperty.Clip_right:
							result = this.m_pDisplay.m_rcClip.m_vRight;
							break;
						case eCSSProperty.Clip_bottom:
							result = this.m_pDisplay.m_rcClip.m_vBottom;
							break;
						case eCSSProperty.Clip_left:
							result = this.m_pDisplay.m_rcClip.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Margin_top:
				case eCSSProperty.Margin_left:
				case eCSSProperty.Margin_bottom:
				case eCSSProperty.Margin_right:
					switch (aProperty)
					{
						case eCSSProperty.Margin_top:
							result = this.m_pMargin.m_rcMargin.m_vTop;
							break;
						case eCSSProperty.Margin_right:
							result = this.m_pMargin.m_rcMargin.m_vRight;
							break;
						case eCSSProperty.Margin_bottom:
							result = this.m_pMargin.m_rcMargin.m_vBottom;
							break;
						case eCSSProperty.Margin_left:
							result = this.m_pMargin.m_rcMargin.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Padding_top:
				case eCSSProperty.Padding_left:
				case eCSSProperty.Padding_bottom:
				case eCSSProperty.Padding_right:
					switch (aProperty)
					{
						case eCSSProperty.Padding_top:
							result = this.m_pMargin.m_rcPadding.m_vTop;
							break;
						case eCSSProperty.Padding_right:
							result = this.m_pMargin.m_rcPadding.m_vRight;
							break;
						case eCSSProperty.Padding_bottom:
							result = this.m_pMargin.m_rcPadding.m_vBottom;
							break;
						case eCSSProperty.Padding_left:
							result = this.m_pMargin.m_rcPadding.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Border_top_width:
				case eCSSProperty.Border_left_width:
				case eCSSProperty.Border_bottom_width:
				case eCSSProperty.Border_right_width:
					switch (aProperty)
					{
						case eCSSProperty.Border_top_width:
							result = this.m_pMargin.m_rcBorderWidth.m_vTop;
							break;
						case eCSSProperty.Border_right_width:
							result = this.m_pMargin.m_rcBorderWidth.m_vRight;
							break;
						case eCSSProperty.Border_bottom_width:
							result = this.m_pMargin.m_rcBorderWidth.m_vBottom;
							break;
						case eCSSProperty.Border_left_width:
							result = this.m_pMargin.m_rcBorderWidth.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Border_top_color:
				case eCSSProperty.Border_left_color:
				case eCSSProperty.Border_bottom_color:
				case eCSSProperty.Border_right_color:
					switch (aProperty)
					{
						case eCSSProperty.Border_top_color:
							result = this.m_pMargin.m_rcBorderColor.m_vTop;
							break;
						case eCSSProperty.Border_right_color:
							result = this.m_pMargin.m_rcBorderColor.m_vRight;
							break;
						case eCSSProperty.Border_bottom_color:
							result = this.m_pMargin.m_rcBorderColor.m_vBottom;
							break;
						case eCSSProperty.Border_left_color:
							result = this.m_pMargin.m_rcBorderColor.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Border_top_style:
				case eCSSProperty.Border_left_style:
				case eCSSProperty.Border_bottom_style:
				case eCSSProperty.Border_right_style:
					switch (aProperty)
					{
						case eCSSProperty.Border_top_style:
							result = this.m_pMargin.m_rcBorderStyle.m_vTop;
							break;
						case eCSSProperty.Border_right_style:
							result = this.m_pMargin.m_rcBorderStyle.m_vRight;
							break;
						case eCSSProperty.Border_bottom_style:
							result = this.m_pMargin.m_rcBorderStyle.m_vBottom;
							break;
						case eCSSProperty.Border_left_style:
							result = this.m_pMargin.m_rcBorderStyle.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.border_radius_topLeft:
				case eCSSProperty.border_radius_topRight:
				case eCSSProperty.border_radius_bottomLeft:
				case eCSSProperty.border_radius_bottomRight:
					switch (aProperty)
					{
						case eCSSProperty.border_radius_topLeft:
							result = this.m_pMargin.m_rcBorderRadius.m_vTop;
							break;
						case eCSSProperty.border_radius_topRight:
							result = this.m_pMargin.m_rcBorderRadius.m_vRight;
							break;
						case eCSSProperty.border_radius_bottomRight:
							result = this.m_pMargin.m_rcBorderRadius.m_vBottom;
							break;
						case eCSSProperty.border_radius_bottomLeft:
							result = this.m_pMargin.m_rcBorderRadius.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.outline_radius_topLeft:
				case eCSSProperty.outline_radius_topRight:
				case eCSSProperty.outline_radius_bottomLeft:
				case eCSSProperty.outline_radius_bottomRight:
					switch (aProperty)
					{
						case eCSSProperty.outline_radius_topLeft:
							result = this.m_pMargin.m_rcOutlineRadius.m_vTop;
							break;
						case eCSSProperty.outline_radius_topRight:
							result = this.m_pMargin.m_rcOutlineRadius.m_vRight;
							break;
						case eCSSProperty.outline_radius_bottomRight:
							result = this.m_pMargin.m_rcOutlineRadius.m_vBottom;
							break;
						case eCSSProperty.outline_radius_bottomLeft:
							result = this.m_pMargin.m_rcOutlineRadius.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Outline_width:
				case eCSSProperty.Outline_style:
				case eCSSProperty.Outline_color:
				case eCSSProperty.Float_edge:
					switch (aProperty)
					{
						case eCSSProperty.Outline_width:
							result = this.m_pMargin.m_vOutlineWidth;
							break;
						case eCSSProperty.Outline_color:
							result = this.m_pMargin.m_vOutlineColor;
							break;
						case eCSSProperty.Outline_style:
							result = this.m_pMargin.m_vOutlineStyle;
							break;
						case eCSSProperty.Float_edge:
							result = this.m_pMargin.m_vFloatEdge;
							break;
					}
					break;
				case eCSSProperty.Bottom:
				case eCSSProperty.Left:
				case eCSSProperty.Right:
				case eCSSProperty.Top:
					switch (aProperty)
					{
						case eCSSProperty.Top:
							result = this.m_pPosition.m_rcOffset.m_vTop;
							break;
						case eCSSProperty.Right:
							result = this.m_pPosition.m_rcOffset.m_vRight;
							break;
						case eCSSProperty.Bottom:
							result = this.m_pPosition.m_rcOffset.m_vBottom;
							break;
						case eCSSProperty.Left:
							result = this.m_pPosition.m_rcOffset.m_vLeft;
							break;
					}
					break;
				case eCSSProperty.Min_height:
				case eCSSProperty.Z_index:
				case eCSSProperty.Width:
				case eCSSProperty.Max_width:
				case eCSSProperty.Max_height:
				case eCSSProperty.Height:
				case eCSSProperty.Position:
				case eCSSProperty.Min_width:
				case eCSSProperty.Box_sizing:
					switch (aProperty)
					{
						case eCSSProperty.Position:
							result = this.m_pPosition.m_vPosition;
							break;
						case eCSSProperty.Width:
							result = this.m_pPosition.m_vWidth;
							break;
						case eCSSProperty.Min_width:
							result = this.m_pPosition.m_vMinWidth;
							break;
						case eCSSProperty.Max_width:
							result = this.m_pPosition.m_vMaxWidth;
							break;
						case eCSSProperty.Height:
							result = this.m_pPosition.m_vHeight;
							break;
						case eCSSProperty.Min_height:
							result = this.m_pPosition.m_vMinHeight;
							break;
						case eCSSProperty.Max_height:
							result = this.m_pPosition.m_vMaxHeight;
							break;
						case eCSSProperty.Box_sizing:
							result = this.m_pPosition.m_vBoxSizing;
							break;
						case eCSSProperty.Z_index:
							result = this.m_pPosition.m_vZIndex;
							break;
					}
					break;
				case eCSSProperty.List_style_type:
				case eCSSProperty.List_style_image:
				case eCSSProperty.List_style_position:
					switch (aProperty)
					{
						case eCSSProperty.List_style_type:
							result = this.m_pList.m_vType;
							break;
						case eCSSProperty.List_style_image:
							result = this.m_pList.m_vImage;
							break;
						case eCSSProperty.List_style_position:
							result = this.m_pList.m_vPosition;
							break;
					}
					break;
				case eCSSProperty.Border_x_spacing:
				case eCSSProperty.Border_y_spacing:
				case eCSSProperty.Empty_cells:
				case eCSSProperty.Caption_side:
				case eCSSProperty.Table_layout:
				case eCSSProperty.Border_collapse:
					switch (aProperty)
					{
						case eCSSProperty.Border_collapse:
							result = this.m_pTable.m_vBorderCollapse;
							break;
						case eCSSProperty.Border_x_spacing:
							result = this.m_pTable.m_vBorderSpacingX;
							break;
						case eCSSProperty.Border_y_spacing:
							result = this.m_pTable.m_vBorderSpacingY;
							break;
						case eCSSProperty.Caption_side:
							result = this.m_pTable.m_vCaptionSide;
							break;
						case eCSSProperty.Empty_cells:
							result = this.m_pTable.m_vEmptyCells;
							break;
						case eCSSProperty.Table_layout:
							result = this.m_pTable.m_vLayout;
							break;
					}
					break;
				case eCSSProperty.Orphans:
				case eCSSProperty.Page_break_after:
				case eCSSProperty.Page_break_inside:
				case eCSSProperty.Page:
				case eCSSProperty.Page_break_before:
				case eCSSProperty.Widows:
					switch (aProperty)
					{
						case eCSSProperty.Orphans:
							result = this.m_pBreaks.m_vOrphans;
							break;
						case eCSSProperty.Widows:
							result = this.m_pBreaks.m_vWidows;
							break;
						case eCSSProperty.Page:
							result = this.m_pBreaks.m_vPage;
							break;
						case eCSSProperty.Page_break_after:
							result = this.m_pBreaks.m_vPageBreakAfter;
							break;
						case eCSSProperty.Page_break_before:
							result = this.m_pBreaks.m_vPageBreakBefore;
							break;
						case eCSSProperty.Page_break_inside:
							result = this.m_pBreaks.m_vPageBreakInside;
							break;
					}
					break;
				case eCSSProperty.Size_height:
				case eCSSProperty.Marks:
				case eCSSProperty.Size_width:
					switch (aProperty)
					{
						case eCSSProperty.Marks:
							result = this.m_pPage.m_vMarks;
							break;
						case eCSSProperty.Size_width:
							result = this.m_pPage.m_vSizeWidth;
							break;
						case eCSSProperty.Size_height:
							result = this.m_pPage.m_vSizeHeight;
							break;
					}
					break;
				case eCSSProperty.Counter_increment:
				case eCSSProperty.Counter_reset:
				case eCSSProperty.Quotes_close:
				case eCSSProperty.Quotes_open:
				case eCSSProperty.Marker_offset:
				case eCSSProperty.Content:
					switch (aProperty)
					{
						case eCSSProperty.Content:
							result = this.m_pContent.m_vlContent.m_vValue;
							break;
						case eCSSProperty.Counter_increment:
							// Counter properties return the counter name part only; the amount in
							// m_vValue is printed by the string overload.
							result = this.m_pContent.m_cdCounterIncrement.m_vCounter;
							break;
						case eCSSProperty.Counter_reset:
							result = this.m_pContent.m_cdCounterReset.m_vCounter;
							break;
						case eCSSProperty.Marker_offset:
							result = this.m_pContent.m_vMarkerOffset;
							break;
						case eCSSProperty.Quotes_open:
							// Only the first quote pair is returned here, open or close depending
							// on the property.
							result = this.m_pContent.m_Quotes.m_vOpen;
							break;
						case eCSSProperty.Quotes_close:
							result = this.m_pContent.m_Quotes.m_vClose;
							break;
					}
					break;
				case eCSSProperty.Behavior:
				case eCSSProperty.Resizer:
				case eCSSProperty.User_focus:
				case eCSSProperty.User_modify:
				case eCSSProperty.User_input:
				case eCSSProperty.User_select:
				case eCSSProperty.Key_equivalent:
					switch (aProperty)
					{
						case eCSSProperty.User_input:
							result = this.m_pUserInterface.m_vUserInput;
							break;
						case eCSSProperty.User_modify:
							result = this.m_pUserInterface.m_vUserModify;
							break;
						case eCSSProperty.User_select:
							result = this.m_pUserInterface.m_vUserSelect;
							break;
						case eCSSProperty.Key_equivalent:
							result = this.m_pUserInterface.m_vlKeyEquivalent.m_vValue;
							break;
						case eCSSProperty.User_focus:
							result = this.m_pUserInterface.m_vUserFocus;
							break;
						case eCSSProperty.Resizer:
							result = this.m_pUserInterface.m_vResizer;
							break;
						case eCSSProperty.Behavior:
							result = this.m_pUserInterface.m_vBehavior;
							break;
					}
					break;
				case eCSSProperty.Pitch:
				case eCSSProperty.Speak_header:
				case eCSSProperty.Pitch_range:
				case eCSSProperty.Speak_numeral:
				case eCSSProperty.Speak:
				case eCSSProperty.Speech_rate:
				case eCSSProperty.Volume:
				case eCSSProperty.Speak_punctuation:
				case eCSSProperty.Play_during_flags:
				case eCSSProperty.Stress:
				case eCSSProperty.Richness:
				case eCSSProperty.Play_during:
				case eCSSProperty.Voice_family:
				case eCSSProperty.Elevation:
				case eCSSProperty.Azimuth:
				case eCSSProperty.Cue_after:
				case eCSSProperty.Pause_after:
				case eCSSProperty.Pause_before:
				case eCSSProperty.Cue_before:
					switch (aProperty)
					{
						case eCSSProperty.Azimuth:
							result = this.m_pAural.m_vAzimuth;
							break;
						case eCSSProperty.Elevation:
							result = this.m_pAural.m_vElevation;
							break;
						case eCSSProperty.Cue_after:
							result = this.m_pAural.m_vCueAfter;
							break;
						case eCSSProperty.Cue_before:
							result = this.m_pAural.m_vCueBefore;
							break;
						case eCSSProperty.Pause_after:
							result = this.m_pAural.m_vPauseAfter;
							break;
						case eCSSProperty.Pause_before:
							result = this.m_pAural.m_vPauseBefore;
							break;
						case eCSSProperty.Pitch:
							result = this.m_pAural.m_vPitch;
							break;
						case eCSSProperty.Pitch_range:
							result = this.m_pAural.m_vPitchRange;
							break;
						case eCSSProperty.Play_during:
							result = this.m_pAural.m_vPlayDuring;
							break;
						case eCSSProperty.Play_during_flags:
							result = this.m_pAural.m_vPlayDuringFlags;
							break;
						case eCSSProperty.Richness:
							result = this.m_pAural.m_vRichness;
							break;
						case eCSSProperty.Speak:
							result = this.m_pAural.m_vSpeak;
							break;
						case eCSSProperty.Speak_header:
							result = this.m_pAural.m_vSpeakHeader;
							break;
						case eCSSProperty.Speak_numeral:
							result = this.m_pAural.m_vSpeakNumeral;
							break;
						case eCSSProperty.Speak_punctuation:
							result = this.m_pAural.m_vSpeakPunctuation;
							break;
						case eCSSProperty.Speech_rate:
							result = this.m_pAural.m_vSpeechRate;
							break;
						case eCSSProperty.Stress:
							result = this.m_pAural.m_vStress;
							break;
						case eCSSProperty.Voice_family:
							result = this.m_pAural.m_vVoiceFamily;
							break;
						case eCSSProperty.Volume:
							result = this.m_pAural.m_vVolume;
							break;
					}
					break;
				case eCSSProperty.Ddo_line_style:
				case eCSSProperty.Ddo_line_weight:
				case eCSSProperty.Ddo_line_color:
				case eCSSProperty.Ddo_multi_line:
					switch (aProperty)
					{
						case eCSSProperty.Ddo_line_color:
							result = this.m_pLine.m_vColor;
							break;
						case eCSSProperty.Ddo_line_style:
							result = this.m_pLine.m_vStyle;
							break;
						case eCSSProperty.Ddo_line_weight:
							result = this.m_pLine.m_vWeight;
							break;
						case eCSSProperty.Ddo_multi_line:
							result = this.m_pLine.m_vMulti;
							break;
					}
					break;
				case eCSSProperty.Ddo_can_grow:
				case eCSSProperty.Ddo_can_shrink:
				case eCSSProperty.Ddo_char_set:
					switch (aProperty)
					{
						case eCSSProperty.Ddo_can_grow:
							result = this.m_pMisc.m_vCanGrow;
							break;
						case eCSSProperty.Ddo_can_shrink:
							result = this.m_pMisc.m_vCanShrink;
							break;
						case eCSSProperty.Ddo_char_set:
							result = this.m_pMisc.m_vCharset;
							break;
					}
					break;
				// These shorthands have no single stored value; the string GetValue builds their
				// text from their longhands.
				case eCSSProperty.border_radius:
				case eCSSProperty.Background:
				case eCSSProperty.Background_position:
				case eCSSProperty.Border:
				case eCSSProperty.Border_bottom:
				case eCSSProperty.Border_color:
				case eCSSProperty.Border_left:
				case eCSSProperty.Border_right:
				case eCSSProperty.Border_spacing:
				case eCSSProperty.Border_style:
				case eCSSProperty.Border_top:
				case eCSSProperty.Border_width:
				case eCSSProperty.Clip:
				case eCSSProperty.Cue:
				case eCSSProperty.Font:
				case eCSSProperty.List_style:
				case eCSSProperty.Margin:
				case eCSSProperty.Outline:
				case eCSSProperty.Padding:
				case eCSSProperty.Pause:
				case eCSSProperty.Quotes:
				case eCSSProperty.Size:
				case eCSSProperty.Text_shadow:
					throw new ApplicationException(GrapeCity.ActiveReports.Resources.CSSException2);
				// The default branch covers Unknown, Count, outline_radius and any other value not
				// named above.
				default:
					throw new ApplicationException(GrapeCity.ActiveReports.Resources.CSSException3);
			}
			return result;
		}

		/// <summary>
		/// Summary description for apend css value by string
		/// </summary>
		/// <param name="property">property</param>
		/// <param name="value">value</param>
		/// <param name="builder">return value</param>
		private bool AppendValueToString(eCSSProperty property, CSSValue value, ref StringBuilder builder)
		{
			// Writes one value as CSS text in two passes: first the body (number, string, keyword
			// name or function opening), then the suffix (unit abbreviation, closing parenthesis
			// or keyword such as auto). A Null unit writes nothing and returns false. Callers use
			// that result to decide whether to add a separating space. Examples: a URL a.png gives
			// url(a.png); a Percent value whose fraction is 0.5 gives 50%.
			eCSSUnit unit = value.Unit;
			if (unit == eCSSUnit.Null)
			{
				return false;
			}
			switch (unit)
			{
				// String-like units share one body. Function units open their parenthesis first, a
				// plain String gets no prefix, and the suffix pass later closes the parenthesis
				// for the function units only.
				case eCSSUnit.String:
				case eCSSUnit.URL:
				case eCSSUnit.Attr:
				case eCSSUnit.Counter:
				case eCSSUnit.Counters:
					switch (unit)
					{
						case eCSSUnit.URL:
							builder.Append("url(");
							break;
						case eCSSUnit.Attr:
							builder.Append("attr(");
							break;
						case eCSSUnit.Counter:
							builder.Append("counter(");
							break;
						case eCSSUnit.Counters:
							builder.Append("counters(");
							break;
					}
					// The stored string is appended as is, with no quoting or escaping, so quotes
					// appear only if they are part of the stored string.
					builder.Append(value.GetStringValue());
					break;
				default:
					switch (unit)
					{
						case eCSSUnit.Integer:
							// For colour and background colour, the integer is first looked up as
							// a named colour in CssNameTable; if a name is found it is written,
							// otherwise the integer is written in decimal.
							if (property == eCSSProperty.Background_color ||
								property == eCSSProperty.Color)
							{
								string str = "";
								if (CssNameTable.GetColorName(value.GetIntValue(), ref str))
								builder.Append(str);
								else
								builder.Append(value.GetIntValue());
							}
							else
							builder.Append(value.GetIntValue());
							break;
						case eCSSUnit.Enumerated:
							// text-decoration stores a bit set in one integer rather than a single
							// keyword index, so it cannot use the plain lookup below.
							if (eCSSProperty.Text_decoration == property)
							{
								int i = value.GetIntValue();
								if (i != 0)
								{
									// The loop tests bits 1, 2, 4 and 8 in turn, writes each set
									// bit's name, and clears it so a space follows only while bits
									// remain. Example: 5 (1|4) writes the name for 1, a space,
									// then the name for 4. Bits above 8 are not printed.
									for (int j = 1; j <= 8; j <<= 1)
									{
										if ((j & i) == j)
										{
											builder.Append(CssNameTable.LookupPropertyValue(property, j));
											i &= ~j;
											if (i != 0)
											{
												builder.Append(' ');
											}
										}
									}
								}
								else
								{
									// Zero means no decoration bits, and it is written as whatever
									// keyword the table holds for index 0.
									builder.Append(CssNameTable.LookupPropertyValue(property, 0));
								}
							}
							else
							{
								// Other enumerated values are a single index turned into its
								// keyword by CssNameTable.LookupPropertyValue for this property.
								string str = CssNameTable.LookupPropertyValue(property, value.GetIntValue());
								builder.Append(str);
							}
							break;
						default:
							// Colour units already carry their text form, so their string value is
							// written unchanged.
							if (value.IsColorUnit())
							{
								builder.Append(value.GetStringValue());
							}
							else
							{
								// GetPercentValue returns a fraction, so the value is multiplied
								// by 100 before printing and the suffix pass adds %: 0.25 prints
								// as 25%. InvariantCulture keeps a dot as the decimal separator in
								// every locale.
								if (unit == eCSSUnit.Percent)
								{
									builder.Append((value.GetPercentValue() * 100f).ToString(CultureInfo.InvariantCulture));
								}
								else if (unit > eCSSUnit.Percent)
								{
									// Units ordered after Percent in eCSSUnit print their float
									// value; any other unit reaching here prints no body and
									// relies on the suffix pass alone.
									builder.Append(value.GetFloatValue().ToString(CultureInfo.InvariantCulture));
								}
							}
							break;
					}
					break;
			}
			// Suffix pass: Auto, Inherit, None and Normal are written whole here, the function
			// units get their closing parenthesis, and measurement units get their abbreviation
			// directly after the number with no space. Number, Integer, String and Enumerated add
			// nothing.
			switch (unit)
			{
				case eCSSUnit.Null:
				case eCSSUnit.Auto:
				case eCSSUnit.Inherit:
				case eCSSUnit.None:
				case eCSSUnit.Normal:
				case eCSSUnit.URL:
				case eCSSUnit.Attr:
				case eCSSUnit.Counter:
				case eCSSUnit.Counters:
				case eCSSUnit.String:
				case eCSSUnit.Number:
				case eCSSUnit.Integer:
				case eCSSUnit.Percent:
				case eCSSUnit.Enumerated:
				case eCSSUnit.Inch:
				case eCSSUnit.Foot:
				case eCSSUnit.Mile:
				case eCSSUnit.Millimeter:
				case eCSSUnit.Centimeter:
				case eCSSUnit.Meter:
				case eCSSUnit.Kilometer:
				case eCSSUnit.Point:
					switch (unit)
					{
						case eCSSUnit.Auto:
							builder.Append("auto");
							break;
						case eCSSUnit.Inherit:
							builder.Append("inherit");
							break;
						case eCSSUnit.None:
							builder.Append("none");
							break;
						case eCSSUnit.Normal:
							builder.Append("normal");
							break;
						case eCSSUnit.URL:
						case eCSSUnit.Attr:
						case eCSSUnit.Counter:
						case eCSSUnit.Counters:
							builder.Append(')');
							break;
						case eCSSUnit.Percent:
							builder.Append("%");
							break;
						case eCSSUnit.Inch:
							builder.Append("in");
							break;
						case eCSSUnit.Foot:
							builder.Append("ft");
							break;
						case eCSSUnit.Mile:
							builder.Append("mi");
							break;
						case eCSSUnit.Millimeter:
							builder.Append("mm");
							break;
						case eCSSUnit.Centimeter:
							builder.Append("cm");
							break;
						case eCSSUnit.Meter:
							builder.Append("m");
							break;
						case eCSSUnit.Kilometer:
							builder.Append("km");
							break;
						case eCSSUnit.Point:
							builder.Append("pt");
							break;
					}
					break;
				// The remaining units are typographic, relative, pixel, angle, frequency and time
				// units; a unit named in neither switch gets no suffix.
				default:
					switch (unit)
					{
						case eCSSUnit.Pica:
							builder.Append("pc");
							break;
						case eCSSUnit.Didot:
							builder.Append("dt");
							break;
						case eCSSUnit.Cicero:
							builder.Append("cc");
							break;
						case eCSSUnit.EM:
							builder.Append("em");
							break;
						case eCSSUnit.EN:
							builder.Append("en");
							break;
						case eCSSUnit.XHeight:
							builder.Append("ex");
							break;
						case eCSSUnit.CapHeight:
							builder.Append("cap");
							break;
						case eCSSUnit.Char:
							builder.Append("ch");
							break;
						case eCSSUnit.Pixel:
							builder.Append("px");
							break;
						case eCSSUnit.Degree:
							builder.Append("deg");
							break;
						case eCSSUnit.Grad:
							builder.Append("grad");
							break;
						case eCSSUnit.Radian:
							builder.Append("rad");
							break;
						case eCSSUnit.Hertz:
							builder.Append("Hz");
							break;
						case eCSSUnit.Kilohertz:
							builder.Append("kHz");
							break;
						case eCSSUnit.Seconds:
							builder.Append("s");
							break;
						case eCSSUnit.Milliseconds:
							builder.Append("ms");
							break;
					}
					break;
			}
			// True is returned for any non-Null unit, even when that unit produced no text.
			return true;
		}

		/// <summary>
		/// Summary description for apend css value by string
		/// </summary>
		/// <param name="property">property</param>
		/// <param name="builder">return value</param>
		private bool AppendValueToString(eCSSProperty property, ref StringBuilder builder)
		{
			// Looks the value up through the single-value GetValue. This overload therefore only
			// works for longhand properties, and the shorthand code below always passes longhand
			// names.
			CSSValue v = this.GetValue(property);
			return AppendValueToString(property, v, ref builder);
		}

		/// <summary>
		/// Summary description for get value by string 
		/// </summary>
		public void GetValue(eCSSProperty aProperty, ref string sValue)
		{
			// When the important declaration holds a non-Null value for this property, the whole
			// result comes from m_pImportant and this declaration's own stored values are ignored
			// for it.
			var aIsImportant = false;
			this.GetValueIsImportant(aProperty, ref aIsImportant);
			if (aIsImportant)
			{
				this.m_pImportant.GetValue(aProperty, ref sValue);
				return;
			}
			// Each shorthand case below composes its longhands into one builder. When required
			// parts are missing it appends nothing, the result is an empty string, and ToString
			// treats that as not set.
			StringBuilder stringBuilder = new StringBuilder(20);
			switch (aProperty)
			{
				case eCSSProperty.Padding:
					// Four-side shorthands print only when all four sides are set, always as top
					// right bottom left. Equal sides are not collapsed, so four equal paddings
					// still print four times.
					if (HasRect(this.m_pMargin.m_rcPadding))
					{
						this.AppendValueToString(eCSSProperty.Padding_top, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Padding_right, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Padding_bottom, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Padding_left, ref stringBuilder);
					}
					break;
				case eCSSProperty.Border:
					// Border prints only the top edge's width, style and colour; the other edges
					// do not affect it. A space follows a part only when that part produced
					// output.
					if (this.AppendValueToString(eCSSProperty.Border_top_width, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Border_top_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.Border_top_color, ref stringBuilder);
					break;
				case eCSSProperty.Size:
					// Size needs both width and height; with only one of them set the result is
					// empty.
					if (this.m_pPage.m_vSizeWidth.Unit != eCSSUnit.Null && this.m_pPage.m_vSizeHeight.Unit != eCSSUnit.Null)
					{
						this.AppendValueToString(eCSSProperty.Size_width, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Size_height, ref stringBuilder);
					}
					break;
				case eCSSProperty.Text_shadow:
					// If the x offset is a length, the whole shadow chain is written, but only
					// when all four parts of the first shadow are set. Otherwise the x-offset
					// value alone is written.
					if (this.m_pText.m_pTextShadow.m_vXOffset.IsLengthUnit())
					{
						// cSSShadow starts at the text group's first shadow; later entries are
						// reached through m_oNext and cast to CSSShadow.
						CSSShadow cSSShadow = this.m_pText.m_pTextShadow;
						cSSShadow.m_vYOffset = this.m_pText.m_pTextShadow.m_vYOffset;
						if (cSSShadow.m_vColor.Unit != eCSSUnit.Null && cSSShadow.m_vRadius.Unit != eCSSUnit.Null && cSSShadow.m_vXOffset.Unit != eCSSUnit.Null && cSSShadow.m_vYOffset.Unit != eCSSUnit.Null)
						{
							bool hasNextShadow = true;
							do
							{
								// Each entry prints colour, then x and y offsets, then radius,
								// each part followed by a space when written.
								if (this.AppendValueToString(eCSSProperty.Text_shadow_color, cSSShadow.m_vColor, ref stringBuilder))
								{
									stringBuilder.Append(' ');
								}
								// The y offset is written only when the x offset was, keeping the
								// two offsets together as a pair.
								if (this.AppendValueToString(eCSSProperty.Text_shadow_x, cSSShadow.m_vXOffset, ref stringBuilder))
								{
									stringBuilder.Append(' ');
									this.AppendValueToString(eCSSProperty.Text_shadow_y, cSSShadow.m_vYOffset, ref stringBuilder);
									stringBuilder.Append(' ');
								}
								if (this.AppendValueToString(eCSSProperty.Text_shadow_radius, cSSShadow.m_vRadius, ref stringBuilder))
								{
									stringBuilder.Append(' ');
								}
								// The loop stops at the entry whose m_oNext is null. AppendValue
								// cuts this chain to one entry, so longer chains come only from
								// code that links entries directly.
								if (cSSShadow.m_oNext == null)
								{
									hasNextShadow = false;
								}
								else
								{
									cSSShadow = (CSSShadow)cSSShadow.m_oNext;
								}
							}
							while (hasNextShadow);
						}
					}
					else
					{
						this.AppendValueToString(eCSSProperty.Text_shadow_x, ref stringBuilder);
					}
					break;
				case eCSSProperty.Margin:
					if (this.HasRect(this.m_pMargin.m_rcMargin))
					{
						this.AppendValueToString(eCSSProperty.Margin_top, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Margin_right, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Margin_bottom, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Margin_left, ref stringBuilder);
					}
					break;
				case eCSSProperty.Clip:
					// Clip is written in rect() notation, sides as top right bottom left, and only
					// when all four are set.
					if (this.HasRect(this.m_pDisplay.m_rcClip))
					{
						stringBuilder.Append("rect(");
						this.AppendValueToString(eCSSProperty.Clip_top, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Clip_right, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Clip_bottom, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Clip_left, ref stringBuilder);
						stringBuilder.Append(")");
					}
					break;
				case eCSSProperty.Font:
					// Font is written only when a size is set, as style variant weight vertical
					// size[/line-height] family, skipping unset leading parts. Example: style S,
					// weight W, size Z, line height L and family F give S W Z/L F.
					if (this.m_pFont.m_vSize.Unit != eCSSUnit.Null)
					{
						if (this.AppendValueToString(eCSSProperty.Font_style, ref stringBuilder))
						{
							stringBuilder.Append(' ');
						}
						if (this.AppendValueToString(eCSSProperty.Font_variant, ref stringBuilder))
						{
							stringBuilder.Append(' ');
						}
						if (this.AppendValueToString(eCSSProperty.Font_weight, ref stringBuilder))
						{
							stringBuilder.Append(' ');
						}
						if (this.AppendValueToString(eCSSProperty.Ddo_font_vertical, ref stringBuilder))
						{
							stringBuilder.Append(' ');
						}
						this.AppendValueToString(eCSSProperty.Font_size, ref stringBuilder);
						// Line height comes from the text group and is joined to the size with a
						// slash and no spaces.
						if (this.m_pText.m_vLineHeight.Unit != eCSSUnit.Null)
						{
							stringBuilder.Append('/');
							this.AppendValueToString(eCSSProperty.Line_height, ref stringBuilder);
						}
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Font_family, ref stringBuilder);
					}
					break;
				case eCSSProperty.Border_color:
					if (this.HasRect(this.m_pMargin.m_rcBorderColor))
					{
						this.AppendValueToString(eCSSProperty.Border_top_color, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_right_color, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_bottom_color, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_left_color, ref stringBuilder);
					}
					break;
				case eCSSProperty.Border_spacing:
					// The y spacing is written only after an x spacing; a lone y spacing prints
					// nothing.
					if (this.AppendValueToString(eCSSProperty.Border_x_spacing, ref stringBuilder))
					{
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_y_spacing, ref stringBuilder);
					}
					break;
				case eCSSProperty.Border_style:
					if (this.HasRect(this.m_pMargin.m_rcBorderStyle))
					{
						this.AppendValueToString(eCSSProperty.Border_top_style, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_right_style, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_bottom_style, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_left_style, ref stringBuilder);
					}
					break;
				case eCSSProperty.border_radius:
					if (this.HasRect(this.m_pMargin.m_rcBorderRadius))
					{
						this.AppendValueToString(eCSSProperty.border_radius_topLeft, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.border_radius_topRight, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.border_radius_bottomRight, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.border_radius_bottomLeft, ref stringBuilder);
					}
					break;
				case eCSSProperty.outline_radius:
					if (this.HasRect(this.m_pMargin.m_rcOutlineRadius))
					{
						this.AppendValueToString(eCSSProperty.outline_radius_topLeft, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.outline_radius_topRight, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.outline_radius_bottomRight, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.outline_radius_bottomLeft, ref stringBuilder);
					}
					break;
				case eCSSProperty.Border_width:
					if (this.HasRect(this.m_pMargin.m_rcBorderWidth))
					{
						this.AppendValueToString(eCSSProperty.Border_top_width, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_right_width, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_bottom_width, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Border_left_width, ref stringBuilder);
					}
					break;
				case eCSSProperty.Cue:
					// Cue needs both parts and prints the after value before the before value;
					// Pause below follows the same rule.
					if (this.m_pAural.m_vCueAfter.Unit != eCSSUnit.Null && this.m_pAural.m_vCueBefore.Unit != eCSSUnit.Null)
					{
						this.AppendValueToString(eCSSProperty.Cue_after, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Cue_before, ref stringBuilder);
					}
					break;
				case eCSSProperty.Cursor:
					{
						// Cursor, Key_equivalent and Content walk their value list from the head,
						// writing every item with one space between items but none after the last.
						// An item with a Null unit writes nothing but still gets its separator.
						CSSValueList next5 = this.m_pColor.m_vlCursor;
						bool hasNextCursor = true;
						do
						{
							// Items are formatted with Cursor as the property, so enumerated items
							// are named through the cursor keyword lookup.
							this.AppendValueToString(eCSSProperty.Cursor, next5.m_vValue, ref stringBuilder);
							if (next5.m_oNext == null)
							{
								hasNextCursor = false;
							}
							else
							{
								next5 = (CSSValueList)next5.m_oNext;
							}
							if (hasNextCursor)
							{
								stringBuilder.Append(' ');
							}
						}
						while (hasNextCursor);
						break;
					}
				case eCSSProperty.Quotes:
					{
						// Quotes prints every pair as open, space, close, with one space between
						// pairs. An unset open or close value leaves only the spaces.
						CSSQuotes cSSQuotes = this.m_pContent.m_Quotes;
						bool hasNextQuote = true;
						do
						{
							this.AppendValueToString(eCSSProperty.Quotes_open, cSSQuotes.m_vOpen, ref stringBuilder);
							stringBuilder.Append(' ');
							this.AppendValueToString(eCSSProperty.Quotes_close, cSSQuotes.m_vClose, ref stringBuilder);
							if (cSSQuotes.m_oNext == null)
							{
								hasNextQuote = false;
							}
							else
							{
								cSSQuotes = (CSSQuotes)cSSQuotes.m_oNext;
							}
							if (hasNextQuote)
							{
								stringBuilder.Append(' ');
							}
						}
						while (hasNextQuote);
						break;
					}
				case eCSSProperty.Background:
					// Background writes colour, image, repeat and attachment in that order, each
					// followed by a space only when printed, then the position pair only when both
					// x and y are set.
					if (this.AppendValueToString(eCSSProperty.Background_color, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Background_image, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Background_repeat, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Background_attachment, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.m_pColor.m_vBackPositionX.Unit != eCSSUnit.Null && this.m_pColor.m_vBackPositionY.Unit != eCSSUnit.Null)
					{
						this.AppendValueToString(eCSSProperty.Background_x_position, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Background_y_position, ref stringBuilder);
					}
					break;
				case eCSSProperty.Background_position:
					// Background position is written only as a complete x y pair; a single axis
					// prints nothing.
					if (this.m_pColor.m_vBackPositionX.Unit != eCSSUnit.Null && this.m_pColor.m_vBackPositionY.Unit != eCSSUnit.Null)
					{
						this.AppendValueToString(eCSSProperty.Background_x_position, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Background_y_position, ref stringBuilder);
					}
					break;
				case eCSSProperty.Border_top:
					// Each per-side border shorthand writes that side's width, style and colour in
					// that order, a space after each part that printed.
					if (this.AppendValueToString(eCSSProperty.Border_top_width, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Border_top_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.Border_top_color, ref stringBuilder);
					break;
				case eCSSProperty.Border_right:
					if (this.AppendValueToString(eCSSProperty.Border_right_width, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Border_right_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.Border_right_color, ref stringBuilder);
					break;
				case eCSSProperty.Border_bottom:
					if (this.AppendValueToString(eCSSProperty.Border_bottom_width, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Border_bottom_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.Border_bottom_color, ref stringBuilder);
					break;
				case eCSSProperty.Border_left:
					if (this.AppendValueToString(eCSSProperty.Border_left_width, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Border_left_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.Border_left_color, ref stringBuilder);
					break;
				case eCSSProperty.Counter_increment:
					{
						CSSCounterData next = this.m_pContent.m_cdCounterIncrement;
						CSSValue m_vValue = this.m_pContent.m_cdCounterIncrement.m_vValue;
						next.m_vValue = m_vValue;
						bool hasNextIncrement = true;
						do
						{
							// Each counter entry prints its name, then a space and its amount only
							// when both are set; entries are separated by spaces. Example: name
							// item with Integer amount 2 gives item 2.
							if (this.AppendValueToString(eCSSProperty.Counter_increment, next.m_vCounter, ref stringBuilder) && next.m_vValue.Unit != eCSSUnit.Null)
							{
								stringBuilder.Append(' ');
								this.AppendValueToString(eCSSProperty.Counter_increment, next.m_vValue, ref stringBuilder);
							}
							if (next.m_oNext == null)
							{
								hasNextIncrement = false;
							}
							else
							{
								// Later counter entries are reached through m_oNext; AppendValue
								// never links them, so one entry is typical.
								next = (CSSCounterData)next.m_oNext;
							}
							if (hasNextIncrement)
							{
								stringBuilder.Append(' ');
							}
						}
						while (hasNextIncrement);
						break;
					}
				case eCSSProperty.Counter_reset:
					{
						CSSCounterData next2 = this.m_pContent.m_cdCounterReset;
						CSSValue m_vValue = this.m_pContent.m_cdCounterReset.m_vValue;
						next2.m_vValue = m_vValue;
						bool hasNextReset = true;
						do
						{
							// Counter_reset uses the same name-then-amount layout and separators
							// as Counter_increment above.
							if (this.AppendValueToString(eCSSProperty.Counter_reset, next2.m_vCounter, ref stringBuilder) && next2.m_vValue.Unit != eCSSUnit.Null)
							{
								stringBuilder.Append(' ');
								this.AppendValueToString(eCSSProperty.Counter_reset, next2.m_vValue, ref stringBuilder);
							}
							if (next2.m_oNext == null)
							{
								hasNextReset = false;
							}
							else
							{
								next2 = (CSSCounterData)next2.m_oNext;
							}
							if (hasNextReset)
							{
								stringBuilder.Append(' ');
							}
						}
						while (hasNextReset);
						break;
					}
				case eCSSProperty.Play_during:
					// Play_during flags are appended only after a set Play_during value; flags on
					// their own print nothing.
					if (this.m_pAural.m_vPlayDuring.Unit != eCSSUnit.Null)
					{
						this.AppendValueToString(eCSSProperty.Play_during, ref stringBuilder);
						if (this.m_pAural.m_vPlayDuringFlags.Unit != eCSSUnit.Null)
						{
							stringBuilder.Append(' ');
							this.AppendValueToString(eCSSProperty.Play_during_flags, ref stringBuilder);
						}
					}
					break;
				case eCSSProperty.Key_equivalent:
					{
						CSSValueList next3 = this.m_pUserInterface.m_vlKeyEquivalent;
						bool hasNextKey = true;
						do
						{
							this.AppendValueToString(eCSSProperty.Key_equivalent, next3.m_vValue, ref stringBuilder);
							if (next3.m_oNext == null)
							{
								hasNextKey = false;
							}
							else
							{
								next3 = (CSSValueList)next3.m_oNext;
							}
							if (hasNextKey)
							{
								stringBuilder.Append(' ');
							}
						}
						while (hasNextKey);
						break;
					}
				case eCSSProperty.Content:
					{
						CSSValueList next4 = this.m_pContent.m_vlContent;
						bool hasNextContent = true;
						do
						{
							this.AppendValueToString(eCSSProperty.Content, next4.m_vValue, ref stringBuilder);
							if (next4.m_oNext == null)
							{
								hasNextContent = false;
							}
							else
							{
								next4 = (CSSValueList)next4.m_oNext;
							}
							if (hasNextContent)
							{
								stringBuilder.Append(' ');
							}
						}
						while (hasNextContent);
						break;
					}
				case eCSSProperty.Font_size:
					{
						// Font_size uses its own formatting instead of the general path. The
						// number text is computed up front from the percent fraction times 100 or
						// the float value, and only the unit cases use it. Example: Point 12 gives
						// 12pt; Percent 0.5 gives 50%.
						string text = (this.m_pFont.m_vSize.Unit == eCSSUnit.Percent) ? (this.m_pFont.m_vSize.GetPercentValue() * 100f).ToString(CultureInfo.InvariantCulture) : this.m_pFont.m_vSize.GetFloatValue().ToString(CultureInfo.InvariantCulture);
						switch (this.m_pFont.m_vSize.Unit)
						{
							case eCSSUnit.Enumerated:
								// Enumerated sizes 0 to 8 map to the keywords xx-small through
								// smaller; for example 3 prints medium and 7 prints larger. Values
								// outside 0 to 8 print nothing.
								switch (this.m_pFont.m_vSize.GetIntValue())
								{
									case 0:
										stringBuilder.Append("xx-small");
										break;
									case 1:
										stringBuilder.Append("x-small");
										break;
									case 2:
										stringBuilder.Append("small");
										break;
									case 3:
										stringBuilder.Append("medium");
										break;
									case 4:
										stringBuilder.Append("large");
										break;
									case 5:
										stringBuilder.Append("x-large");
										break;
									case 6:
										stringBuilder.Append("xx-large");
										break;
									case 7:
										stringBuilder.Append("larger");
										break;
									case 8:
										stringBuilder.Append("smaller");
										break;
								}
								break;
							// Only px, em, ex, in, cm, mm, pt and % are written; any other unit
							// leaves the result empty.
							case eCSSUnit.Pixel:
								stringBuilder.Append(text);
								stringBuilder.Append("px");
								break;
							case eCSSUnit.EM:
								stringBuilder.Append(text);
								stringBuilder.Append("em");
								break;
							case eCSSUnit.XHeight:
								stringBuilder.Append(text);
								stringBuilder.Append("ex");
								break;
							case eCSSUnit.Inch:
								stringBuilder.Append(text);
								stringBuilder.Append("in");
								break;
							case eCSSUnit.Centimeter:
								stringBuilder.Append(text);
								stringBuilder.Append("cm");
								break;
							case eCSSUnit.Millimeter:
								stringBuilder.Append(text);
								stringBuilder.Append("mm");
								break;
							case eCSSUnit.Point:
								stringBuilder.Append(text);
								stringBuilder.Append("pt");
								break;
							case eCSSUnit.Percent:
								stringBuilder.Append(text);
								stringBuilder.Append("%");
								break;
						}
						text = null;
						break;
					}
				case eCSSProperty.List_style:
					// List_style writes type, position and image in that order, a space after each
					// earlier part that printed.
					if (this.AppendValueToString(eCSSProperty.List_style_type, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.List_style_position, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.List_style_image, ref stringBuilder);
					break;
				case eCSSProperty.Outline:
					// Outline writes colour, style and width in that order, a space after each
					// earlier part that printed.
					if (this.AppendValueToString(eCSSProperty.Outline_color, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (this.AppendValueToString(eCSSProperty.Outline_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					this.AppendValueToString(eCSSProperty.Outline_width, ref stringBuilder);
					break;
				case eCSSProperty.Pause:
					if (this.m_pAural.m_vPauseAfter.Unit != eCSSUnit.Null && this.m_pAural.m_vPauseBefore.Unit != eCSSUnit.Null)
					{
						this.AppendValueToString(eCSSProperty.Pause_after, ref stringBuilder);
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Pause_before, ref stringBuilder);
					}
					break;
				default:
					// Any other property is treated as a longhand and written through the
					// single-value path, which throws for Unknown, Count and unlisted values.
					this.AppendValueToString(aProperty, ref stringBuilder);
					break;
			}
			// sValue is always overwritten, with an empty string when nothing was written.
			sValue = stringBuilder.ToString();
		}

		/// <summary>
		/// Summary description for get important css value
		/// </summary>
		public void GetImportantValues(ref CSSDeclaration pResult)
		{
			// Hands out the attached important declaration itself, not a copy, so changes made
			// through pResult change this declaration's output. pResult becomes null when none is
			// attached.
			if (this.m_pImportant != null)
			{
				pResult = this.m_pImportant;
				return;
			}
			pResult = null;
		}

		/// <summary>
		/// Summary description for get css value is important
		/// </summary>
		public void GetValueIsImportant(eCSSProperty aProperty, ref bool bImportant)
		{
			if (this.m_pImportant != null)
			{
				// A property counts as important when the important declaration holds a non-Null
				// value for it. The check uses the single-value GetValue, so a shorthand or
				// unlisted property throws ApplicationException here whenever m_pImportant is
				// attached.
				if (this.m_pImportant.GetValue(aProperty).Unit != eCSSUnit.Null)
				{
					bImportant = true;
					return;
				}
				bImportant = false;
				return;
			}
			bImportant = false;
		}

		/// <summary>
		/// Summary description for get css value is important
		/// </summary>
		public void GetValueIsImportant(string aProperty, ref bool aIsImportant)
		{
			// Converts the CSS name to eCSSProperty through CssNameTable.LookupProperty, then
			// applies the enum overload's rules to the result.
			eCSSProperty a = CssNameTable.LookupProperty(aProperty);
			this.GetValueIsImportant(a, ref aIsImportant);
		}

		/// <summary>
		/// Summary description for apend css value count
		/// </summary>
		public int Count()
		{
			// The count includes every ordered entry, known or unknown, including ones whose
			// formatted text is empty and that ToString leaves out.
			if (this.m_alOrder != null)
			{
				return this.m_alOrder.Count;
			}
			return 0;
		}

		/// <summary>
		/// Summary description for get css property by index
		/// </summary>
		public eCSSProperty GetProperty(int nIndex)
		{
			// Returns entries in m_alOrder order. For unknown entries the result is their negative
			// key (-2, -3 and so on) cast to eCSSProperty, not a named member. An index outside 0
			// to Count()-1 throws ArgumentOutOfRangeException from ArrayList.
			return (eCSSProperty)this.m_alOrder[nIndex];
		}

		/// <summary>
		/// Summary description for convent css value to string
		/// </summary>
		public override string ToString()
		{
			// Produces name: value pairs joined by a semicolon and a space, in m_alOrder order.
			// Example: order [Width, key -2] gives the width pair, then the unknown pair.
			if (this.m_alOrder == null)
			{
				return string.Empty;
			}
			int count = this.m_alOrder.Count;
			List<string> list = new List<string>(count);
			for (int i = 0; i < count; i++)
			{
				int property = (int)this.m_alOrder[i];
				// Negative entries are unknown properties and print their raw stored name and
				// value.
				if (property < 0)
				{
					PropertyEntry entry = (PropertyEntry)this.m_unknownPropTable[property];
					list.Add(entry.sPropName + ": " + entry.sPropValue);
				}
				else
				{
					eCSSProperty eCSSProperty = (eCSSProperty)property;
					if (0 <= eCSSProperty)
					{
						string value = "";
						// Known properties go through the string GetValue, so shorthands are
						// expanded from their longhands and important values take precedence.
						GetValue(eCSSProperty, ref value);
						// Properties whose text comes out empty are left out entirely, so a
						// shorthand with missing parts adds no pair.
						if (value != "")
						{
							GetValue(eCSSProperty, ref value);
							// CssNameTable.GetStringValue supplies the CSS property name written
							// before the colon.
							list.Add(CssNameTable.GetStringValue(eCSSProperty) + ": " + value);
						}
					}
				}
			}
			// No trailing semicolon is added; an empty list yields an empty string.
			return string.Join("; ", list.ToArray());
		}

		/// <summary>
		/// Summary description for clone
		/// </summary>
		public void Clone(ref CSSDeclaration pClone)
		{
			// Builds a new declaration, copies each property group through its copy constructor,
			// then copies the order list and the unknown table with their shallow Clone methods.
			// The important declaration is not carried over, so the clone's m_pImportant stays
			// null and its output ignores important values.
			pClone = new CSSDeclaration();
			pClone.m_pFont = new CSSFont(this.m_pFont);
			pClone.m_pColor = new CSSColor(this.m_pColor);
			pClone.m_pText = new CSSText(this.m_pText);
			pClone.m_pMargin = new CSSMargin(this.m_pMargin);
			pClone.m_pPosition = new CSSPosition(this.m_pPosition);
			pClone.m_pList = new CSSList(this.m_pList);
			pClone.m_pDisplay = new CSSDisplay(this.m_pDisplay);
			pClone.m_pTable = new CSSTable(this.m_pTable);
			pClone.m_pBreaks = new CSSBreaks(this.m_pBreaks);
			pClone.m_pPage = new CSSPage(this.m_pPage);
			pClone.m_pContent = new CSSContent(this.m_pContent);
			pClone.m_pUserInterface = new CSSUserInterface(this.m_pUserInterface);
			pClone.m_pAural = new CSSAural(this.m_pAural);
			pClone.m_pLine = new CSSLine(this.m_pLine);
			pClone.m_pMisc = new CSSMisc(this.m_pMisc);
			// A null order list stays null in the clone; AddPropertyToOrder recreates it on first
			// use.
			pClone.m_alOrder = (this.m_alOrder != null) ? (ArrayList)this.m_alOrder.Clone() : null;
			pClone.m_unknownPropTable = (Hashtable)this.m_unknownPropTable.Clone();
		}

		/// <summary>
		/// True only when all four sides have a non-Null unit; the four-side shorthands use this so
		/// they never print a partial side list.
		/// </summary>
		private bool HasRect(CSSRect a)
		{
			return a.m_vTop.Unit != eCSSUnit.Null && a.m_vRight.Unit != eCSSUnit.Null && a.m_vBottom.Unit != eCSSUnit.Null && a.m_vLeft.Unit != eCSSUnit.Null;
		}

		/// <summary>
		/// Summary description for css font
		/// </summary>
		public CSSFont m_pFont;

		/// <summary>
		/// Summary description for css color
		/// </summary>
		public CSSColor m_pColor;

		/// <summary>
		/// Summary description for css text
		/// </summary>
		public CSSText m_pText;

		/// <summary>
		/// Summary description for css margin
		/// </summary>
		public CSSMargin m_pMargin;

		/// <summary>
		/// Summary description for css position
		/// </summary>
		public CSSPosition m_pPosition;

		/// <summary>
		/// Summary description for css list
		/// </summary>
		public CSSList m_pList;

		/// <summary>
		/// Summary description for css display
		/// </summary>
		public CSSDisplay m_pDisplay;

		/// <summary>
		/// Summary description for css table
		/// </summary>
		public CSSTable m_pTable;

		/// <summary>
		/// Summary description for css breaks
		/// </summary>
		public CSSBreaks m_pBreaks;

		/// <summary>
		/// Summary description for css page
		/// </summary>
		public CSSPage m_pPage;

		/// <summary>
		/// Summary description for css content
		/// </summary>
		public CSSContent m_pContent;

		/// <summary>
		/// Summary description for css user interface
		/// </summary>
		public CSSUserInterface m_pUserInterface;

		/// <summary>
		/// Summary description for css aural
		/// </summary>
		public CSSAural m_pAural;

		/// <summary>
		/// Summary description for css important
		/// </summary>
		internal CSSDeclaration m_pImportant;

		/// <summary>
		/// Summary description for css order
		/// </summary>
		internal ArrayList m_alOrder;

		/// <summary>
		/// Summary description for css line
		/// </summary>
		public CSSLine m_pLine;

		/// <summary>
		/// Summary description for css misc
		/// </summary>
		public CSSMisc m_pMisc;

		/// <summary>
		/// Summary description for css unknown porperty
		/// </summary>
		public Hashtable m_unknownPropTable = new Hashtable(10);
	}
}

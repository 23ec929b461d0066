/*
 * Holds one CSS declaration block: typed per-property values grouped by area (font, color, text,
 * box, position and more), plus raw name/value pairs for properties outside the enum, and turns
 * the block back into CSS text. AppendValue and AppendUnknownValue store values and record each
 * property in m_alOrder, which keeps first-to-last order and moves a property that is set again to
 * the end. ToString walks that list and serialises each entry through GetValue(aProperty, ref
 * string), which builds shorthand text from longhand fields and formats single values through
 * AppendValueToString. A second declaration in m_pImportant, when present, supplies the text for
 * any property it holds a non-Null value for. Reset empties everything in place, and Clone copies
 * the stored groups and order into a new instance.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MivoVia
{
	/// <summary>
	/// Every longhand has exactly one storage slot, reached by matching cases in AppendValue and
	/// GetValue(eCSSProperty). A new property therefore needs a case in both switches, and also in
	/// GetValue(aProperty, ref string) if it should print in a special way.
	/// </summary>
	public class CSSDeclaration
	{
		/// <summary>
		/// Reset and Clone each touch all fifteen of these group fields, so a group added here
		/// needs a line in both methods as well.
		/// </summary>
		public CSSFont m_pFont;

		public CSSColor m_pColor;

		public CSSText m_pText;

		public CSSMargin m_pMargin;

		public CSSPosition m_pPosition;

		public CSSList m_pList;

		public CSSDisplay m_pDisplay;

		public CSSTable m_pTable;

		public CSSBreaks m_pBreaks;

		public CSSPage m_pPage;

		public CSSContent m_pContent;

		public CSSUserInterface m_pUserInterface;

		public CSSAural m_pAural;

		public CSSLine m_pLine;

		public CSSMisc m_pMisc;

		/// <summary>
		/// Raw name/value pairs stored through AppendUnknownValue, keyed by the negative id that
		/// method assigns and holding boxed UnknownPropertyEntry values; the same id sits in
		/// m_alOrder so ToString can emit each pair in its place among the known properties.
		/// </summary>
		public Hashtable m_unknownPropTable = new Hashtable(10);

		/// <summary>
		/// Optional second declaration whose non-Null values win over this one's.
		/// GetValue(aProperty, ref string) and GetValueIsImportant consult it, Reset resets it, and
		/// GetImportantValues hands it out; this class never assigns it.
		/// </summary>
		internal CSSDeclaration m_pImportant;

		/// <summary>
		/// Boxed int ids in the order properties were last set: eCSSProperty values for known
		/// properties and negative keys into m_unknownPropTable for unknown ones. Within this class
		/// each id appears at most once, because AddPropertyToOrder removes an existing copy before
		/// appending.
		/// </summary>
		internal ArrayList m_alOrder;

		public CSSDeclaration()
		{
			this.m_alOrder = new ArrayList();
			// The constructor writes into m_pColor and its back-color value without creating
			// either, which works only because CSSColor and CSSValue are value types held inline.
			// Starting with a Null unit means AppendValueToString writes nothing for background
			// color until a value is appended.
			this.m_pColor.m_vBackColor.Unit = eCSSUnit.Null;
		}

		/// <summary>
		/// Clears every group in place and resets the important declaration while keeping the
		/// reference to it. It then empties the order list and the unknown-property table, so
		/// afterwards Count() returns 0, ToString() returns an empty string, and unknown keys
		/// restart at -2.
		/// </summary>
		public void Reset()
		{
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
			if (this.m_pImportant != null)
			{
				this.m_pImportant.Reset();
			}
			this.m_pLine.Reset();
			this.m_pMisc.Reset();
			this.m_alOrder.Clear();
			this.m_unknownPropTable.Clear();
		}

		/// <summary>
		/// Stores aValue in the single field that backs aProperty, overwriting any earlier value,
		/// then records the property in m_alOrder unless the value's unit is Null. Ids without a
		/// case here, shorthands included, store nothing. A non-Null value still puts such an id
		/// into the order, and ToString later rebuilds it from the longhand fields.
		/// </summary>
		public void AppendValue(eCSSProperty aProperty, CSSValue aValue)
		{
			switch (aProperty)
			{
			case eCSSProperty.Font_family:
				this.m_pFont.m_vFamily = aValue;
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
			case eCSSProperty.Font_style:
				this.m_pFont.m_vStyle = aValue;
				break;
			case eCSSProperty.Font_variant:
				this.m_pFont.m_vVariant = aValue;
				break;
			case eCSSProperty.Font_weight:
				this.m_pFont.m_vWeight = aValue;
				break;
			case eCSSProperty.Ddo_font_vertical:
				this.m_pFont.m_vVerticalFont = aValue;
				break;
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
			// List-valued properties keep only the head node: clearing m_oNext drops any chain
			// left from an earlier set, so serialising Cursor afterwards prints just this one
			// value.
			case eCSSProperty.Cursor:
				this.m_pColor.m_vlCursor.m_vValue = aValue;
				this.m_pColor.m_vlCursor.m_oNext = null;
				break;
			case eCSSProperty.Opacity:
				this.m_pColor.m_vOpacity = aValue;
				break;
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
			// Each of the four shadow parts writes into the head shadow and cuts the chain, so
			// setting color and then x offset fills one single shadow rather than starting a
			// second.
			case eCSSProperty.Text_shadow_color:
				this.m_pText.m_pTextShadow.m_vColor = aValue;
				this.m_pText.m_pTextShadow.m_oNext = null;
				break;
			case eCSSProperty.Text_shadow_radius:
				this.m_pText.m_pTextShadow.m_vRadius = aValue;
				this.m_pText.m_pTextShadow.m_oNext = null;
				break;
			case eCSSProperty.Text_shadow_x:
				this.m_pText.m_pTextShadow.m_vXOffset = aValue;
				this.m_pText.m_pTextShadow.m_oNext = null;
				break;
			case eCSSProperty.Text_shadow_y:
				this.m_pText.m_pTextShadow.m_vYOffset = aValue;
				this.m_pText.m_pTextShadow.m_oNext = null;
				break;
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
			case eCSSProperty.List_style_type:
				this.m_pList.m_vType = aValue;
				break;
			case eCSSProperty.List_style_image:
				this.m_pList.m_vImage = aValue;
				break;
			case eCSSProperty.List_style_position:
				this.m_pList.m_vPosition = aValue;
				break;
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
			case eCSSProperty.Marks:
				this.m_pPage.m_vMarks = aValue;
				break;
			case eCSSProperty.Size_width:
				this.m_pPage.m_vSizeWidth = aValue;
				break;
			case eCSSProperty.Size_height:
				this.m_pPage.m_vSizeHeight = aValue;
				break;
			// Like Cursor, content is cut back to the head node holding only this value.
			case eCSSProperty.Content:
				this.m_pContent.m_vlContent.m_vValue = aValue;
				this.m_pContent.m_vlContent.m_oNext = null;
				break;
			// Only the counter name is set here; the head node's m_vValue and its m_oNext chain
			// are left as they were, unlike the list properties that truncate their chains.
			case eCSSProperty.Counter_increment:
				this.m_pContent.m_cdCounterIncrement.m_vCounter = aValue;
				break;
			case eCSSProperty.Counter_reset:
				this.m_pContent.m_cdCounterReset.m_vCounter = aValue;
				break;
			case eCSSProperty.Marker_offset:
				this.m_pContent.m_vMarkerOffset = aValue;
				break;
			// Open and close each truncate the quote chain to the head pair, and setting one side
			// leaves the other side of that pair unchanged.
			case eCSSProperty.Quotes_open:
				this.m_pContent.m_Quotes.m_vOpen = aValue;
				this.m_pContent.m_Quotes.m_oNext = null;
				break;
			case eCSSProperty.Quotes_close:
				this.m_pContent.m_Quotes.m_vClose = aValue;
				this.m_pContent.m_Quotes.m_oNext = null;
				break;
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
			case eCSSProperty.Ddo_can_grow:
				this.m_pMisc.m_vCanGrow = aValue;
				break;
			case eCSSProperty.Ddo_can_shrink:
				this.m_pMisc.m_vCanShrink = aValue;
				break;
			case eCSSProperty.Ddo_char_set:
				this.m_pMisc.m_vCharset = aValue;
				break;
			// Unknown and Count are not storable properties and throw ApplicationException with a
			// resource message, before anything is added to the order.
			case eCSSProperty.Unknown:
			case eCSSProperty.Count:
				throw new ApplicationException(GrapeCity.ActiveReports.Resources.CSSException1);
			}
			// A Null value has still overwritten the stored field above but is not added to the
			// order. An entry already in the order from an earlier set stays where it is, and
			// ToString then skips it when its text comes out empty.
			if (aValue.Unit != eCSSUnit.Null)
			{
				this.AddPropertyToOrder((int)aProperty);
			}
		}

		/// <summary>
		/// Drops ePropId from the emission order if it is present. The stored value is not cleared,
		/// so GetValue still returns it and a later AppendValue puts the id back at the end. For a
		/// negative id, the m_unknownPropTable entry also stays.
		/// </summary>
		internal void Remove(int ePropId)
		{
			int num = this.m_alOrder.IndexOf(ePropId);
			if (num != -1)
			{
				this.m_alOrder.RemoveAt(num);
			}
		}

		/// <summary>
		/// Moves ePropId to the end of m_alOrder, or adds it if absent. Example: with order [Color,
		/// Width], adding Color gives [Width, Color], so the last assignment decides where ToString
		/// writes the property. IndexOf compares boxed ints by value, so the int passed in matches
		/// the entry already stored.
		/// </summary>
		internal void AddPropertyToOrder(int ePropId)
		{
			int num;
			if (this.m_alOrder == null)
			{
				this.m_alOrder = new ArrayList();
			}
			num = this.m_alOrder.IndexOf(ePropId);
			if (-1 != num)
			{
				this.m_alOrder.RemoveAt(num);
			}
			this.m_alOrder.Add(ePropId);
		}

		/// <summary>
		/// Stores a property the enum does not cover as raw text, under the key -2 minus the
		/// current table size. The first entry gets -2, the second -3, and so on. Because the table
		/// only grows until Reset clears it, keys stay distinct and Hashtable.Add never meets a
		/// duplicate. The same name appended twice produces two separate entries, and both are
		/// written out.
		/// </summary>
		public void AppendUnknownValue(string sPropertyName, string sPropertyValue)
		{
			UnknownPropertyEntry entry = default(UnknownPropertyEntry);
			// Negative keys can never equal a known property id in m_alOrder, which is how
			// ToString tells the two kinds of entry apart.
			entry.iPropKey = -2 - this.m_unknownPropTable.Count;
			entry.sPropName = sPropertyName;
			entry.sPropValue = sPropertyValue;
			this.m_unknownPropTable.Add(entry.iPropKey, entry);
			this.AddPropertyToOrder(entry.iPropKey);
		}

		public void SetValueImportant(eCSSProperty aProperty)
		{
		}

		/// <summary>
		/// Returns the stored value for one longhand by value, so changing the result does not
		/// change this declaration. Shorthand ids throw CSSException2. Any id without a case, such
		/// as Unknown, Count or outline_radius, throws CSSException3. Callers that may pass
		/// shorthands must use the string overload instead.
		/// </summary>
		public CSSValue GetValue(eCSSProperty aProperty)
		{
			CSSValue result = new CSSValue(eCSSUnit.Null);
			switch (aProperty)
			{
			case eCSSProperty.Font_family:
				result = this.m_pFont.m_vFamily;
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
			case eCSSProperty.Font_style:
				result = this.m_pFont.m_vStyle;
				break;
			case eCSSProperty.Font_variant:
				result = this.m_pFont.m_vVariant;
				break;
			case eCSSProperty.Font_weight:
				result = this.m_pFont.m_vWeight;
				break;
			case eCSSProperty.Ddo_font_vertical:
				result = this.m_pFont.m_vVerticalFont;
				break;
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
			// Only the head node of the cursor list is returned; later values in the chain are
			// reached only through the string overload's walk.
			case eCSSProperty.Cursor:
				result = this.m_pColor.m_vlCursor.m_vValue;
				break;
			case eCSSProperty.Opacity:
				result = this.m_pColor.m_vOpacity;
				break;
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
			case eCSSProperty.List_style_type:
				result = this.m_pList.m_vType;
				break;
			case eCSSProperty.List_style_image:
				result = this.m_pList.m_vImage;
				break;
			case eCSSProperty.List_style_position:
				result = this.m_pList.m_vPosition;
				break;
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
			case eCSSProperty.Marks:
				result = this.m_pPage.m_vMarks;
				break;
			case eCSSProperty.Size_width:
				result = this.m_pPage.m_vSizeWidth;
				break;
			case eCSSProperty.Size_height:
				result = this.m_pPage.m_vSizeHeight;
				break;
			case eCSSProperty.Content:
				result = this.m_pContent.m_vlContent.m_vValue;
				break;
			case eCSSProperty.Counter_increment:
				result = this.m_pContent.m_cdCounterIncrement.m_vCounter;
				break;
			case eCSSProperty.Counter_reset:
				result = this.m_pContent.m_cdCounterReset.m_vCounter;
				break;
			case eCSSProperty.Marker_offset:
				result = this.m_pContent.m_vMarkerOffset;
				break;
			case eCSSProperty.Quotes_open:
				result = this.m_pContent.m_Quotes.m_vOpen;
				break;
			case eCSSProperty.Quotes_close:
				result = this.m_pContent.m_Quotes.m_vClose;
				break;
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
			case eCSSProperty.Ddo_can_grow:
				result = this.m_pMisc.m_vCanGrow;
				break;
			case eCSSProperty.Ddo_can_shrink:
				result = this.m_pMisc.m_vCanShrink;
				break;
			case eCSSProperty.Ddo_char_set:
				result = this.m_pMisc.m_vCharset;
				break;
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
			default:
				throw new ApplicationException(GrapeCity.ActiveReports.Resources.CSSException3);
			}
			return result;
		}

		/// <summary>
		/// Writes one value as CSS text into aResult and returns whether anything was written. A
		/// Null unit writes nothing and returns false, which callers use to decide whether a
		/// separating space follows. Formatting has two steps: the chain of branches writes the
		/// body (text, number or keyword), then the closing switch writes the unit suffix, the
		/// closing parenthesis of a function form, or the word for Auto, Inherit, None and Normal.
		/// </summary>
		private bool AppendValueToString(eCSSProperty aProperty, CSSValue aValue, ref StringBuilder aResult)
		{
			eCSSUnit unit;
			unit = aValue.Unit;
			if (unit == eCSSUnit.Null)
			{
				return false;
			}
			// Units from String to Counters hold text. URL, Attr, Counter and Counters open their
			// function name here and the switch below closes it, so a URL value a.png comes out as
			// url(a.png). Other units in this range write their text bare, without quotes.
			if (unit >= eCSSUnit.String && unit <= eCSSUnit.Counters)
			{
				switch (unit)
				{
				case eCSSUnit.URL:
					aResult.Append("url(");
					break;
				case eCSSUnit.Attr:
					aResult.Append("attr(");
					break;
				case eCSSUnit.Counter:
					aResult.Append("counter(");
					break;
				case eCSSUnit.Counters:
					aResult.Append("counters(");
					break;
				}
				string stringValue = aValue.GetStringValue();
				aResult.Append(stringValue);
			}
			else if (eCSSUnit.Integer == unit)
			{
				// Integers for Color and Background_color are written as a color name when
				// CssPropertyTables has one for that number, otherwise as the decimal number. All
				// other properties always get the decimal form.
				if (aProperty == eCSSProperty.Background_color || aProperty == eCSSProperty.Color)
				{
					string s = "";
					if (CssPropertyTables.GetColorName(aValue.GetIntValue(), ref s))
					{
						aResult.Append(s);
					}
					else
					{
						aResult.Append(aValue.GetIntValue().ToString());
					}
				}
				else
				{
					aResult.Append(aValue.GetIntValue().ToString());
				}
			}
			else if (eCSSUnit.Enumerated == unit)
			{
				// Text_decoration is a bit set over 1, 2, 4 and 8, and each set bit writes its own
				// keyword. Example: 5 writes the keyword for 1, clears that bit leaving 4, adds a
				// space, then writes the keyword for 4 and ends without a trailing space. A value
				// of 0 writes the keyword looked up for 0 instead.
				if (eCSSProperty.Text_decoration == aProperty)
				{
					int num;
					num = aValue.GetIntValue();
					if (num != 0)
					{
						for (int i = 1; i <= 8; i <<= 1)
						{
							if ((i & num) == i)
							{
								aResult.Append(CssPropertyTables.LookupPropertyValue(aProperty, i));
								num &= ~i;
								if (num != 0)
								{
									aResult.Append(' ');
								}
							}
						}
					}
					else
					{
						aResult.Append(CssPropertyTables.LookupPropertyValue(aProperty, 0));
					}
				}
				else
				{
					// Other enumerated values map straight to the keyword CssPropertyTables holds
					// for this property and number.
					string value = CssPropertyTables.LookupPropertyValue(aProperty, aValue.GetIntValue());
					aResult.Append(value);
				}
			}
			else if (aValue.IsColorUnit())
			{
				// Color units carry their own text form, which is written as is.
				aResult.Append(aValue.GetStringValue());
			}
			else if (eCSSUnit.Percent == unit)
			{
				// Percent values are stored as fractions: 0.25 is written as 25 and the switch
				// below adds %, giving 25%. InvariantCulture keeps a dot as the decimal separator
				// under any thread culture, so 0.125 becomes 12.5% and never 12,5%.
				aResult.Append((aValue.GetPercentValue() * 100f).ToString(CultureInfo.InvariantCulture));
			}
			else if (unit > eCSSUnit.Percent)
			{
				// Units past Percent are numeric. The number is written with InvariantCulture, and
				// the suffix from the switch below follows it directly with no space.
				aResult.Append(aValue.GetFloatValue().ToString(CultureInfo.InvariantCulture));
			}
			// This switch runs for every non-Null unit, after whichever body branch applied. Units
			// with no case here, such as String or Integer, get no suffix at all.
			switch (unit)
			{
			case eCSSUnit.Auto:
				aResult.Append("auto");
				break;
			case eCSSUnit.Inherit:
				aResult.Append("inherit");
				break;
			case eCSSUnit.None:
				aResult.Append("none");
				break;
			case eCSSUnit.Normal:
				aResult.Append("normal");
				break;
			case eCSSUnit.URL:
			case eCSSUnit.Attr:
			case eCSSUnit.Counter:
			case eCSSUnit.Counters:
				aResult.Append(')');
				break;
			case eCSSUnit.Percent:
				aResult.Append("%");
				break;
			case eCSSUnit.Inch:
				aResult.Append("in");
				break;
			case eCSSUnit.Foot:
				aResult.Append("ft");
				break;
			case eCSSUnit.Mile:
				aResult.Append("mi");
				break;
			case eCSSUnit.Millimeter:
				aResult.Append("mm");
				break;
			case eCSSUnit.Centimeter:
				aResult.Append("cm");
				break;
			case eCSSUnit.Meter:
				aResult.Append("m");
				break;
			case eCSSUnit.Kilometer:
				aResult.Append("km");
				break;
			case eCSSUnit.Point:
				aResult.Append("pt");
				break;
			case eCSSUnit.Pica:
				aResult.Append("pc");
				break;
			case eCSSUnit.Didot:
				aResult.Append("dt");
				break;
			case eCSSUnit.Cicero:
				aResult.Append("cc");
				break;
			case eCSSUnit.EM:
				aResult.Append("em");
				break;
			case eCSSUnit.EN:
				aResult.Append("en");
				break;
			case eCSSUnit.XHeight:
				aResult.Append("ex");
				break;
			case eCSSUnit.CapHeight:
				aResult.Append("cap");
				break;
			case eCSSUnit.Char:
				aResult.Append("ch");
				break;
			case eCSSUnit.Pixel:
				aResult.Append("px");
				break;
			case eCSSUnit.Degree:
				aResult.Append("deg");
				break;
			case eCSSUnit.Grad:
				aResult.Append("grad");
				break;
			case eCSSUnit.Radian:
				aResult.Append("rad");
				break;
			case eCSSUnit.Hertz:
				aResult.Append("Hz");
				break;
			case eCSSUnit.Kilohertz:
				aResult.Append("kHz");
				break;
			case eCSSUnit.Seconds:
				aResult.Append("s");
				break;
			case eCSSUnit.Milliseconds:
				aResult.Append("ms");
				break;
			}
			return true;
		}

		/// <summary>
		/// Looks the stored value up through GetValue(eCSSProperty) and formats it, so it inherits
		/// that method's exceptions for shorthand and unlisted ids; only longhand ids may be passed
		/// here.
		/// </summary>
		private bool AppendValueToString(eCSSProperty aProperty, ref StringBuilder aResult)
		{
			CSSValue value = this.GetValue(aProperty);
			return this.AppendValueToString(aProperty, value, ref aResult);
		}

		/// <summary>
		/// Builds the CSS text for aProperty into sValue. Shorthands are composed from their
		/// longhand fields, list properties are walked node by node, Font_size has its own
		/// formatting, and every other id is formatted alone from its stored value. A longhand
		/// holding a Null value yields an empty string, which ToString uses to leave that property
		/// out.
		/// </summary>
		public void GetValue(eCSSProperty aProperty, ref string sValue)
		{
			bool aIsImportant = false;
			this.GetValueIsImportant(aProperty, ref aIsImportant);
			// When the important declaration holds a value for this property, the whole text comes
			// from it, so a property set in both places is always written from the important side.
			if (aIsImportant)
			{
				this.m_pImportant.GetValue(aProperty, ref sValue);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder(20);
			switch (aProperty)
			{
			// Nothing is written unless a font size is set. Style, variant, weight and vertical
			// font each come first, followed by a space only when present, then the size. Example:
			// with only size and family set, the text is size, a space, then family. A line height
			// adds a slash and its value directly after the size, with no spaces.
			case eCSSProperty.Font:
				if (m_pFont.m_vSize.Unit != 0)
				{
					if (AppendValueToString(eCSSProperty.Font_style, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (AppendValueToString(eCSSProperty.Font_variant, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (AppendValueToString(eCSSProperty.Font_weight, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					if (AppendValueToString(eCSSProperty.Ddo_font_vertical, ref stringBuilder))
					{
						stringBuilder.Append(' ');
					}
					AppendValueToString(eCSSProperty.Font_size, ref stringBuilder);
					if (m_pText.m_vLineHeight.Unit != 0)
					{
						stringBuilder.Append('/');
						AppendValueToString(eCSSProperty.Line_height, ref stringBuilder);
					}
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Font_family, ref stringBuilder);
				}
				break;
			// Color, image, repeat and attachment are each followed by a space when present.
			// Position is added only when both x and y are set, so a background with only a color
			// ends in a trailing space.
			case eCSSProperty.Background:
				if (AppendValueToString(eCSSProperty.Background_color, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Background_image, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Background_repeat, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Background_attachment, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (m_pColor.m_vBackPositionX.Unit != 0 && m_pColor.m_vBackPositionY.Unit != 0)
				{
					AppendValueToString(eCSSProperty.Background_x_position, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Background_y_position, ref stringBuilder);
				}
				break;
			// The border shorthand is written from the top edge's width, style and color alone;
			// the right, bottom and left edges are not consulted.
			case eCSSProperty.Border:
				if (AppendValueToString(eCSSProperty.Border_top_width, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Border_top_style, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.Border_top_color, ref stringBuilder);
				break;
			// The y spacing is written only after an x spacing, so a y value on its own produces
			// an empty string.
			case eCSSProperty.Border_spacing:
				if (AppendValueToString(eCSSProperty.Border_x_spacing, ref stringBuilder))
				{
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_y_spacing, ref stringBuilder);
				}
				break;
			// Clip is written as rect(top right bottom left) only when HasRect finds all four
			// edges set; with any edge missing, the result is empty.
			case eCSSProperty.Clip:
				if (this.HasRect(this.m_pDisplay.m_rcClip))
				{
					stringBuilder.Append("rect(");
					AppendValueToString(eCSSProperty.Clip_top, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Clip_right, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Clip_bottom, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Clip_left, ref stringBuilder);
					stringBuilder.Append(')');
				}
				break;
			// Cue needs both parts set and writes the after value first, then the before value.
			case eCSSProperty.Cue:
				if (this.m_pAural.m_vCueAfter.Unit != 0 && this.m_pAural.m_vCueBefore.Unit != 0)
				{
					AppendValueToString(eCSSProperty.Cue_after, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Cue_before, ref stringBuilder);
				}
				break;
			// Walks the cursor chain from the head in m_pColor, writing each node's value with one
			// space between nodes. The head is visited even when Null, which adds no text. Each
			// m_oNext is cast back to CSSValueList, so the chain may hold only that type.
			case eCSSProperty.Cursor:
			{
				CSSValueList cSSValueList = this.m_pColor.m_vlCursor;
				bool flag = true;
				do
				{
					this.AppendValueToString(eCSSProperty.Cursor, cSSValueList.m_vValue, ref stringBuilder);
					if (cSSValueList.m_oNext == null)
					{
						flag = false;
					}
					else
					{
						cSSValueList = (CSSValueList)cSSValueList.m_oNext;
					}
					if (flag)
					{
						stringBuilder.Append(' ');
					}
				}
				while (flag);
				break;
			}
			// Type, position and image are written in that order, with a space after each of the
			// first two only when it was present.
			case eCSSProperty.List_style:
				if (AppendValueToString(eCSSProperty.List_style_type, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.List_style_position, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.List_style_image, ref stringBuilder);
				break;
			// Writes all four sides, top right bottom left, and only when every side is set. A
			// margin with just a top value therefore gives an empty string here, even though
			// Margin_top alone would print.
			case eCSSProperty.Margin:
				if (HasRect(m_pMargin.m_rcMargin))
				{
					AppendValueToString(eCSSProperty.Margin_top, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Margin_right, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Margin_bottom, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Margin_left, ref stringBuilder);
				}
				break;
			// Writes color, style, then width, with spaces only after parts that were present.
			case eCSSProperty.Outline:
				if (AppendValueToString(eCSSProperty.Outline_color, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Outline_style, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.Outline_width, ref stringBuilder);
				break;
			// Same four-side rule as Margin, read from the padding rectangle.
			case eCSSProperty.Padding:
				if (HasRect(m_pMargin.m_rcPadding))
				{
					AppendValueToString(eCSSProperty.Padding_top, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Padding_right, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Padding_bottom, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Padding_left, ref stringBuilder);
				}
				break;
			// Pause needs both parts and writes after, then before, like Cue.
			case eCSSProperty.Pause:
				if (this.m_pAural.m_vPauseAfter.Unit != 0 && this.m_pAural.m_vPauseBefore.Unit != 0)
				{
					AppendValueToString(eCSSProperty.Pause_after, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Pause_before, ref stringBuilder);
				}
				break;
			// Size needs both width and height set and writes them in that order.
			case eCSSProperty.Size:
				if (this.m_pPage.m_vSizeWidth.Unit != 0 && this.m_pPage.m_vSizeHeight.Unit != 0)
				{
					AppendValueToString(eCSSProperty.Size_width, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Size_height, ref stringBuilder);
				}
				break;
			// When the head's x offset is a length, the chain is walked only if the head has
			// color, radius and both offsets set. Each node then writes color, x, y and radius,
			// each followed by a space, so the text ends in a space. When the x offset is not a
			// length, that single value is written alone.
			case eCSSProperty.Text_shadow:
				if (m_pText.m_pTextShadow.m_vXOffset.IsLengthUnit())
				{
					CSSShadow cSSShadow = this.m_pText.m_pTextShadow;
					cSSShadow.m_vYOffset = this.m_pText.m_pTextShadow.m_vYOffset;
					CSSShadow cSSShadow2 = cSSShadow;
					if (cSSShadow2.m_vColor.Unit != 0 && cSSShadow2.m_vRadius.Unit != 0 && cSSShadow2.m_vXOffset.Unit != 0 && cSSShadow2.m_vYOffset.Unit != 0)
					{
						bool flag = true;
						while (flag)
						{
							if (AppendValueToString(eCSSProperty.Text_shadow_color, cSSShadow2.m_vColor, ref stringBuilder))
							{
								stringBuilder.Append(' ');
							}
							if (AppendValueToString(eCSSProperty.Text_shadow_x, cSSShadow2.m_vXOffset, ref stringBuilder))
							{
								stringBuilder.Append(' ');
								AppendValueToString(eCSSProperty.Text_shadow_y, cSSShadow2.m_vYOffset, ref stringBuilder);
								stringBuilder.Append(' ');
							}
							if (AppendValueToString(eCSSProperty.Text_shadow_radius, cSSShadow2.m_vRadius, ref stringBuilder))
							{
								stringBuilder.Append(' ');
							}
							if (cSSShadow2.m_oNext == null)
							{
								flag = false;
							}
							else
							{
								cSSShadow2 = (CSSShadow)cSSShadow2.m_oNext;
							}
						}
					}
				}
				else
				{
					AppendValueToString(eCSSProperty.Text_shadow_x, ref stringBuilder);
				}
				break;
			// Written only when both axes are set, the same rule the Background shorthand uses for
			// its position pair.
			case eCSSProperty.Background_position:
				if (m_pColor.m_vBackPositionX.Unit != 0 && m_pColor.m_vBackPositionY.Unit != 0)
				{
					AppendValueToString(eCSSProperty.Background_x_position, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Background_y_position, ref stringBuilder);
				}
				break;
			// Each single-edge shorthand writes that edge's width, style and color, adding a space
			// only after parts that were present.
			case eCSSProperty.Border_top:
				if (AppendValueToString(eCSSProperty.Border_top_width, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Border_top_style, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.Border_top_color, ref stringBuilder);
				break;
			case eCSSProperty.Border_right:
				if (AppendValueToString(eCSSProperty.Border_right_width, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Border_right_style, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.Border_right_color, ref stringBuilder);
				break;
			case eCSSProperty.Border_bottom:
				if (AppendValueToString(eCSSProperty.Border_bottom_width, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Border_bottom_style, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.Border_bottom_color, ref stringBuilder);
				break;
			case eCSSProperty.Border_left:
				if (AppendValueToString(eCSSProperty.Border_left_width, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				if (AppendValueToString(eCSSProperty.Border_left_style, ref stringBuilder))
				{
					stringBuilder.Append(' ');
				}
				AppendValueToString(eCSSProperty.Border_left_color, ref stringBuilder);
				break;
			// Four-edge forms need every edge set, as checked by HasRect, and write the edges top,
			// right, bottom, left.
			case eCSSProperty.Border_color:
				if (HasRect(m_pMargin.m_rcBorderColor))
				{
					AppendValueToString(eCSSProperty.Border_top_color, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_right_color, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_bottom_color, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_left_color, ref stringBuilder);
				}
				break;
			case eCSSProperty.Border_style:
				if (HasRect(m_pMargin.m_rcBorderStyle))
				{
					AppendValueToString(eCSSProperty.Border_top_style, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_right_style, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_bottom_style, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_left_style, ref stringBuilder);
				}
				break;
			// The rectangle's top, right, bottom and left slots hold the top-left, top-right,
			// bottom-right and bottom-left corners, matching how AppendValue stored them.
			case eCSSProperty.border_radius:
				if (HasRect(m_pMargin.m_rcBorderRadius))
				{
					AppendValueToString(eCSSProperty.border_radius_topLeft, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.border_radius_topRight, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.border_radius_bottomRight, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.border_radius_bottomLeft, ref stringBuilder);
				}
				break;
			case eCSSProperty.outline_radius:
				if (HasRect(m_pMargin.m_rcOutlineRadius))
				{
					AppendValueToString(eCSSProperty.outline_radius_topLeft, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.outline_radius_topRight, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.outline_radius_bottomRight, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.outline_radius_bottomLeft, ref stringBuilder);
				}
				break;
			case eCSSProperty.Border_width:
				if (HasRect(m_pMargin.m_rcBorderWidth))
				{
					AppendValueToString(eCSSProperty.Border_top_width, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_right_width, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_bottom_width, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Border_left_width, ref stringBuilder);
				}
				break;
			// Content is written node by node with single spaces, the same walk as Cursor over
			// m_pContent.m_vlContent.
			case eCSSProperty.Content:
			{
				CSSValueList cSSValueList = m_pContent.m_vlContent;
				bool flag = true;
				do
				{
					this.AppendValueToString(eCSSProperty.Content, cSSValueList.m_vValue, ref stringBuilder);
					if (cSSValueList.m_oNext == null)
					{
						flag = false;
					}
					else
					{
						cSSValueList = (CSSValueList)cSSValueList.m_oNext;
					}
					if (flag)
					{
						stringBuilder.Append(' ');
					}
				}
				while (flag);
				break;
			}
			// Each counter node writes its name, then a space and its value only when the name was
			// written and the value is set; nodes are separated by spaces. Example: a head named
			// section with integer value 2, followed by a node named item with no value, gives
			// section 2 item.
			case eCSSProperty.Counter_increment:
			{
				CSSCounterData cSSCounterData = m_pContent.m_cdCounterIncrement;
				cSSCounterData.m_vValue = m_pContent.m_cdCounterIncrement.m_vValue;
				bool flag = true;
				do
				{
					if (this.AppendValueToString(eCSSProperty.Counter_increment, cSSCounterData.m_vCounter, ref stringBuilder) && cSSCounterData.m_vValue.Unit != 0)
					{
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Counter_increment, cSSCounterData.m_vValue, ref stringBuilder);
					}
					if (cSSCounterData.m_oNext == null)
					{
						flag = false;
					}
					else
					{
						cSSCounterData = (CSSCounterData)cSSCounterData.m_oNext;
					}
					if (flag)
					{
						stringBuilder.Append(' ');
					}
				}
				while (flag);
				break;
			}
			// Same layout as Counter_increment, read from the reset chain.
			case eCSSProperty.Counter_reset:
			{
				CSSCounterData cSSCounterData = m_pContent.m_cdCounterReset;
				cSSCounterData.m_vValue = m_pContent.m_cdCounterReset.m_vValue;
				bool flag = true;
				do
				{
					if (this.AppendValueToString(eCSSProperty.Counter_reset, cSSCounterData.m_vCounter, ref stringBuilder) && cSSCounterData.m_vValue.Unit != 0)
					{
						stringBuilder.Append(' ');
						this.AppendValueToString(eCSSProperty.Counter_reset, cSSCounterData.m_vValue, ref stringBuilder);
					}
					if (cSSCounterData.m_oNext == null)
					{
						flag = false;
					}
					else
					{
						cSSCounterData = (CSSCounterData)cSSCounterData.m_oNext;
					}
					if (flag)
					{
						stringBuilder.Append(' ');
					}
				}
				while (flag);
				break;
			}
			// The flags are written only after a set main value, separated by a space.
			case eCSSProperty.Play_during:
				if (this.m_pAural.m_vPlayDuring.Unit != 0)
				{
					AppendValueToString(eCSSProperty.Play_during, ref stringBuilder);
					if (this.m_pAural.m_vPlayDuringFlags.Unit != 0)
					{
						stringBuilder.Append(' ');
						AppendValueToString(eCSSProperty.Play_during_flags, ref stringBuilder);
					}
				}
				break;
			// Each pair writes open, a space, then close, even when either side is Null, so an
			// unset quotes property yields a single space rather than an empty string. Pairs are
			// separated by one more space.
			case eCSSProperty.Quotes:
			{
				CSSQuotes cSSQuotes = m_pContent.m_Quotes;
				bool flag = true;
				do
				{
					AppendValueToString(eCSSProperty.Quotes_open, cSSQuotes.m_vOpen, ref stringBuilder);
					stringBuilder.Append(' ');
					AppendValueToString(eCSSProperty.Quotes_close, cSSQuotes.m_vClose, ref stringBuilder);
					if (cSSQuotes.m_oNext == null)
					{
						flag = false;
					}
					else
					{
						cSSQuotes = (CSSQuotes)cSSQuotes.m_oNext;
					}
					if (flag)
					{
						stringBuilder.Append(' ');
					}
				}
				while (flag);
				break;
			}
			// Key equivalents are walked from the head like Cursor, one space between nodes.
			case eCSSProperty.Key_equivalent:
			{
				CSSValueList cSSValueList = m_pUserInterface.m_vlKeyEquivalent;
				bool flag = true;
				do
				{
					AppendValueToString(eCSSProperty.Key_equivalent, cSSValueList.m_vValue, ref stringBuilder);
					if (cSSValueList.m_oNext == null)
					{
						flag = false;
					}
					else
					{
						cSSValueList = (CSSValueList)cSSValueList.m_oNext;
					}
					if (flag)
					{
						stringBuilder.Append(' ');
					}
				}
				while (flag);
				break;
			}
			// Font_size has its own formatter that knows only EM, Enumerated, Pixel, XHeight,
			// Inch, Centimeter, Millimeter, Point and Percent; any other unit, Null included,
			// leaves the result empty. The number is the percent times 100 for Percent and the
			// float value otherwise, so a stored percent of 0.5 is written 50%.
			case eCSSProperty.Font_size:
			{
				string text = (m_pFont.m_vSize.Unit != eCSSUnit.Percent) ? this.m_pFont.m_vSize.GetFloatValue().ToString(CultureInfo.InvariantCulture) : (this.m_pFont.m_vSize.GetPercentValue() * 100f).ToString(CultureInfo.InvariantCulture);
				switch (this.m_pFont.m_vSize.Unit)
				{
				case eCSSUnit.EM:
					stringBuilder.Append(text);
					stringBuilder.Append("em");
					break;
				// Enumerated sizes 0 to 8 map to the keywords from xx-small through xx-large, then
				// larger and smaller. Any other number writes nothing.
				case eCSSUnit.Enumerated:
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
				case eCSSUnit.Pixel:
					stringBuilder.Append(text);
					stringBuilder.Append("px");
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
			// Every remaining id is formatted alone from its stored value; Unknown and Count reach
			// GetValue(eCSSProperty) here and throw.
			default:
				this.AppendValueToString(aProperty, ref stringBuilder);
				break;
			}
			sValue = stringBuilder.ToString();
		}

		/// <summary>
		/// Hands out the important declaration itself, not a copy, or null when there is none, so
		/// changes made through pResult affect this declaration's output.
		/// </summary>
		public void GetImportantValues(ref CSSDeclaration pResult)
		{
			if (this.m_pImportant != null)
			{
				pResult = this.m_pImportant;
				return;
			}
			pResult = null;
		}

		/// <summary>
		/// Sets bImportant to true only when an important declaration exists and holds a non-Null
		/// value for aProperty. The lookup uses GetValue(eCSSProperty), so its exceptions for
		/// shorthand and unlisted ids apply whenever m_pImportant is set.
		/// </summary>
		public void GetValueIsImportant(eCSSProperty aProperty, ref bool bImportant)
		{
			if (this.m_pImportant == null)
			{
				bImportant = false;
			}
			else if (this.m_pImportant.GetValue(aProperty).Unit == eCSSUnit.Null)
			{
				bImportant = false;
			}
			else
			{
				bImportant = true;
			}
		}

		/// <summary>
		/// Resolves the property name through CssPropertyTables.LookupProperty and then answers as
		/// the enum overload does.
		/// </summary>
		public void GetValueIsImportant(string aProperty, ref bool aIsImportant)
		{
			eCSSProperty aProperty2 = CssPropertyTables.LookupProperty(aProperty);
			this.GetValueIsImportant(aProperty2, ref aIsImportant);
		}

		/// <summary>
		/// Number of entries in the emission order, unknown properties included; returns 0 when the
		/// list is null.
		/// </summary>
		public int Count()
		{
			if (this.m_alOrder != null)
			{
				return this.m_alOrder.Count;
			}
			return 0;
		}

		/// <summary>
		/// Returns the id at position nIndex in m_alOrder, so index 0 is the earliest surviving
		/// assignment. Entries made by AppendUnknownValue come back as negative values that key
		/// m_unknownPropTable rather than naming a known property. An index outside 0 to Count()-1
		/// throws from the ArrayList indexer.
		/// </summary>
		public eCSSProperty GetProperty(int nIndex)
		{
			return (eCSSProperty)this.m_alOrder[nIndex];
		}

		/// <summary>
		/// Writes the declaration as name: value pairs in m_alOrder order, joined with a semicolon
		/// and a space. Negative ids print the raw name and value kept by AppendUnknownValue. Other
		/// ids print the name from CssPropertyTables.GetStringValue with the text from
		/// GetValue(aProperty, ref string), and are left out when that text is empty. Example:
		/// order [Color, -2] gives the color pair, then the unknown pair, with no trailing
		/// semicolon.
		/// </summary>
		public override string ToString()
		{
			if (this.m_alOrder == null)
			{
				return string.Empty;
			}
			int count = this.m_alOrder.Count;
			List<string> list = new List<string>(count);
			for (int i = 0; i < count; i++)
			{
				int num = (int)this.m_alOrder[i];
				if (num < 0)
				{
					// A negative id whose key is not in the table makes the Hashtable indexer
					// return null, and the unboxing cast then throws.
					UnknownPropertyEntry entry = (UnknownPropertyEntry)this.m_unknownPropTable[num];
					list.Add(entry.sPropName + ": " + entry.sPropValue);
					continue;
				}
				eCSSProperty eCSSProperty = (eCSSProperty)num;
				if (-1 < num)
				{
					string aValue = "";
					GetValue(eCSSProperty, ref aValue);
					if (aValue != "")
					{
						GetValue(eCSSProperty, ref aValue);
						list.Add(CssPropertyTables.GetStringValue(eCSSProperty) + ": " + aValue);
					}
				}
			}
			return string.Join("; ", list.ToArray());
		}

		/// <summary>
		/// Creates a fresh declaration and gives it its own copy of every group through their copy
		/// constructors, a copy of the order list and a shallow copy of the unknown table. The
		/// important declaration is not carried over, so the clone's m_pImportant is null and its
		/// text never comes from important values.
		/// </summary>
		public void Clone(ref CSSDeclaration pClone)
		{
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
			// Order entries are boxed ints, so the shallow ArrayList.Clone gives a list the clone
			// can reorder or extend without affecting the source.
			pClone.m_alOrder = (this.m_alOrder != null) ? (ArrayList)this.m_alOrder.Clone() : null;
			pClone.m_unknownPropTable = (Hashtable)this.m_unknownPropTable.Clone();
		}

		/// <summary>
		/// Returns true only when all four sides have a non-zero unit; the four-value shorthands
		/// use it so they never write a partial list of sides.
		/// </summary>
		private bool HasRect(CSSRect theMember)
		{
			return theMember.m_vTop.Unit != 0 && theMember.m_vRight.Unit != 0 && theMember.m_vBottom.Unit != 0 && theMember.m_vLeft.Unit != 0;
		}
	}
}

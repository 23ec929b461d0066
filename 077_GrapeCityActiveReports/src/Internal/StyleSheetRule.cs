/*
 * Holds one CSS style rule as a list of per-property modifiers, reads and writes them through
 * typed properties, and converts them to and from CSS text, plus a static helper that converts
 * between length units and twips. Each getter reads this rule's own modifier first, then asks the
 * parent rule, then returns a fixed default, so parent rules supply inherited values. Setters
 * record a modifier and clear the cached CSS text, and setters that change the font also mark the
 * cached Font as stale. CSSText serializes the modifiers through a CSSDeclaration, or clears and
 * repopulates them from parsed text. The Font getter lazily rebuilds its Font object from the
 * resolved family, size, style, weight and charset.
 */
using System;
using System.Drawing;
using System.Collections;

using MivoVia;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Collections.Generic;

using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;
using DrawingFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Internal
{
	#region CssStyleRule
	/// <summary>
	/// A rule is meant to be attached to a StyleSheet before ClassName is set, because the
	/// ClassName setter dereferences the parent style sheet without a null check.
	/// </summary>
	internal class CssStyleRule : IStyleSheetRule
	{
		// cached data
		private string _cachedCssValue = null;

		/// <summary>
		/// Invalidates the cached css text of this IStyleSheetRule.
		/// </summary>
		private void ResetCachedData()
		{
			_cachedCssValue = null;
		}

		/// <summary>
		/// The list starts with 171 null slots and is indexed by the integer value of eCSSProperty.
		/// It never grows, so any property stored here must cast to an index below that count. A
		/// null slot means "not set here", which is what lets getters fall back to the parent rule.
		/// </summary>
		private readonly List<StyleModifier> m_modifiersTable = new List<StyleModifier>(new StyleModifier[171]);
		private MivoVia.IStyleSheetRule m_parentStyle;
		private MivoVia.StyleSheet m_parentStyleSheet;
		private MivoVia.CSSDeclaration m_declaration;
		/// <summary>
		/// Starts true so that the first Font read builds the font. Setters of font-related
		/// properties set it again; the colour, alignment and shrink setters do not.
		/// </summary>
		private bool	m_isFontDirty = true;
		private Font m_font;
		/// <summary>
		/// Records the unit of the last Font assigned to the setter. The rebuilt font takes its
		/// unit from FontUnit instead.
		/// </summary>
		private GraphicsUnit _fontUnit = GraphicsUnit.Point;

		public CssStyleRule()
		{
			ResetCachedData();
		}

		#region IStyleSheetRule Members

		/// <summary>
		/// The parent lookup uses ClassName, which is read from the current parent or is "Normal".
		/// On a fresh rule, this makes the rule that the sheet returns for "Normal" the parent. A
		/// null styleSheet throws here.
		/// </summary>
		public void SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
			m_parentStyleSheet = styleSheet; 
			m_parentStyle = styleSheet.GetRuleByClassName(ClassName);
			m_isFontDirty = true;
			ResetCachedData();
		}

		// clear the modifier at property, and then set it to a new color and text
		private void AddModifier(MivoVia.eCSSProperty property, Color color, string text)
		{
			// Used for colours. The text keeps the original CSS spelling so that CSSText can write
			// it back unchanged.
			StyleModifier _eleSetting = new StyleModifier();
			_eleSetting.m_color = color;
			_eleSetting.m_string = text;
			m_modifiersTable[(int)property] = _eleSetting;
			ResetCachedData();
		}

		/// <summary>
		/// Used for every enum-valued property, which is stored as its integer value and cast back
		/// in the getter.
		/// </summary>
		private void AddModifier(MivoVia.eCSSProperty property, int value)
		{
			StyleModifier _eleSetting = new StyleModifier();
			_eleSetting.IntValue = value;
			m_modifiersTable[(int)property] = _eleSetting;
			ResetCachedData();
		}

		/// <summary>
		/// Used only for font size. The size and its CSS unit are stored together, so FontUnit
		/// reads the unit from the same slot.
		/// </summary>
		private void AddModifier(MivoVia.eCSSProperty property, float size, MivoVia.eCSSUnit unit)
		{
			StyleModifier _eleSetting = new StyleModifier();
			_eleSetting.m_float = size;
			_eleSetting.m_unit = unit;
			m_modifiersTable[(int)property] = _eleSetting;
			ResetCachedData();
		}

		/// <summary>
		/// A null or empty string stores null in the slot, which removes the value so that the
		/// getter falls back to the parent rule.
		/// </summary>
		private void AddModifier(MivoVia.eCSSProperty property, string text)
		{
			StyleModifier _eleSetting	= null;
			if (!String.IsNullOrEmpty(text))
				_eleSetting = new StyleModifier(text);
			m_modifiersTable[(int)property] = _eleSetting;
			ResetCachedData();
		}

		/// <summary>
		/// Rebuilds the font only when a font-related property changed or no font exists yet, so
		/// repeated reads return the same instance.
		/// </summary>
		public Font Font 
		{ 
			get 
			{ 
				if (m_isFontDirty || m_font==null)
					rebuildFontObject();
				return m_font; 
			} 
			set 
			{ 
				// Rejects the Display and Document units and an unset (zero) unit with a localized
				// message before anything is changed.
				if (value.Unit == GraphicsUnit.Display || value.Unit == GraphicsUnit.Document || value.Unit == 0)
					throw new NotSupportedException(
						String.Format(Resources.CSSException_InvalidFontUnits, 
										value.Unit));

				// The current font must be up to date because SetFontDelta receives it together
				// with the new value.
				if (m_font == null || m_isFontDirty)
					rebuildFontObject();

				_fontUnit = value.Unit;

				CssValueConverter.SetFontDelta(this, m_font, value);
			} 
		}

		/// <summary>
		/// Each enum getter below follows the same three-step lookup. For example, if this rule has
		/// no White_space slot and its parent has Pre, the result is Pre. With no slot and no
		/// parent, the result is the default shown last.
		/// </summary>
		public MivoVia.ddShrinkToFitTypes ShrinkToFit 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Text_shrink_to_fit];
				if (_ele != null)
					return (ddShrinkToFitTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.ShrinkToFit;
				// A rule with no parent and no own setting gets None here. Most of the other enum
				// properties default to Inherit.
				return ddShrinkToFitTypes.None;  // default
			} 
			set 
			{ 
				AddModifier(MivoVia.eCSSProperty.Text_shrink_to_fit, (int)value); 
			} 
		}


		public MivoVia.ddWhiteSpaceTypes WhiteSpace 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.White_space];
				if (_ele != null)
					return (ddWhiteSpaceTypes) _ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.WhiteSpace;
				return ddWhiteSpaceTypes.Inherit;
			} 
			set 
			{ 
				AddModifier(MivoVia.eCSSProperty.White_space, (int)value); 
			} 
		}


		public MivoVia.ddWrapModeTypes WrapMode 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Text_wrap_mode];
				if (_ele != null)
					return (ddWrapModeTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.WrapMode;
				return ddWrapModeTypes.Inherit;
			} 
			set 
			{ 
				AddModifier(MivoVia.eCSSProperty.Text_wrap_mode, (int)value); 
			} 
		}

		public MivoVia.ddKinsokuTypes Kinsoku
		{
			get
			{
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Text_enable_kinsoku];
				if (_ele != null)
					return (ddKinsokuTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.Kinsoku;
				return ddKinsokuTypes.Auto;
			}
			set
			{
				AddModifier(MivoVia.eCSSProperty.Text_enable_kinsoku, (int)value);
			}
		}

		public MivoVia.ddVerticalAlignTypes VerticalAlign 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Vertical_align];
				if (_ele != null)
					return (ddVerticalAlignTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.VerticalAlign;
				return ddVerticalAlignTypes.Inherit;
			} 
			set 
			{ 
				AddModifier(MivoVia.eCSSProperty.Vertical_align, (int)value); 
			} 
		}

		public MivoVia.ddTextDecorationTypes TextDecoration 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Text_decoration];
				if (_ele != null)
					return (ddTextDecorationTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.TextDecoration;
				return ddTextDecorationTypes.Inherit;
			} 
			set 
			{ 
				// Text decoration affects the font because underline and strike-through become
				// font style flags in rebuildFontObject.
				m_isFontDirty = true;
				AddModifier(MivoVia.eCSSProperty.Text_decoration, (int)value); 
			} 
		}

		public MivoVia.ddTextAlignTypes TextAlign 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Text_align];
				if (_ele != null)
					return (ddTextAlignTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.TextAlign;
				return ddTextAlignTypes.Inherit;
			} 
			set 
			{ 
				AddModifier(MivoVia.eCSSProperty.Text_align, (int)value); 
			} 
		}

		public MivoVia.ddTextJustifyTypes TextJustify
		{
			get
			{
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Text_justify];
				if (_ele != null)
					return (ddTextJustifyTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.TextJustify;
				return ddTextJustifyTypes.Auto;
			}
			set
			{
				AddModifier(MivoVia.eCSSProperty.Text_justify, (int)value);
			}
		}

		/// <summary>
		/// The default is black when neither this rule nor any parent sets a colour.
		/// </summary>
		public Color ForeColor 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Color];
				if (_ele != null)
					return _ele.m_color;
				else if (m_parentStyle != null)
					return m_parentStyle.ForeColor;
				return Color.Black;
			} 
			set 
			{ 
				// Assigning Color.Empty clears the slot and also removes the property from an
				// existing declaration, so the colour is inherited again.
				if (Color.Empty == value)
				{
					this.m_modifiersTable[(int)eCSSProperty.Color] = null; // remove this particular modifier
					if (this.m_declaration != null)
						this.m_declaration.Remove(eCSSProperty.Color);
					ResetCachedData();
				}
				else
				{
					string sValue = "";

					// The HotTrack system colour keeps a named token. Every other colour is stored
					// with its HTML form as text.
					if (value == SystemColors.HotTrack)
						sValue = "Hottrack";

					if (sValue != "Hottrack")
						sValue = value.ToHtml();

					AddModifier(MivoVia.eCSSProperty.Color, value, sValue);
				}
			} 
		}

		public MivoVia.ddFontWeightTypes FontWeight 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Font_weight];
				if (_ele != null)
					return (ddFontWeightTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.FontWeight;
				return ddFontWeightTypes.Inherit; 
			} 
			set 
			{ 
				m_isFontDirty = true;
				AddModifier(MivoVia.eCSSProperty.Font_weight, (int)value); 
			} 
		}

		public MivoVia.ddFontStyleTypes FontStyle 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Font_style];
				if (_ele != null)
					return (ddFontStyleTypes)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.FontStyle;
				return ddFontStyleTypes.Inherit;
			} 
			set 
			{ 
				m_isFontDirty = true;
				AddModifier(MivoVia.eCSSProperty.Font_style, (int)value); 
			} 
		}

		public float FontSize 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Font_size];
				if (_ele != null)
					return _ele.m_float;
				else if (m_parentStyle != null)
					return m_parentStyle.FontSize;
				// The final default comes from a resource string parsed with the invariant
				// culture, so it does not depend on the current culture's decimal separator.
				return float.Parse(GrapeCity.ActiveReports.AR.CSS.CSSResources.Default_FontSize, System.Globalization.CultureInfo.InvariantCulture);
			} 
			set 
			{ 
				// The unit is taken from the current FontUnit, which may be inherited, so the new
				// size keeps whichever unit is in effect.
				m_isFontDirty = true;
				AddModifier(MivoVia.eCSSProperty.Font_size, value, CssValueConverter.GetCssUnit(FontUnit)); 
			} 
		}

		/// <summary>
		/// Size and unit share the Font_size slot, so a rule that sets only a size still reports
		/// its own unit, and a rule with neither defers both to its parent.
		/// </summary>
		public GraphicsUnit FontUnit
		{
			get
			{
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Font_size];
				if (_ele != null)
					return CssValueConverter.GetGraphicsUnit(_ele.m_unit);
				else if (m_parentStyle != null)
					return m_parentStyle.FontUnit;
				return GraphicsUnit.Point;
			}
			set
			{
				// Rewrites the Font_size slot using the current FontSize, which may come from a
				// parent. This pins that inherited size into this rule along with the new unit.
				m_isFontDirty = true;
				//The value will get converted to CSSUnit
				AddModifier(MivoVia.eCSSProperty.Font_size, FontSize, CssValueConverter.GetCssUnit(value));
			}
		}

		public string FontFamily 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Font_family];
				if (_ele != null)
					return _ele.m_string;
				else if (m_parentStyle != null)
					return m_parentStyle.FontFamily;
				// An empty family is replaced with a hard-coded family name when the font is
				// built.
				return string.Empty;  // default font family
			} 
			set 
			{ 
				m_isFontDirty = true; 
				AddModifier(MivoVia.eCSSProperty.Font_family, value); 
			} 
		}

		/// <summary>
		/// The getter checks for a missing parent first but is otherwise the same lookup. The value
		/// is kept as text and parsed into a byte only when the font is built.
		/// </summary>
		public string DdCharset 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Ddo_char_set];
				if (_ele != null) 
					return _ele.m_string;
				else if (m_parentStyle == null)
					return string.Empty;
				return m_parentStyle.DdCharset;
			} 
			set 
			{ 
				m_isFontDirty = true;
				AddModifier(MivoVia.eCSSProperty.Ddo_char_set, value); 
			} 
		}

		public MivoVia.ddVerticalFontStyles DdVerticalFont 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Ddo_font_vertical];
				if (_ele != null)
					return (ddVerticalFontStyles)_ele.IntValue;
				else if (m_parentStyle != null)
					return m_parentStyle.DdVerticalFont;
				return ddVerticalFontStyles.Inherit;
			} 
			set 
			{ 
				m_isFontDirty = true; 
				AddModifier(MivoVia.eCSSProperty.Ddo_font_vertical, (int)value); 
			} 
		}

		public MivoVia.CSSDeclaration Declaration 
		{ 
			get 
			{ 
				return m_declaration;
			} 
		}

		/// <summary>
		/// The getter returns the parent rule's class name, not a name stored on this rule, so
		/// "Normal" means that no parent is attached.
		/// </summary>
		public string ClassName 
		{ 
			get 
			{ 
				if (m_parentStyle != null)
					return m_parentStyle.ClassName;
				return "Normal";
			} 
			set 
			{ 
				// An empty name, or a name the sheet does not know, makes the "Normal" rule the
				// parent.
				if (string.Empty == value)
					this.m_parentStyle = this.m_parentStyleSheet.
						GetRuleByClassName("Normal");
				else 
				{
					this.m_parentStyle = this.m_parentStyleSheet.GetRuleByClassName(value);
					if (this.m_parentStyle == null)
						this.m_parentStyle = this.m_parentStyleSheet.
							GetRuleByClassName("Normal");
				}
				ResetCachedData();
				m_isFontDirty = true;
			} 
		}

		/// <summary>
		/// The default is Transparent when nothing in the chain sets a background.
		/// </summary>
		public Color BackColor 
		{ 
			get 
			{ 
				StyleModifier _ele = m_modifiersTable[(int)eCSSProperty.Background_color];
				if (_ele != null)
					return _ele.m_color;
				else if (m_parentStyle != null)
					return m_parentStyle.BackColor;
				return Color.Transparent;
			} 
			set 
			{ 
				// Transparent is treated like Empty and clears the slot, so assigning Transparent
				// shows the parent's background colour rather than storing transparency on this
				// rule.
				if (Color.Empty == value || Color.Transparent == value)
				{
					if (this.m_declaration!=null)
						this.m_declaration.Remove(eCSSProperty.Background_color);
					this.m_modifiersTable[(int)eCSSProperty.Background_color] = 
						null;  // to remove this modifier
					ResetCachedData();
				}
				else 
				{
					string sValue = "";

					if (value == SystemColors.HotTrack)
						sValue = "Hottrack";

					if (sValue != "Hottrack")
						sValue = value.ToHtml();

					AddModifier(MivoVia.eCSSProperty.Background_color, value, sValue); 
				}
			} 
		}


		/// <summary>
		/// Replacing the parent changes every inherited value, so the cached text is cleared. The
		/// font flag is left as it is.
		/// </summary>
		public MivoVia.IStyleSheetRule ParentStyleSheetRule 
		{ 
			get 
			{ 
				return m_parentStyle;
			} 
			set 
			{ 
				m_parentStyle = value;
				ResetCachedData(); 
			} 
		}

		/// <summary>
		/// The result is cached until a modifier, the parent, the style sheet or the class name
		/// changes.
		/// </summary>
		public string CSSText 
		{ 
			get 
			{ 
				if (null != _cachedCssValue)
					return _cachedCssValue;

				// The declaration is created lazily and kept for reuse. The Color and BackColor
				// setters also remove entries from it.
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
					m_declaration.Reset();
				}

				// Only non-null slots are written, so inherited values never appear in this rule's
				// text. Slots whose property has no case below are skipped.
				for (int i = 0; i < m_modifiersTable.Count; i++)
				{
					var _prop = (MivoVia.eCSSProperty)i;
					StyleModifier _ele = m_modifiersTable[i];
					if (_ele == null)
						continue;
					switch (_prop)
					{
						case eCSSProperty.Background_color:
							m_declaration.AppendValue(_prop, 
								new CSSValue(eCSSUnit.Color_Hex, _ele.m_color, _ele.m_string));
							break;
						case eCSSProperty.Font_family:
							m_declaration.AppendValue(_prop, 
								new CSSValue(_ele.m_string, eCSSUnit.String));
							break;
						case eCSSProperty.Font_size:
							m_declaration.AppendValue(_prop, 
								new CSSValue(_ele.m_float, _ele.m_unit));
							break;
						case eCSSProperty.Font_style:
							m_declaration.AppendValue(_prop, 
								CssValueConverter.CSSValueFromFontStyle((MivoVia.ddFontStyleTypes)_ele.IntValue));
							break;
						case eCSSProperty.Font_weight:
							m_declaration.AppendValue(_prop, 
								CssValueConverter.CSSValueFromFontWeight((MivoVia.ddFontWeightTypes)_ele.IntValue));
							break;
						case eCSSProperty.Ddo_font_vertical:
							m_declaration.AppendValue(_prop, 
								CssValueConverter.CSSValueFromFontVertical((MivoVia.ddVerticalFontStyles)_ele.IntValue));
							break;
						case eCSSProperty.Color:
							m_declaration.AppendValue(_prop, 
								new CSSValue(eCSSUnit.Color_Hex, _ele.m_color, _ele.m_string));
							break;
						case eCSSProperty.Text_align:
							m_declaration.AppendValue(_prop, 
								CssValueConverter.CSSValueFromTextAlign((MivoVia.ddTextAlignTypes)_ele.IntValue));
							break;
						case MivoVia.eCSSProperty.Text_justify:
								m_declaration.AppendValue(_prop,
									CssValueConverter.CSSValueFromTextJustify((MivoVia.ddTextJustifyTypes)_ele.IntValue));
							break;
						case eCSSProperty.Text_decoration:
							m_declaration.AppendValue(_prop, 
								CssValueConverter.CSSValueFromTextDecoration((MivoVia.ddTextDecorationTypes)_ele.IntValue));
							break;
						case eCSSProperty.Vertical_align:
							m_declaration.AppendValue(_prop,
								CssValueConverter.CSSValueFromVerticalAlign((MivoVia.ddVerticalAlignTypes)_ele.IntValue));
							break;
						case eCSSProperty.White_space:
							m_declaration.AppendValue(_prop,
								CssValueConverter.CSSValueFromWhiteSpace((MivoVia.ddWhiteSpaceTypes)_ele.IntValue));
							break;
						case eCSSProperty.Ddo_char_set:
							m_declaration.AppendValue(_prop,
								new CSSValue(_ele.m_string, eCSSUnit.String));
							break;
						case eCSSProperty.Text_shrink_to_fit:
							m_declaration.AppendValue(_prop,
								new CSSValue(_ele.IntValue, eCSSUnit.Enumerated));
							break;
						case eCSSProperty.Text_wrap_mode:
							m_declaration.AppendValue(_prop,
								CssValueConverter.CSSValueFromWrapMode((MivoVia.ddWrapModeTypes)_ele.IntValue));
							break;
						case MivoVia.eCSSProperty.Text_enable_kinsoku:
							m_declaration.AppendValue(_prop,
								new CSSValue(_ele.IntValue, eCSSUnit.Enumerated));
							break;
					}
				}
				// The assignment both stores the cache and returns it, so the next read returns at
				// once.
				return _cachedCssValue = m_declaration.ToString();
			} 
			// Parsing replaces the whole rule. Every modifier is cleared first, so properties that
			// are missing from the new text become inherited.
			set 
			{ 
				m_isFontDirty = true;

				if (m_declaration == null) 
					m_declaration = new CSSDeclaration();

				ResetCachedData();
				// The declaration is reset before parsing so that values from earlier text do not
				// carry over.
				m_declaration.Reset();

				for (int i = 0; i<m_modifiersTable.Count; i++) 
					m_modifiersTable[i] = null;
				
				DeclarationParser _objCssParser = new DeclarationParser();
				_objCssParser.ParseDeclarationBlock(value, m_declaration);
				// Walks the properties in the order the parser recorded them. Each recognized
				// property is converted back into a typed modifier by the same AddModifier
				// overloads the setters use.
				ArrayList _alOrder = m_declaration.m_alOrder;
				for (int i = 0; i < _alOrder.Count; i ++ ) 
				{
					var _propIndex = (eCSSProperty) _alOrder[i];
					switch (_propIndex)
					{
						// A background that converts to Transparent is stored with the text
						// "Transparent" rather than its parsed string.
						case eCSSProperty.Background_color:
							var _value = m_declaration.GetValue(_propIndex);
							var _bgColor = CssValueConverter.BackColorFromCSSValue(_value);
							AddModifier(_propIndex, _bgColor,
								_bgColor == Color.Transparent ? "Transparent" : _value.GetStringValue());
							break;
						case eCSSProperty.Font_family:
							AddModifier(_propIndex, CssValueConverter.FontFamilyFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						// The size and unit conversions are given the parent rule as well as the
						// parsed value.
						case eCSSProperty.Font_size:
							AddModifier(_propIndex, 
								CssValueConverter.FontSizeFromCSSValue(m_declaration.GetValue(_propIndex), m_parentStyle), 
								CssValueConverter.FontUnitFromCSSValue(m_declaration.GetValue(_propIndex), m_parentStyle));
							break;
						case eCSSProperty.Font_style:
							AddModifier(_propIndex, (int)CssValueConverter.FontStyleFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.Font_weight:
							AddModifier(_propIndex, (int)CssValueConverter.FontWeightFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.Ddo_font_vertical:
							AddModifier(_propIndex, (int)CssValueConverter.FontVerticalFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.Color:
							var _value2 = m_declaration.GetValue(_propIndex);
							AddModifier(_propIndex, CssValueConverter.ForeColorFromCSSValue(_value2), _value2.GetStringValue());
							break;
						case eCSSProperty.Text_align:
							AddModifier(_propIndex, (int)CssValueConverter.TextAlignFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case MivoVia.eCSSProperty.Text_justify:
							AddModifier(_propIndex, (int)CssValueConverter.TextJustifyFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.Text_decoration:
							AddModifier(_propIndex, 
								(int)CssValueConverter.TextDecorationFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.Vertical_align:
							AddModifier(_propIndex, 
								(int)CssValueConverter.VerticalAlignFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.White_space:
							AddModifier(_propIndex, 
								(int)CssValueConverter.WhiteSpaceFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						case eCSSProperty.Ddo_char_set:
							AddModifier(_propIndex, 
								m_declaration.GetValue(_propIndex).GetStringValue());
							break;
						case eCSSProperty.Text_shrink_to_fit:
							AddModifier(_propIndex, 
								m_declaration.GetValue(_propIndex).GetIntValue());
							break;
						case eCSSProperty.Text_wrap_mode:
							AddModifier(_propIndex, 
								(int)CssValueConverter.WrapModeFromCSSValue(m_declaration.GetValue(_propIndex)));
							break;
						// Shrink-to-fit and kinsoku values are stored as the raw integer from the
						// declaration, with no enum conversion.
						case MivoVia.eCSSProperty.Text_enable_kinsoku:
							AddModifier(_propIndex,
								(int)m_declaration.GetValue(_propIndex).GetIntValue());
							break;
					}
				}
			} 	
		}

		/// <summary>
		/// Setting the sheet does not look up a new parent. SetStyleSheet does that lookup.
		/// </summary>
		public StyleSheet ParentStyleSheet 
		{
			get 
			{
				return m_parentStyleSheet;
			}
			set 
			{
				m_parentStyleSheet = value;
				ResetCachedData();
			}
		}
		#endregion
		/// <summary>
		/// Every value is read through the public getters, so inherited settings from parent rules
		/// take part in the font.
		/// </summary>
		private void rebuildFontObject()
		{
			string _strFamily = this.FontFamily;
			float _size;
			// Any exception from reading the size falls back to the resource default size.
			try
			{
				_size = this.FontSize;
			}
			catch(Exception)
			{
				_size = float.Parse(GrapeCity.ActiveReports.AR.CSS.CSSResources.Default_FontSize, System.Globalization.CultureInfo.InvariantCulture);
			}

			DrawingFontStyle _style = DrawingFontStyle.Regular;
			MivoVia.ddFontStyleTypes _faceStyle = this.FontStyle;
			MivoVia.ddTextDecorationTypes _textDecoration = this.TextDecoration;
			// Only Italic sets the italic flag. Text decoration is tested as bit flags, so one
			// value can add both strike-through and underline.
			if (MivoVia.ddFontStyleTypes.Italic == _faceStyle)
				_style |= DrawingFontStyle.Italic;
			if (0 != (((int)ddTextDecorationTypes.LineThrough) & ((int)_textDecoration)))
				_style |= DrawingFontStyle.Strikeout;
			if (0 != (((int) ddTextDecorationTypes.Underline ) & ((int) _textDecoration)))
				_style |= DrawingFontStyle.Underline;

			MivoVia.ddFontWeightTypes _faceWeight = this.FontWeight;
			// Bold and Bolder give bold, while Lighter and Normal do not. Any other weight is
			// compared as a number, so 600 stays regular and 700 becomes bold.
			switch (_faceWeight)
			{
				case MivoVia.ddFontWeightTypes.Bold:
					_style |= DrawingFontStyle.Bold;
					break;
				case MivoVia.ddFontWeightTypes.Bolder:
					_style |= DrawingFontStyle.Bold;
					break;
				case MivoVia.ddFontWeightTypes.Lighter:
					break;
				case MivoVia.ddFontWeightTypes.Normal:
					break;
				default:
					if ((int)_faceWeight >= 700)
						_style |= DrawingFontStyle.Bold;
					break;
			}

			// A charset that is empty or not a number from 0 to 255 becomes 1.
			byte bCharset;
			if(!byte.TryParse(this.DdCharset, out bCharset))
				bCharset = 1;

			// The flag is cleared before the font is constructed, so a failed attempt that ends in
			// a fallback font is not retried on the next read.
			this.m_isFontDirty = false;

			// Only the first family in a comma-separated list is used. For example, "'Foo Bar',
			// serif" becomes Foo Bar after the quotes and spaces are trimmed.
			var families = _strFamily.Split(new char[] { ',' });
			if (families.Length != 0)
				_strFamily = families[0];
			_strFamily = _strFamily.Trim(new char[] { '\'', '"', ' ' });
			if (string.IsNullOrEmpty(_strFamily))
				_strFamily = "Microsoft Sans Serif";

			// If construction fails, the code tries the resource default family with charset 1. If
			// that also fails, it uses a fixed family at 8.25 in the Font's default unit.
			try
			{
				this.m_font = new Font(_strFamily, _size, _style, this.FontUnit, bCharset, false);
			}
			catch (Exception)
			{
				try
				{
					this.m_font = new Font(GrapeCity.ActiveReports.AR.CSS.CSSResources.Default_FontFamily, _size, _style, this.FontUnit, (byte)1, false);
				}
				catch(Exception)
				{
					this.m_font = new Font("Microsoft Sans Serif", 8.25f);
				}
			}

		}
	}
	#endregion

	#region StyleModifier
	/// <summary>
	/// Holds one property's value. Which fields matter depends on the property: colours use m_color
	/// and m_string, enums use IntValue, font size uses m_float and m_unit, and family and charset
	/// use m_string.
	/// </summary>
	internal sealed class StyleModifier
	{
		public Color m_color;
		public int IntValue;
		public float m_float;
		public string m_string;
		public MivoVia.eCSSUnit m_unit;

		public StyleModifier()
		{
		}
		public StyleModifier(string text) 
		{
			this.m_string = text;
		}
	}
	#endregion
	
	#region UnitConverter
	/// <summary>
	/// Converts a length to twips by first expressing it in points and then multiplying by 20, and
	/// converts back with the reciprocal factor.
	/// </summary>
	internal class UnitConverter 
	{
		/// <summary>
		/// Twenty twips make one point. Every factor below gives points per one unit, or its
		/// reciprocal.
		/// </summary>
		private const float TWIPS_PER_POINT_FLOAT = 20.0f ;  
		private const float ROUND_CONST_FLOAT = 0.5f;
		private const float logpixelsx = 96.0f;
		private const float logpixelsy = 96.0f;

		public UnitConverter()
		{
		}

		/// <summary>
		/// For example, InchesToTwips(2) is 2 × 72 × 20 = 2880.
		/// </summary>
		public static float InchesToTwips(float inches)
		{
			return UnitsToTwips(inches, 72.0f);
		}
		
		public static float FeetToTwips(float feet)
		{
			return UnitsToTwips(feet, 864.0f);
		}

		public static float MilesToTwips (float miles)
		{
			return UnitsToTwips(miles, 4561920.0f);
		}
		
		public static float MillimetersToTwips(float milimeters)
		{
			return UnitsToTwips(milimeters, 2.83464f);
		}
		
		public static float CentimetersToTwips(float centimeters)
		{
			return UnitsToTwips(centimeters, 28.3464010f);
		}
		
		public static float MetersToTwips(float meters)
		{
			return UnitsToTwips(meters, 2834.64f);
		}
		
		public static float KilometersToTwips(float kilometers)
		{
			return UnitsToTwips(kilometers, 2834640.0f);
		}
		
		public static float PicasToTwips(float picas)
		{
			return UnitsToTwips(picas, 12.0f);
		}
		
		public static float DidotsToTwips(float didots)
		{
			return UnitsToTwips(didots, 1.0666667f);
		}
		
		public static float CicerosToTwips(float ciceros)
		{
			return UnitsToTwips(ciceros, 12.8000010f);
		}

		//twips
		public static float TwipsToInches(float twips)
		{
			return TwipsToUnits(twips, 0.013888889f); //(1/72);
		}
		
		public static float TwipsToFeet(float twips)
		{
			return TwipsToUnits(twips, 0.0011574074f); //(1/864);
		}
		
		public static float TwipsToMiles(float twips)
		{
			return TwipsToUnits(twips, 2.1920594E-7f ); //(1/4.56192e6)
		}
		
		//Conversions
		public static float TwipsToUnits(float twips, float convertionFactor)
		{
			// The factor here is the reciprocal of the points-per-unit factor. For example,
			// TwipsToInches(1440) is 1440 × (0.013888889 / 20), which is about 1.0.
			return twips * (convertionFactor / (float)TWIPS_PER_POINT_FLOAT);
		}
		
		/// <summary>
		/// This multiplies by the number of points per unit and then by 20. For example,
		/// PicasToTwips(1) is 1 × 12 × 20 = 240.
		/// </summary>
		public static float UnitsToTwips(float val, float convertionFactor)
		{
			return val * convertionFactor * TWIPS_PER_POINT_FLOAT;
		}

		/// <summary>
		/// Moves the value half a unit away from zero and returns it without truncating.
		/// </summary>
		private static float ToCoordRound(float f)
		{
			if (f >= 0)
				return (float) ( f + ROUND_CONST_FLOAT );
			else
				return (float) ( f - ROUND_CONST_FLOAT );
		}

		/// <summary>
		/// For example, 10.3 points gives 206.0 twips, which becomes 206.5. A value of -1 point
		/// gives -20, which becomes -20.5.
		/// </summary>
		public static float FloatPointsToTwips(float pnt)
		{
			return ToCoordRound(pnt * TWIPS_PER_POINT_FLOAT);
		}

		/// <summary>
		/// Returns the input multiplied by the zoom factor. For example, 100 with zoom 1.5 gives
		/// 150.
		/// </summary>
		public static float TwipsToPixels(float points, float zoom)
		{
			return points * zoom;
		}

		public static float PixelsToTwips(float pixels, float zoom)
		{
			return pixels * zoom;
		}
	}
	#endregion
}

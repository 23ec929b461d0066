/*
 * Holds one named style rule as a CSSDeclaration that CssValueParser fills from CSS text, and
 * exposes its font, color, alignment and text-layout settings as typed properties. The style
 * getters read the rule's own value first, fall back to the parent rule when that value is unset
 * (unit zero) or Inherit, and otherwise end at a fixed default; FontSize throws instead. Most
 * setters append a new value to the declaration and create the declaration if it is null. A Font
 * object is built from the font-related getters and cached until a font setter or CSSText marks it
 * dirty. The parent rule is either assigned directly or looked up by name in a StyleSheet when
 * ParentStyleSheet is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.AR.CSS;
using GrapeCity.ActiveReports.Rendering.Tools;

using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using DrawingFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using Resources = GrapeCity.ActiveReports.Resources;

namespace MivoVia
{
	/// <summary>
	/// Parsing happens only in the constructors and the CSSText setter; after that, values change
	/// through the typed setters, each of which appends to the same declaration.
	/// </summary>
	[TypeConverter(typeof(StyleSheetRuleConverter))]
	public class StyleSheetRule : IStyleSheetRule, IDisposable
	{
		/// <summary>
		/// With an empty declaration and no parent, the other style getters return their defaults,
		/// while FontSize throws until a size or a parent rule is supplied.
		/// </summary>
		public StyleSheetRule()
		{
			m_declaration= new CSSDeclaration();
		}

		/// <summary>
		/// The sheet is stored in the field directly rather than through ParentStyleSheet, and no
		/// parent name is recorded, so no parent rule is looked up here. Null or whitespace-only
		/// css text leaves the declaration empty.
		/// </summary>
		public StyleSheetRule (string cssText, string className, StyleSheet parentStyleSheet)
		{
			m_className = className;
			m_parentStyleSheet = parentStyleSheet;
			m_declaration = new CSSDeclaration();
			if (cssText != null)
			{
				if (string.Empty != cssText.Trim())
				{
					CssValueParser engine = new CssValueParser();
					engine.ParseDeclarationBlock (cssText, m_declaration);
				}
			}
		}

        /// <summary>
        /// Only this constructor records a parent style name. No sheet is available yet, so the
        /// name is resolved later, when ParentStyleSheet is assigned.
        /// </summary>
        public StyleSheetRule(string cssText, string className, string parentStyleName)
        {
            m_className = className;
            m_declaration = new CSSDeclaration();
            if (cssText != null)
            {
                if (string.Empty != cssText.Trim())
                {
                    CssValueParser engine = new CssValueParser();
                    engine.ParseDeclarationBlock(cssText, m_declaration);
                }
            }
            m_parentStyleName = parentStyleName;
        }

		/// <summary>
		/// Parses the same way as the other constructors, with no parent sheet and no parent name.
		/// </summary>
		public StyleSheetRule (string cssText, string className)
		{
			this.m_className = className;
			m_declaration = new CSSDeclaration();
			if (cssText != null)
			{
				if (string.Empty != cssText.Trim())
				{
					CssValueParser engine = new CssValueParser();
					engine.ParseDeclarationBlock (cssText, m_declaration);
				}
			}
		}

		/// <summary>
		/// Setting this directly takes precedence over name lookup, because the ParentStyleSheet
		/// setter only looks up a parent while this is still null.
		/// </summary>
		public IStyleSheetRule ParentStyleSheetRule
		{
			get {return m_parentStyle;}
			set {m_parentStyle = value;}
		}
		/// <summary>
		/// Gets sets the name of the Class (or Style)
		/// </summary>
		public string ClassName
		{
			get {return m_className;}
			set {m_className = value;}
		}
		private IStyleSheetRule m_parentStyle;
		public StyleSheet ParentStyleSheet
		{
			get{ return m_parentStyleSheet;}
			// The lookup runs only when the new sheet is non-null, no parent rule is set yet, and
			// the parent name is not empty. For example, a rule built with parent name "Normal"
			// gets sheet.GetRuleByClassName("Normal") on its first assignment. Later assignments
			// keep that parent even if the sheet changes.
			set
			{
				m_parentStyleSheet=value;
				if (m_parentStyleSheet!=null)
				{
					if (m_parentStyle == null)
					{
						if (m_parentStyleName != string.Empty)
						{
							m_parentStyle = m_parentStyleSheet.GetRuleByClassName (m_parentStyleName);
						}
					}
				}
			}
		}
		public CSSDeclaration Declaration
		{
			get  {return m_declaration;}
			set {m_declaration = value;}
		}
		/// <summary>
		/// Is True if this StyleSheetRule inherits font family from a parent style.
		/// </summary>
		public bool InheritsFontFamily	
		{
			// True when the rule's own family is unset (unit zero) or Inherit. Without a
			// declaration it is true only if a parent rule exists, even one whose own declaration
			// is null.
			get
			{
				if (m_declaration != null)
				{
					return (0 == this.m_declaration.m_pFont.m_vFamily.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pFont.m_vFamily.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Gets or sets a font family name.
		/// </summary>		
		public string FontFamily
		{
			get 
			{
				// The parent is consulted only when it has a declaration. Otherwise an empty
				// string is returned, and rebuildFontObject replaces it with a fixed family name.
				if (this.m_declaration!= null)
				{
					if (!(0 == this.m_declaration.m_pFont.m_vFamily.Unit 
						|| eCSSUnit.Inherit == this.m_declaration.m_pFont.m_vFamily.Unit))
					{
						return CssValueConverter.FontFamilyFromCSSValue(this.m_declaration.m_pFont.m_vFamily);
					}
				}
				//Fall back to parent style
				if (IsParentDeclarationValid ())
				{
					return m_parentStyle.FontFamily;
				}
				else
				{ 
					return string.Empty;
				}
			}
			set 
			{
				// Marks the cached Font as stale, so the next Font read rebuilds it with the new
				// family.
				m_isFontDirty = true;

				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue (eCSSProperty.Font_family, new CSSValue(value, eCSSUnit.String) );
			}
		}

        /// <summary>
        /// The character-set value is read as a string from the misc group, with the same parent
        /// fallback as FontFamily. rebuildFontObject parses it as a byte.
        /// </summary>
        public string DdCharset
        {
            get
            {
                if (this.m_declaration != null) {
                    if (!(0 == this.m_declaration.m_pMisc.m_vCharset.Unit
                        || eCSSUnit.Inherit == this.m_declaration.m_pMisc.m_vCharset.Unit)) {
                        return this.m_declaration.m_pMisc.m_vCharset.GetStringValue();
                    }
                }
                if (IsParentDeclarationValid()) {
                    return m_parentStyle.DdCharset;
                } else {
                    return string.Empty;
                }
            }
            set {
                // Dirties the font because the charset is passed to the Font constructor.
                m_isFontDirty = true;

                if (m_declaration == null) {
                    m_declaration = new CSSDeclaration();
                }

                m_declaration.AppendValue(eCSSProperty.Ddo_char_set, new CSSValue(value, eCSSUnit.String));
            }
        }

		/// <summary>
		/// Is True if this Style inherits font size from a parent style.
		/// </summary>
		public bool InheritsFontSize	
		{
			get
			{
				if (m_declaration != null)
				{
					return (0 == this.m_declaration.m_pFont.m_vSize.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pFont.m_vSize.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
			// Only true has an effect. It clears the local size unit, so FontSize and FontUnit
			// fall back to the parent. Passing false, or having no declaration, changes nothing.
			set
			{
				if (value && (m_declaration != null))
				{ 
					m_declaration.m_pFont.m_vSize.Unit = eCSSUnit.Null;
					m_isFontDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets or sets a font size.
		/// </summary>		
		public float FontSize	
		{
			// Unlike most getters, this throws ApplicationException when no local size is set and
			// no parent rule exists, instead of returning a default. The parent is asked even if
			// its declaration is null. rebuildFontObject and the FontUnit setter catch the
			// exception and use CSSResources.Default_FontSize.
			get 
			{	
				if (this.m_declaration!= null)
				{
					if (0 == this.m_declaration.m_pFont.m_vSize.Unit || eCSSUnit.Inherit == this.m_declaration.m_pFont.m_vSize.Unit)
					{
						if (m_parentStyle != null)
						{ 
							return m_parentStyle.FontSize;
						}
						else
						{
							throw new System.ApplicationException(Resources.CSSException14);
						}
					}
					else
					{ 
						return CssValueConverter.FontSizeFromCSSValue(m_declaration.m_pFont.m_vSize, this.m_parentStyle);
					}
				}
				else
				{
					if (m_parentStyle != null)
					{ 
						return m_parentStyle.FontSize;
					}
					else
					{
						throw new System.ApplicationException(Resources.CSSException15);
					}
				}
			}		
			set
			{					
				m_isFontDirty = true;

				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				// The unit comes from the FontUnit getter, so the new number keeps the current
				// unit: a rule at 12 points set to 14 stores 14 points. With no local size, the
				// unit is the parent's, or points when there is no parent.
				m_declaration.AppendValue (eCSSProperty.Font_size, new CSSValue(value, CssValueConverter.GetCssUnit(this.FontUnit)));
			}
		}
		/// <summary>
		/// Gets or sets font units.
		/// </summary>
		public GraphicsUnit FontUnit
		{
			// Reads the unit of the same size value that FontSize reads. With a declaration but no
			// size and no parent, it returns Point. With no declaration and no parent, it throws.
			get
			{
				if (this.m_declaration!= null)
				{
					if (0 == this.m_declaration.m_pFont.m_vSize.Unit || eCSSUnit.Inherit == this.m_declaration.m_pFont.m_vSize.Unit)
					{
						if (m_parentStyle != null)
						{ 
							return m_parentStyle.FontUnit;
						}
						else
						{ 
							return GraphicsUnit.Point;
						}					
					}
					else
					{ 
						return CssValueConverter.GetGraphicsUnit(CssValueConverter.FontUnitFromCSSValue(m_declaration.m_pFont.m_vSize, m_parentStyle));
					}				
				}
				else
				{
					if (m_parentStyle != null)
					{ 
						return m_parentStyle.FontUnit;
					}
					else
					{
						throw new System.ApplicationException(Resources.CSSException15);
                    }
				}			
			}
			set
			{
				// Rewrites the size with the new unit and keeps the number, so a size of 10 in
				// points becomes 10 in the new unit and is not converted. If the current size
				// cannot be read, the default size from CSSResources is used.
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				float size;
				try
				{
					size = this.FontSize;
				}
				catch (Exception)
				{
					size = float.Parse (CSSResources.Default_FontSize, CultureInfo.InvariantCulture);
				}
				m_declaration.AppendValue (eCSSProperty.Font_size, new CSSValue(size, CssValueConverter.GetCssUnit(value)));
			}
		}
		/// <summary>
		/// Is True if this Style inherits font style from a parent style.
		/// </summary>
		public bool InheritsFontStyle	
		{
			// Follows the same rule as the other Inherits properties: an unset or Inherit local
			// value counts as inherited, and a missing declaration counts only when a parent rule
			// exists.
			get
			{
				if (m_declaration != null)
				{
					return (0 == m_declaration.m_pFont.m_vStyle.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pFont.m_vStyle.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Is True if this Style inherits font weight from a parent style.
		/// </summary>
		public bool InheritsFontWeight
		{
			get
			{
				if (m_declaration != null)
				{
					return (0 == m_declaration.m_pFont.m_vWeight.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pFont.m_vWeight.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}

				return false;
			}
		}

        /// <summary>
        /// Returns null when there is no parent rule. Otherwise it reports whether any flag in e is
        /// set in the parent's resolved TextDecoration, which may itself come from further up the
        /// chain.
        /// </summary>
        internal bool? GetParentTextDecoration(ddTextDecorationTypes e) {
            return m_parentStyle == null ? (bool?) null : (m_parentStyle.TextDecoration & e) != 0;
        }
		
		/// <summary>
		/// Is True if this Style inherits the text decoration from a parent style.
		/// </summary>
		public bool InheritsTextDecoration
		{
			get
			{
				if (m_declaration != null)
				{
					return (0 == m_declaration.m_pText.m_vDecoration.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pText.m_vDecoration.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets or sets font style.
		/// </summary>		
		public ddFontStyleTypes FontStyle 
		{ 
			// Returns Inherit, not a concrete style, when neither this rule nor a parent with a
			// declaration supplies one. rebuildFontObject then treats the style as non-italic,
			// because only Italic adds a flag.
			get 
            {
				if (m_declaration != null)
				{
					if (!(0 == m_declaration.m_pFont.m_vStyle.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pFont.m_vStyle.Unit))
					{
						return CssValueConverter.FontStyleFromCSSValue(m_declaration.m_pFont.m_vStyle);
					}
					//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.FontStyle;
					}
					else
					{ 
						return ddFontStyleTypes.Inherit;
					}
				}
				else
				{
					if (IsParentDeclarationValid ())
					{
						return m_parentStyle.FontStyle;
					}
					else
					{ 
						return ddFontStyleTypes.Inherit;
					}
				}
			}		
			set 
			{					
				// Dirties the font because italic is part of the built Font.
				m_isFontDirty = true;

				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue (eCSSProperty.Font_style, CssValueConverter.CSSValueFromFontStyle(value) );
			}
		}
		/// <summary>
		/// Gets or sets font weight.
		/// </summary>		
		public ddFontWeightTypes FontWeight
		{ 
			// Uses the same resolution order as FontStyle and ends at Inherit when nothing is
			// found.
			get 
			{
				if (m_declaration != null)
				{
					if (!(0 == this.m_declaration.m_pFont.m_vWeight.Unit 
						|| eCSSUnit.Inherit == this.m_declaration.m_pFont.m_vWeight.Unit))
					{
						return CssValueConverter.FontWeightFromCSSValue(m_declaration.m_pFont.m_vWeight);
					}
					//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.FontWeight;
					}
				}
				else if (IsParentDeclarationValid ())
				{
					return m_parentStyle.FontWeight;
				}
				return ddFontWeightTypes.Inherit;
			}		
			set 
			{					
				// Dirties the font because weight decides the Bold flag.
				m_isFontDirty = true;

				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue (eCSSProperty.Font_weight, CssValueConverter.CSSValueFromFontWeight(value));
			}
		}

		public ddTextDecorationTypes TextDecoration
		{ 
			// Decoration is a set of flags. With no local value and no parent declaration, it
			// returns Inherit.
			get 
			{
				if (this.m_declaration != null)
				{
					if (!(0 == this.m_declaration.m_pText.m_vDecoration.Unit 
						|| eCSSUnit.Inherit == this.m_declaration.m_pText.m_vDecoration.Unit))
					{
						return CssValueConverter.TextDecorationFromCSSValue(m_declaration.m_pText.m_vDecoration);
					}
					//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.TextDecoration;
					}
				}
				else if (IsParentDeclarationValid ())
				{
					return m_parentStyle.TextDecoration;
				}
				return ddTextDecorationTypes.Inherit;
			}			
			set 
			{					
				// Dirties the font because underline and strike-through are Font style flags.
				m_isFontDirty = true;

				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue (eCSSProperty.Text_decoration, CssValueConverter.CSSValueFromTextDecoration(value));
			}
		}
		
		public Font Font
		{
			// Rebuilds lazily, only when the font is dirty or missing. It can still return null if
			// both construction attempts in rebuildFontObject fail.
			get 
			{
				if(m_isFontDirty || m_font == null)
				{
					rebuildFontObject();
				}
				return m_font;
			}
			// The cached font is refreshed first, so CssValueConverter.SetFontDelta receives this
			// rule, the font matching the current declaration, and the new font together.
			set
			{
                if (m_font == null || m_isFontDirty) {
                    rebuildFontObject();
                }
                CssValueConverter.SetFontDelta(this, m_font, value);
			}		
		}
		/// <summary>
		/// Gets or sets shrink to fit.
		/// </summary>		
		public ddShrinkToFitTypes ShrinkToFit
		{ 
			// Defaults to None when neither this rule nor the parent chain sets a value.
			get 
			{
				if (m_declaration != null)
				{
					if (!((0 == this.m_declaration.m_pText.m_vShrinkToFit.Unit) 
						|| (eCSSUnit.Inherit == this.m_declaration.m_pText.m_vShrinkToFit.Unit)))
					{
						return CssValueConverter.ShrinkToFitFromCSSValue(m_declaration.m_pText.m_vShrinkToFit);
					}
					//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.ShrinkToFit;
					}
				}
				else if (IsParentDeclarationValid ())
				{
					return m_parentStyle.ShrinkToFit;
				}
				return ddShrinkToFitTypes.None;
			}		
			set 
			{					
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				// Stores the enum's integer directly as an Enumerated value, without a converter.
				m_declaration.AppendValue (eCSSProperty.Text_shrink_to_fit, new CSSValue((int)value, eCSSUnit.Enumerated));
			}
		}

		/// <summary>
		/// Builds the font from the resolved getters, so inherited parent values flow into the
		/// cached font. The locals named FontFamily and FontSize shadow the properties, which is
		/// why the properties are read through this.
		/// </summary>
		private void rebuildFontObject()
		{
			string FontFamily="";
			float FontSize=10;
			DrawingFontStyle font_style=DrawingFontStyle.Regular;

		
			FontFamily = this.FontFamily;
			try
			{
				// Catches the failure when no size exists anywhere in the chain, so a font can
				// still be built with the default size.
				FontSize = this.FontSize;
			}
			catch (Exception ) 
			{
				FontSize = float.Parse (CSSResources.Default_FontSize, CultureInfo.InvariantCulture);
			}
	
			ddFontStyleTypes fstyle = this.FontStyle;
			ddTextDecorationTypes fdeco = this.TextDecoration;
			if (ddFontStyleTypes.Italic == fstyle)
			{
				font_style = font_style |DrawingFontStyle.Italic;
			}
			// Linethrough and Underline are tested as separate bits, so a decoration carrying both
			// produces Strikeout and Underline together.
			if ((int)ddTextDecorationTypes.Linethrough  == (((int)fdeco )& ((int)ddTextDecorationTypes.Linethrough)) )
			{
				font_style = font_style |DrawingFontStyle.Strikeout;
			}
			if ((int)ddTextDecorationTypes.Underline == (((int)fdeco )& ((int)ddTextDecorationTypes.Underline))) 
			{
				font_style = font_style |DrawingFontStyle.Underline;
			}
			ddFontWeightTypes weight = this.FontWeight;
			// Bold and Bolder set Bold, and Lighter and Normal do not. Any other value is compared
			// as a number: 700 or 900 become Bold, while 400 or 600 stay regular.
			switch(weight) 
			{
				case ddFontWeightTypes.Bold:
					font_style = font_style |DrawingFontStyle.Bold;
					break; 
				case ddFontWeightTypes.Bolder:
					font_style = font_style |DrawingFontStyle.Bold;
					break; 
				case ddFontWeightTypes.Lighter:
					break; 
				case ddFontWeightTypes.Normal:
					break; 
				default :
					if ((int)weight >= 700)
					{
						font_style = font_style |DrawingFontStyle.Bold;
					}
					break;
			}

            byte ddocs;
            // A charset that does not parse as a byte, such as an empty string or "300", falls
            // back to 1. A value of "128" gives 128.
            if (!byte.TryParse(this.DdCharset, out ddocs)) ddocs = 1;
            bool ddVert = this.DdVerticalFont == ddVerticalFontStyles.True;

			// The flag is cleared before construction, so a failed build does not stay dirty. The
			// Font getter still retries while m_font is null.
			m_isFontDirty=false;
			if (FontFamily == null || FontFamily == string.Empty)
			{
				FontFamily = "Microsoft Sans Serif";
			}

			try
			{
				// FontUnit is read inside the try, so its exception for a rule with no declaration
				// and no parent is caught here too.
				m_font = new Font(FontFamily, FontSize, font_style, this.FontUnit, ddocs, ddVert);
			}
			catch(Exception)
			{
				//Try to set font with Default values imported from CSS resource.
				try
				{
					// The second attempt swaps in the default family from CSSResources and charset
					// 1, keeping the size, style, unit and vertical flag. If it also throws,
					// m_font becomes null.
					m_font = new Font(CSSResources.Default_FontFamily, FontSize, font_style, this.FontUnit, 1, ddVert);
				}
				catch(Exception)
				{
					m_font =null;
				}

			}
		}

		/// <summary>
		/// Is True if this Style inherits background color from a parent style.
		/// </summary>
		public bool InheritsBackColor	
		{
			get
			{
				if (m_declaration != null)
				{
					return (0 == m_declaration.m_pColor.m_vBackColor.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pColor.m_vBackColor.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		/// <value>Color</value>		
		public Color BackColor
		{ 
			// Unset and Inherit both route to the parent. With nothing found here or in a parent
			// with a declaration, the result is Transparent.
			get 
			{
				if (m_declaration != null)
				{
					CSSValue cssValue = m_declaration.m_pColor.m_vBackColor;
					bool getParentValue = false;
					if (0 == cssValue.Unit)
					{
						getParentValue = true;
					}
					else if (eCSSUnit.Inherit == cssValue.Unit)
					{
						getParentValue = true;
					}

					if (!getParentValue)
					{
						return CssValueConverter.BackColorFromCSSValue(cssValue);
					}
					//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.BackColor;
					}
					else
					{ 
                        return Color.Transparent;
					}
				}
				else
				{
					if (IsParentDeclarationValid ())
					{
						return m_parentStyle.BackColor;
					}
					else
					{ 
                        return Color.Transparent;
					}
				}
			}			
			set 
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
                // The value is stored as a hex-color value that carries both the Color and its
                // HTML string. Color changes do not touch the cached font.
                string htmlColor = ColorExtension.ToHtml(value);
                m_declaration.AppendValue(eCSSProperty.Background_color, new CSSValue(eCSSUnit.Color_Hex, value, htmlColor));
			}
		}

		/// <summary>
		/// Is True if this Style inherits foreground color from a parent style.
		/// </summary>
		public bool InheritsForeColor	
		{
			get
			{
				if (m_declaration != null)
				{
					return (0 == m_declaration.m_pColor.m_vColor.Unit
						|| eCSSUnit.Inherit == m_declaration.m_pColor.m_vColor.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the foreground color.
		/// </summary>
		/// <value>Colors</value>		
		public Color ForeColor
		{ 
			// Resolves in the same order as BackColor and also defaults to Transparent.
			get 
			{
				if (m_declaration != null)
				{
					CSSValue cssValue = m_declaration.m_pColor.m_vColor;
					if (!(0 == cssValue.Unit 
						|| eCSSUnit.Inherit == cssValue.Unit))
					{
						return CssValueConverter.ForeColorFromCSSValue(cssValue);
					}
						//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.ForeColor;
					}
					else
					{ 
                        return Color.Transparent;
					}
				}
				else
				{
					if (IsParentDeclarationValid ())
					{
						return m_parentStyle.ForeColor;
					}
					else
					{ 
                        return Color.Transparent;
					}
				}
			}
			set 
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
                string htmlColor = ColorExtension.ToHtml(value);
                m_declaration.AppendValue(eCSSProperty.Color, new CSSValue(eCSSUnit.Color_Hex, value, htmlColor));
			}
		}

		/// <summary>
		/// Is True if this Style inherits text align from a parent style.
		/// </summary>
		public bool InheritsTextAlign	
		{
			get
			{
                if (m_declaration != null) {
                    CSSValue cssValue = m_declaration.m_pText.m_vTextAlign;
                    return (eCSSUnit.Inherit == cssValue.Unit
                        || cssValue.Unit == eCSSUnit.Null);
                }
                if ( m_parentStyle != null) {
                    return true;
                }
                return false;
			}
        }
		/// <summary>
		/// Gets or sets the text align.
		/// </summary>		
		public ddTextAlignTypes TextAlign
		{ 
			// A missing declaration is handled first. A local value with unit Null or Inherit then
			// goes to the parent, and the final default is Inherit.
			get 
			{
                if (m_declaration == null) {
                    if (IsParentDeclarationValid ()) {
                        return m_parentStyle.TextAlign;
                    } else {
                        return ddTextAlignTypes.Inherit;
                    }
                }
                CSSValue cssValue = m_declaration.m_pText.m_vTextAlign;
                if (!(eCSSUnit.Inherit == cssValue.Unit 
                    || cssValue.Unit == eCSSUnit.Null)) {
                    return CssValueConverter.TextAlignFromCSSValue(cssValue);
                }
                    //Fall back to parent style
                else if (IsParentDeclarationValid ()) {
                    return m_parentStyle.TextAlign;
                } else { 
                    return ddTextAlignTypes.Inherit;
                }				
			}			
			set {					
                if (m_declaration == null) {
                    m_declaration = new CSSDeclaration();
                }
                // Alignment is not part of the Font, so this setter leaves the font cache alone.
                m_declaration.AppendValue(eCSSProperty.Text_align, CssValueConverter.CSSValueFromTextAlign(value));
                return;
            }
        }

		/// <summary>
		/// Is True if this Style inherits vertical align from a parent style.
		/// </summary>
		public bool InheritsVerticalAlign	
		{
			get
			{
                if (m_declaration != null) {
                    CSSValue cssValue = m_declaration.m_pText.m_vVerticalAlign;
                    return (0 == cssValue.Unit
                        || eCSSUnit.Inherit == cssValue.Unit);
                }
                if (m_parentStyle != null) {
                    return true;
                }
                return false;
			}
        }
		/// <summary>
		/// Gets or sets the vertical align.
		/// </summary>		
		public ddVerticalAlignTypes VerticalAlign
		{ 
			// Follows the same pattern as TextAlign, but treats unit zero rather than Null as
			// unset, and ends at Inherit.
			get 
			{
                if (m_declaration == null) {
                    return IsParentDeclarationValid () ? m_parentStyle.VerticalAlign : ddVerticalAlignTypes.Inherit;
                }
                CSSValue cssValue = m_declaration.m_pText.m_vVerticalAlign;
                if (!(0 == cssValue.Unit
                    || eCSSUnit.Inherit == cssValue.Unit)) {
                    return CssValueConverter.VerticalAlignFromCSSValue(m_declaration.m_pText.m_vVerticalAlign);
                }
                    //Fall back to parent style
                else if (IsParentDeclarationValid ()) {
                    return m_parentStyle.VerticalAlign;
                } else { 
                    return ddVerticalAlignTypes.Inherit;
                }
			}			
			set {					
                if (m_declaration == null) {
                    m_declaration = new CSSDeclaration();
                }
                m_declaration.AppendValue(eCSSProperty.Vertical_align, CssValueConverter.CSSValueFromVerticalAlign(value));
                return;
            }
        }

		/// <summary>
		/// Gets or sets the Justify.
		/// </summary>		
		public ddTextJustifyTypes TextJustify
		{ 
			// Unlike the alignment getters, this ends at Auto rather than Inherit, both with and
			// without a declaration.
			get 
			{
                if (m_declaration == null) {
                    if (IsParentDeclarationValid ()) {
                        return m_parentStyle.TextJustify;
                    }
                    return ddTextJustifyTypes.Auto;
                }
                CSSValue cssValue = m_declaration.m_pText.m_vTextJustify;
                if (!(eCSSUnit.Inherit == cssValue.Unit
                    || eCSSUnit.Null == cssValue.Unit)) {
                    return CssValueConverter.TextJustifyFromCSSValue(cssValue);
                }
                    //Fall back to parent style
                else if (IsParentDeclarationValid()) {
                    return m_parentStyle.TextJustify;
                } else { 
                    return ddTextJustifyTypes.Auto;
                }
			}			
			set {					
                if (m_declaration == null) {
                    m_declaration = new CSSDeclaration();
                }
                m_declaration.AppendValue(eCSSProperty.Text_justify, CssValueConverter.CSSValueFromTextJustify(value));
                return;
            }
        }

		/// <summary>
		/// Gets or sets the White-space.
		/// </summary>		
		public ddWhiteSpaceTypes WhiteSpace
		{ 
			// Any local unit other than zero or Inherit goes through WhiteSpaceFromCSSValue.
			// Otherwise the value comes from a parent with a declaration, and finally Inherit.
			get 
			{
                if (m_declaration == null) {
                    return IsParentDeclarationValid () ? m_parentStyle.WhiteSpace : ddWhiteSpaceTypes.Inherit;
                }
                CSSValue cssValue = m_declaration.m_pText.m_vWhiteSpace;
                if (!((0 == cssValue.Unit) 
                    || (eCSSUnit.Inherit == cssValue.Unit)) ) {
                    return CssValueConverter.WhiteSpaceFromCSSValue(cssValue);
                }
                if (eCSSUnit.Enumerated == cssValue.Unit) {
                    switch (cssValue.GetIntValue()) {
                        case 1:
                            return ddWhiteSpaceTypes.Pre;
                        case 2:
                            return ddWhiteSpaceTypes.NoWrap;
                    }
                } 
                if (eCSSUnit.Normal == cssValue.Unit) {
                    return ddWhiteSpaceTypes.Normal;
                }
                if (IsParentDeclarationValid ()) {
                    return m_parentStyle.WhiteSpace;
                }
                return ddWhiteSpaceTypes.Inherit;
			}			
			set {					
                if (m_declaration == null) {
                    m_declaration = new CSSDeclaration();
                }
                m_declaration.AppendValue(eCSSProperty.White_space, CssValueConverter.CSSValueFromWhiteSpace(value));
                return;
            }
        }

		/// <summary>
		/// Gets or sets the Wrap-mode.
		/// </summary>		
		public ddWrapModeTypes WrapMode
		{ 
			// Resolves like WhiteSpace, converting through WrapModeFromCSSValue and ending at
			// Inherit.
			get 
			{
                if (m_declaration == null) {
                    return IsParentDeclarationValid () ? m_parentStyle.WrapMode : ddWrapModeTypes.Inherit;
                }
                CSSValue cssValue = m_declaration.m_pText.m_vWrapMode;
                if (!(0 == cssValue.Unit 
                    || eCSSUnit.Inherit == cssValue.Unit)) {
                    return CssValueConverter.WrapModeFromCSSValue(cssValue);
                }
                if (eCSSUnit.Enumerated == cssValue.Unit) {
                    switch (cssValue.GetIntValue()) {
                        case 1:
                            return ddWrapModeTypes.CharWrap;
                        case 0:
                            return ddWrapModeTypes.WordWrap;
                        case 2:
                            return ddWrapModeTypes.NoWrap;
                    }
                }
                if (IsParentDeclarationValid ()) {
                    return m_parentStyle.WrapMode;
                }
                return ddWrapModeTypes.Inherit;
			}			
			set {					
                if (m_declaration == null) {
                    m_declaration = new CSSDeclaration();
                }
                m_declaration.AppendValue(eCSSProperty.Text_wrap_mode, CssValueConverter.CSSValueFromWrapMode(value));
                return;
            }
        }

		/// <summary>
		/// Gets or sets the Kinsoku.
		/// </summary>		
		public ddKinsokuTypes Kinsoku
		{ 
			// Defaults to Auto. The setter below stores the enum's integer directly as an
			// Enumerated value.
			get 
			{
				if (m_declaration != null)
				{
					if (!((0 == m_declaration.m_pText.m_vEnableKinsoku.Unit) 
						|| (eCSSUnit.Inherit == m_declaration.m_pText.m_vEnableKinsoku.Unit)))
					{
						return CssValueConverter.KinsokuFromCSSValue(m_declaration.m_pText.m_vEnableKinsoku);
					}
					//Fall back to parent style
					else if (IsParentDeclarationValid ())
					{
						return m_parentStyle.Kinsoku;
					}
				}
				else if (IsParentDeclarationValid ())
				{
					return m_parentStyle.Kinsoku;
				}
				return ddKinsokuTypes.Auto;
			}			
			set 
			{					
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue (eCSSProperty.Text_enable_kinsoku, new CSSValue((int)value, eCSSUnit.Enumerated));
			}
		}

		public string CSSText
		{
			// Serializes through the declaration's ToString, and returns an empty string when
			// there is no declaration.
			get{ return m_declaration == null ? string.Empty : m_declaration.ToString();}
			// Clears every existing value before parsing, so properties missing from the new text
			// become unset and fall back to the parent. It also dirties the font, since any font
			// value may change.
			set  { 
				m_isFontDirty = true;

				m_declaration.Reset();
				CssValueParser engine = new CssValueParser();
				engine.ParseDeclarationBlock(value,m_declaration);	}
		}

		/// <summary>
		/// Most getters use this stricter test, so a parent rule without a declaration is skipped
		/// and the default is returned. FontSize and FontUnit only check that a parent exists.
		/// </summary>
		private bool IsParentDeclarationValid ()
		{
			return (m_parentStyle != null && m_parentStyle.Declaration != null);
		}

		/// <summary>
		/// Is True if this Style inherits font vertical from a parent style.
		/// </summary>
		public bool InheritsFontVertical	
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue cssValue = m_declaration.m_pFont.m_vVerticalFont;
					return (0 == cssValue.Unit
						|| eCSSUnit.Inherit == cssValue.Unit);
				}
				else if (m_parentStyle != null)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Gets or sets the vertical font style.
		/// </summary>		
		public ddVerticalFontStyles DdVerticalFont
		{
			// Defaults to None. rebuildFontObject passes true for vertical only when this resolves
			// to True.
			get 
			{
				if (m_declaration == null)
				{
					return IsParentDeclarationValid () ? m_parentStyle.DdVerticalFont : ddVerticalFontStyles.None;
				}

                CSSValue cssValue = m_declaration.m_pFont.m_vVerticalFont;
                if (!(eCSSUnit.Inherit == cssValue.Unit || cssValue.Unit == eCSSUnit.Null)) {
                    return CssValueConverter.FontVerticalFromCSSValue(cssValue);
                }
                if (!IsParentDeclarationValid()) {
                    return ddVerticalFontStyles.None;
                }
                return m_parentStyle.DdVerticalFont;
			}
			set 
			{
				// Dirties the font because the vertical flag is passed to the Font constructor.
				m_isFontDirty = true;

				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue (eCSSProperty.Ddo_font_vertical, CssValueConverter.CSSValueFromFontVertical(value));
			}
		}

        /// <summary>
        /// Only drops the reference to the cached font. The rule stays usable, and the next Font
        /// read rebuilds the font.
        /// </summary>
        public void Dispose()
        {
            if (m_font != null)
            {
                m_font = null;
            }
        }

		/// <summary>
		/// The rule's own property values. Setters create it when it is null.
		/// </summary>
		CSSDeclaration m_declaration;
		StyleSheet m_parentStyleSheet;
		string m_className = string.Empty;
		/// <summary>
		/// Set only by the parent-name constructor. Elsewhere it stays empty, which stops the
		/// lookup in ParentStyleSheet.
		/// </summary>
		readonly string m_parentStyleName = string.Empty;
		/// <summary>
		/// Starts true so that the first Font read builds a font.
		/// </summary>
		bool m_isFontDirty = true;

		/// <summary>
		/// The cached font. It is null until first built, after Dispose, or when both construction
		/// attempts fail.
		/// </summary>
		Font m_font;
	}
}

/*
 * Represents one CSS style rule and answers style queries by cascading through a chain of parent
 * rules. CSS text is parsed into a CSSDeclaration. Each getter reads its property from that
 * declaration; when the value's unit is Null (unset) or Inherit, it asks the parent rule, which
 * may ask its own parent, and so on, before falling back to a fixed default. Setters append a new
 * value to the declaration, and font-related setters mark a cached Font dirty. The next Font read
 * then rebuilds that Font from the resolved family, size, style, weight, decoration, charset and
 * vertical flag. The parent rule is either assigned directly or looked up by class name when a
 * parent style sheet is assigned.
 */
using System;
using System.ComponentModel;

using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.AR.CSS;
using GrapeCity.ActiveReports.Internal;


using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;


namespace MivoVia
{
	/// <summary>
	/// CSS style rule used for the cascades resolution
	/// </summary>
	[TypeConverter(typeof(StyleSheetRuleTypeConverter))]
	public class StyleSheetRule : IStyleSheetRule, IDisposable
	{
		#region construction

		/// <summary>
		/// Starts with an empty declaration and no parent, so every getter returns its fixed
		/// default (FontSize and FontUnit behave differently, as described below).
		/// </summary>
		public StyleSheetRule()
		{
			m_declaration = new CSSDeclaration();
			m_parentStyle = null;
			m_parentStyleSheet = null;
			m_className = string.Empty;
		}



		/// <summary>
		/// Parses cssText into a fresh declaration. Null or whitespace-only text leaves the
		/// declaration empty, so every property reads as unset. The parent rule stays null until
		/// one is assigned.
		/// </summary>
		public StyleSheetRule(string cssText, string className, StyleSheet parentStyleSheet)
		{
			m_className = className;
			m_parentStyleSheet = parentStyleSheet;
			m_parentStyle = null;

			m_declaration = new CSSDeclaration();
	
			if (cssText != null)
			{
				// The trim check keeps the parser from being called for whitespace-only text such
				// as "   ".
				if (string.Empty != cssText.Trim())
				{
					CssValueParser parser = new CssValueParser();
					parser.ParseDeclarationBlock(cssText, m_declaration);
				}
			}
		}

		/// <summary>
		/// Stores only the parent's class name. The parent rule is looked up later, when
		/// ParentStyleSheet is assigned, so the sheet must be set after construction for
		/// inheritance to work.
		/// </summary>
		public StyleSheetRule(string cssText, string className, string parentStyleName)
		{
			m_className = className;

			m_declaration = new CSSDeclaration();

			if (cssText != null)
			{
				if (string.Empty != cssText.Trim())
				{
					CssValueParser parser = new CssValueParser();
					parser.ParseDeclarationBlock(cssText, m_declaration);
				}
			}

			// m_parentStyleName is readonly, so this constructor and the field initializer are the
			// only places it can change.
			m_parentStyleName = parentStyleName;
		}

		/// <summary>
		/// Parses the same way but keeps the empty parent name from the field initializer, so
		/// assigning a sheet later resolves no parent.
		/// </summary>
		public StyleSheetRule(string cssText, string className)
		{
			m_className = className;
			m_parentStyle = null;

			m_declaration = new CSSDeclaration();

			if (cssText != null)
			{
				if (string.Empty != cssText.Trim())
				{
					CssValueParser parser = new CssValueParser();
					parser.ParseDeclarationBlock(cssText, m_declaration);
				}
			}
		}
		#endregion construction

		#region Properties
		/// <summary>
		/// Gets the parent style to search definition if not found in this.
		/// </summary>
		public IStyleSheetRule ParentStyleSheetRule
		{
			// Assigning a parent here takes priority, because the ParentStyleSheet setter only
			// looks one up while m_parentStyle is still null.
			get	{ return m_parentStyle; }
			set	{ m_parentStyle = value;}
		}


		/// <summary>
		/// Gets or sets the document's class name.
		/// </summary>
		public string ClassName
		{
			get { return m_className; }
			set { m_className = value; }
		}
		
		/// <summary>
		/// Assigning a sheet also resolves the parent rule by name, when no parent is set yet and a
		/// name was supplied at construction. If the lookup yields null, a later assignment tries
		/// again.
		/// </summary>
		public StyleSheet ParentStyleSheet
		{
			get { return m_parentStyleSheet; }
			set 
			{ 
				m_parentStyleSheet = value;
				
				if (m_parentStyleSheet != null)
				{
					if (m_parentStyle == null)
					{
						if (m_parentStyleName != string.Empty)
						{
							m_parentStyle = m_parentStyleSheet.GetRuleByClassName(m_parentStyleName);
						}
					}
				}
			}
		}
		/// <summary>
		/// Replacing the declaration does not set m_isFontDirty. A Font already built keeps its
		/// values until a font setter or CSSText marks it dirty.
		/// </summary>
		public CSSDeclaration Declaration
		{
			get	{ return m_declaration;	}
			set	{ m_declaration = value; }
		}

		/// <summary>
		/// True when the family is unset or inherit. With no declaration, it is true only when a
		/// parent exists.
		/// </summary>
		public bool InheritsFontFamily
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pFont.m_vFamily.Unit)
						return true;

					if (eCSSUnit.Inherit == 
						this.m_declaration.m_pFont.m_vFamily.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Resolution order is this rule's own family, then the parent's FontFamily (recursing up
		/// the chain), then an empty string. The parent is used only if it has a declaration.
		/// </summary>
		public string FontFamily
		{
			get
			{
				if (m_declaration != null)
				{
					if(eCSSUnit.Null != m_declaration.m_pFont.m_vFamily.Unit &&
						eCSSUnit.Inherit != m_declaration.m_pFont.m_vFamily.Unit)
					{
						return CssValueConverter.FontFamilyFromCSSValue(m_declaration.m_pFont.m_vFamily);
					}

				}
				if (IsParentDeclarationValid()) 
				{
					return m_parentStyle.FontFamily;
				}
				return string.Empty;
			}
			// The family is stored as a String value. The font is marked dirty so the next Font
			// read picks it up.
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				
				m_declaration.AppendValue(eCSSProperty.Font_family,new CSSValue(value, eCSSUnit.String));
			}
		}
		/// <summary>
		/// Resolves like FontFamily and returns the raw string. rebuildFontObject turns it into a
		/// byte charset.
		/// </summary>
		public string DdCharset
		{
			get
			{
				if (m_declaration != null)
				{
					if(eCSSUnit.Null != m_declaration.m_pMisc.m_vCharset.Unit &&
						eCSSUnit.Inherit != m_declaration.m_pMisc.m_vCharset.Unit)
					{
						return m_declaration.m_pMisc.m_vCharset.GetStringValue();
					}

				}
				if (IsParentDeclarationValid()) 
				{
					return m_parentStyle.DdCharset;
				}
				return string.Empty;
			}
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue(eCSSProperty.Ddo_char_set,new CSSValue(value, eCSSUnit.String));
			}
		}
		/// <summary>
		/// The setter acts only on true, and only when a declaration exists. It resets the size
		/// unit to Null so the getter falls back to the parent. Assigning false does nothing.
		/// </summary>
		public bool InheritsFontSize
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pFont.m_vSize.Unit)
						return true;

					if (eCSSUnit.Inherit == 
						this.m_declaration.m_pFont.m_vSize.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
			set
			{
				if (value)
				{
					if (m_declaration != null)
					{
						m_declaration.m_pFont.m_vSize.Unit = eCSSUnit.Null;
						m_isFontDirty = true;
					}
				}
			}
		}
		/// <summary>
		/// Unlike most getters, this one has no default: it throws when no size can be resolved. It
		/// checks the parent directly, not through IsParentDeclarationValid, so a parent without a
		/// declaration is still asked. rebuildFontObject catches the throw.
		/// </summary>
		public float FontSize
		{
			get
			{
				if (m_declaration != null)
				{
					if(eCSSUnit.Null != m_declaration.m_pFont.m_vSize.Unit &&
						eCSSUnit.Inherit != m_declaration.m_pFont.m_vSize.Unit)
					{
						return CssValueConverter.FontSizeFromCSSValue(m_declaration.m_pFont.m_vSize, m_parentStyle);
					}
					if(m_parentStyle != null)
					{
						return m_parentStyle.FontSize;
					}
					// Reached when a declaration exists but has no size and there is no parent.
					throw new System.ApplicationException(GrapeCity.ActiveReports.Resources.CSSException14);
				}
				if(m_parentStyle != null)
				{
					return m_parentStyle.FontSize;
				}
				else
				{
					// Reached when there is neither a declaration nor a parent.
					throw new System.ApplicationException(GrapeCity.ActiveReports.Resources.CSSException15);
				}
			}
			// The declaration is created before FontUnit is read. That order matters: with a
			// declaration but no size and no parent, FontUnit returns Point instead of throwing.
			// For example, setting 12 on an empty rule stores 12 with the CSS unit for Point.
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Font_size, 
					new CSSValue(value, CssValueConverter.GetCssUnit(this.FontUnit)));
			}
		}

		/// <summary>
		/// Resolution order is this rule's own unit, then the parent's unit, then Point when a
		/// declaration exists. With neither a declaration nor a parent, it throws.
		/// </summary>
		public GraphicsUnit FontUnit
		{
			get
			{
				if (m_declaration != null)
				{
					if(eCSSUnit.Null != m_declaration.m_pFont.m_vSize.Unit &&
						eCSSUnit.Inherit != m_declaration.m_pFont.m_vSize.Unit)
					{
						return CssValueConverter.GetGraphicsUnit(CssValueConverter.FontUnitFromCSSValue(
							m_declaration.m_pFont.m_vSize, m_parentStyle));
					}
					if(m_parentStyle != null)
					{
						return m_parentStyle.FontUnit;
					}
					else
					{
						return GraphicsUnit.Point; // initial 
					}
				}
				if(m_parentStyle != null)
				{
					return m_parentStyle.FontUnit;
				}
				else
				{
					throw new System.ApplicationException(GrapeCity.ActiveReports.Resources.CSSException15);
				}
			}
			// Rewrites font-size using the currently resolved FontSize with the new unit, so the
			// number is kept. For example, 10 Point becomes 10 of the new unit. If no size can be
			// resolved, reading FontSize here throws.
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Font_size, 
					new CSSValue(FontSize, CssValueConverter.GetCssUnit(value)));
			}
		}
		public bool InheritsFontStyle
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pFont.m_vStyle.Unit)
						return true;

					if (eCSSUnit.Inherit == this.m_declaration.m_pFont.m_vStyle.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}
		public bool InheritsFontWeight
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pFont.m_vWeight.Unit)
						return true;

					if (eCSSUnit.Inherit == this.m_declaration.m_pFont.m_vWeight.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}


		/// <summary>
		/// Three results: null when there is no parent; otherwise whether the parent's resolved
		/// decoration contains the given flag.
		/// </summary>
		internal bool? GetParentTextDecoration(ddTextDecorationTypes textDecorationType)
		{
			if (m_parentStyle == null)
				return null;
			return (m_parentStyle.TextDecoration & textDecorationType) != 0;
		}

		public bool InheritsTextDecoration
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pText.m_vDecoration.Unit)
						return true;

					if (eCSSUnit.Inherit == this.m_declaration.m_pText.m_vDecoration.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Falls back to the parent's style, then to Inherit when no parent with a declaration
		/// exists.
		/// </summary>
		public ddFontStyleTypes FontStyle
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null != this.m_declaration.m_pFont.m_vStyle.Unit &&
						eCSSUnit.Inherit != this.m_declaration.m_pFont.m_vStyle.Unit)
					{
						return CssValueConverter.FontStyleFromCSSValue(this.m_declaration.m_pFont.m_vStyle);
					}
					else if (IsParentDeclarationValid())
					{
						return m_parentStyle.FontStyle;
					}
				}
				else if (IsParentDeclarationValid())
				{
					return m_parentStyle.FontStyle;
				}
				return ddFontStyleTypes.Inherit;
			}
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue(eCSSProperty.Font_style, CssValueConverter.CSSValueFromFontStyle(value));
			}
		}

		/// <summary>
		/// Resolves like FontStyle. The fallback is the Inherit weight.
		/// </summary>
		public ddFontWeightTypes FontWeight
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null != this.m_declaration.m_pFont.m_vWeight.Unit &&
						eCSSUnit.Inherit != this.m_declaration.m_pFont.m_vWeight.Unit)
					{
						return CssValueConverter.FontWeightFromCSSValue(this.m_declaration.m_pFont.m_vWeight);
					}
					else if (IsParentDeclarationValid())
					{
						return m_parentStyle.FontWeight;
					}
				}
				else if (IsParentDeclarationValid())
				{
					return m_parentStyle.FontWeight;
				}
				return ddFontWeightTypes.Inherit;
			}
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Font_weight,
					CssValueConverter.CSSValueFromFontWeight(value));
			}
		}

		/// <summary>
		/// Falls back to the parent's decoration flags, then to Inherit.
		/// </summary>
		public ddTextDecorationTypes TextDecoration
		{
			get
			{
				if (m_declaration != null)
				{
					if(eCSSUnit.Null != m_declaration.m_pText.m_vDecoration.Unit &&
						eCSSUnit.Inherit != m_declaration.m_pText.m_vDecoration.Unit)
					{
						return CssValueConverter.TextDecorationFromCSSValue(m_declaration.m_pText.m_vDecoration);
					}
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.TextDecoration;
					}
				}
				else if (IsParentDeclarationValid())
				{
					return m_parentStyle.TextDecoration;
				}
				return ddTextDecorationTypes.Inherit;
			}
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Text_decoration,
					CssValueConverter.CSSValueFromTextDecoration(value));
			}
		}

		/// <summary>
		/// Rebuilds lazily when the font is dirty or has not been built. The same cached instance
		/// is returned until a font setter marks it dirty.
		/// </summary>
		public Font Font
		{
			get
			{
				if (m_isFontDirty || m_font == null)
				{
					rebuildFontObject();
				}
				return m_font;
			}
			// Brings the cached font up to date first, then hands this rule, the current font and
			// the new font to CssValueConverter.SetFontDelta.
			set
			{
				if (m_font == null || m_isFontDirty)
				{
					rebuildFontObject();
				}
				CssValueConverter.SetFontDelta(this, m_font, value);
			}
		}

		/// <summary>
		/// Defaults to None. The setter stores the enum's integer as an Enumerated value and does
		/// not touch m_isFontDirty, because the font does not use this property.
		/// </summary>
		public ddShrinkToFitTypes ShrinkToFit
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null != this.m_declaration.m_pText.m_vShrinkToFit.Unit &&
						eCSSUnit.Inherit != this.m_declaration.m_pText.m_vShrinkToFit.Unit)
					{
						return CssValueConverter.ShrinkToFitFromCSSValue(this.m_declaration.m_pText.m_vShrinkToFit);
					}
					else if (IsParentDeclarationValid())
					{
						return m_parentStyle.ShrinkToFit;
					}
				}
				else if (IsParentDeclarationValid())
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
				m_declaration.AppendValue(eCSSProperty.Text_shrink_to_fit,
					new CSSValue((int)value, eCSSUnit.Enumerated));
			}
		}


		/// <summary>
		/// Builds the cached Font from the resolved, inherited property values. Any failure falls
		/// back rather than propagating.
		/// </summary>
		private void rebuildFontObject()
		{
			string family = this.FontFamily;
			float size = 10;
			// FontSize throws when no size can be resolved. In that case the default size from
			// CSSResources is parsed with the invariant culture, so the decimal separator does not
			// depend on the machine's culture.
			try
			{
				size = this.FontSize;
			}
			catch(Exception)
			{
				size = float.Parse(CSSResources.Default_FontSize, 
					System.Globalization.CultureInfo.InvariantCulture);
			}
			GrapeCity.ActiveReports.Document.Drawing.FontStyle style = 
				GrapeCity.ActiveReports.Document.Drawing.FontStyle.Regular;
			
			ddFontStyleTypes fontStyle = this.FontStyle;
			ddTextDecorationTypes textDecoration = this.TextDecoration;

			// Only Italic changes the style; every other font style value stays Regular.
			if(ddFontStyleTypes.Italic == fontStyle)
			{
				style = style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic;
			}
			if((ddTextDecorationTypes.Strikeout & textDecoration) != 0)
			{
				style = style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout;
			}
			if((ddTextDecorationTypes.Underline & textDecoration) != 0)
			{
				style = style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline;
			}

			ddFontWeightTypes fontWeight = this.FontWeight;
			// Bold and Bolder add Bold; Lighter and Normal add nothing. Any other value, such as a
			// numeric weight, is compared by its enum integer against _700, and Bold is added at
			// or above it.
			switch(fontWeight)
			{
				case ddFontWeightTypes.Bold:
					style = style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold;
					break;
				case ddFontWeightTypes.Bolder:
					style = style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold;
					break;
				case ddFontWeightTypes.Lighter:
					break;
				case ddFontWeightTypes.Normal:
					break;
				default:
					if ((int)fontWeight >= (int)ddFontWeightTypes._700)
						style = style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold;
					break;
			}

			byte ddoCharset;
			// A charset that is not a byte, such as "300" or "abc", falls back to 1.
			if(!byte.TryParse(this.DdCharset, out ddoCharset))
			{
				ddoCharset = 1;
			}
			bool ddoVertical = (ddVerticalFontStyles.True == this.DdVerticalFont);
			// The dirty flag is cleared before construction. If both attempts fail, m_font stays
			// null, and the Font getter still rebuilds on its next read because of its null check.
			m_isFontDirty = false;
			if (string.IsNullOrEmpty(family))
			{
				family = "Microsoft Sans Serif";
			}

			try
			{
				// FontUnit is read inside the try, so its throw when there is no declaration and
				// no parent is caught here too. The second attempt uses the resource default
				// family and charset 1; if that also fails, Font returns null.
				m_font = new Font(family, size, style, this.FontUnit, ddoCharset, ddoVertical);
			}
			catch(Exception)
			{
				try
				{
					m_font = new Font(CSSResources.Default_FontFamily, size, style, 
						this.FontUnit, 1, ddoVertical);
				}
				catch(Exception)
				{
					m_font = null;
				}
			}
		}

		/// <summary>
		/// True when the background color is unset or inherit, or, with no declaration, when a
		/// parent exists.
		/// </summary>
		public bool InheritsBackColor
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pColor.m_vBackColor.Unit)
						return true;

					if (eCSSUnit.Inherit == this.m_declaration.m_pColor.m_vBackColor.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}

		}

		/// <summary>
		/// Resolves own value, then the parent's, then Transparent.
		/// </summary>
		public System.Drawing.Color BackColor
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue val = this.m_declaration.m_pColor.m_vBackColor;
					bool NullOrInherit = false;
					if(eCSSUnit.Null == val.Unit)
						NullOrInherit = true;
					else if(eCSSUnit.Inherit == val.Unit)
						NullOrInherit = true;

					if (!NullOrInherit)
					{

						return CssValueConverter.BackColorFromCSSValue(val);
					}
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.BackColor;
					}
					return System.Drawing.Color.Transparent;
				}
				if (IsParentDeclarationValid())
				{
					return m_parentStyle.BackColor;
				}
				return System.Drawing.Color.Transparent;
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				// The value is stored as Color_Hex together with its HTML string from
				// ColorExtension.ToHtml, so CSSText can write it out.
				string uriValue = ColorExtension.ToHtml(value);
				m_declaration.AppendValue(eCSSProperty.Background_color, 
					new CSSValue(eCSSUnit.Color_Hex, value, uriValue));
			}
		}

		public bool InheritsForeColor
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null == this.m_declaration.m_pColor.m_vColor.Unit)
						return true;

					if (eCSSUnit.Inherit == this.m_declaration.m_pColor.m_vColor.Unit)
						return true;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}

		}

		/// <summary>
		/// Resolves own value, then the parent's, then Transparent.
		/// </summary>
		public System.Drawing.Color ForeColor
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue val = this.m_declaration.m_pColor.m_vColor;
					if(eCSSUnit.Null != val.Unit &&
						eCSSUnit.Inherit != val.Unit)
					{
						return CssValueConverter.ForeColorFromCSSValue(val);
					}
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.ForeColor;
					}
					return System.Drawing.Color.Transparent;
				}
				if (IsParentDeclarationValid())
				{
					return m_parentStyle.ForeColor;
				}

				return System.Drawing.Color.Transparent;
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				string uriValue = ColorExtension.ToHtml(value);
				m_declaration.AppendValue(eCSSProperty.Color, 
					new CSSValue(eCSSUnit.Color_Hex, value, uriValue));
			}
		}

		/// <summary>
		/// Reports whether text-align is left to the parent: true when unset or inherit, or, with
		/// no declaration, when a parent exists.
		/// </summary>
		public bool InheritsTextAlign
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue vValue = this.m_declaration.m_pText.m_vTextAlign;
					
					if(vValue.Unit == eCSSUnit.Inherit)
						return true;
					if (vValue.Unit == eCSSUnit.Null)
						return true;
					return false;

				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}


		/// <summary>
		/// Resolves own value, then the parent's, then the Inherit enum value.
		/// </summary>
		public ddTextAlignTypes TextAlign
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue value = this.m_declaration.m_pText.m_vTextAlign;
					if(value.Unit != eCSSUnit.Inherit &&
						value.Unit != eCSSUnit.Null)
					{
						return CssValueConverter.TextAlignFromCSSValue(value);
					}
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.TextAlign;
					}
					return ddTextAlignTypes.Inherit;
				}
				if (IsParentDeclarationValid())
				{
					return m_parentStyle.TextAlign;
				}
				return ddTextAlignTypes.Inherit;
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue(eCSSProperty.Text_align, CssValueConverter.CSSValueFromTextAlign(value));
			}
		}

		public bool InheritsVerticalAlign
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue vValue = this.m_declaration.m_pText.m_vVerticalAlign;
					
					if(eCSSUnit.Null == vValue.Unit)
						return true;
					if(eCSSUnit.Inherit == vValue.Unit)
						return true;
					return false;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Handles the no-declaration case first: the parent's value, else Inherit. Otherwise it
		/// uses its own value before that same fallback.
		/// </summary>
		public ddVerticalAlignTypes VerticalAlign
		{
			get
			{
				if (m_declaration == null)
				{
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.VerticalAlign;
					}

					return ddVerticalAlignTypes.Inherit;					
				}

				CSSValue value = this.m_declaration.m_pText.m_vVerticalAlign;
				if(eCSSUnit.Null != value.Unit &&
					eCSSUnit.Inherit != value.Unit)
				{
					return CssValueConverter.VerticalAlignFromCSSValue(this.m_declaration.m_pText.m_vVerticalAlign);
				}
				if (IsParentDeclarationValid())
				{
					return m_parentStyle.VerticalAlign;
				}

				return ddVerticalAlignTypes.Inherit;					
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}

				m_declaration.AppendValue(eCSSProperty.Vertical_align, CssValueConverter.CSSValueFromVerticalAlign(value));
			}
		}

		/// <summary>
		/// Falls back to the parent's value, then to Auto rather than Inherit.
		/// </summary>
		public ddTextJustifyTypes TextJustify
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue value = this.m_declaration.m_pText.m_vTextJustify;
					if(value.Unit != eCSSUnit.Inherit &&
						value.Unit != eCSSUnit.Null)
					{
						return CssValueConverter.TextJustifyFromCSSValue(value);
					}
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.TextJustify;
					}
					return ddTextJustifyTypes.Auto;
				}
				if (IsParentDeclarationValid())
				{
					return m_parentStyle.TextJustify;
				}
				return ddTextJustifyTypes.Auto;
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Text_justify, CssValueConverter.CSSValueFromTextJustify(value));
			}
		}


		/// <summary>
		/// Resolves own value, then the parent's, then Inherit. The same pattern is used by
		/// WrapMode below.
		/// </summary>
		public ddWhiteSpaceTypes WhiteSpace
		{
			get
			{
				if (m_declaration == null)
				{
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.WhiteSpace;
					}
					return ddWhiteSpaceTypes.Inherit;
				}

				CSSValue value = this.m_declaration.m_pText.m_vWhiteSpace;
				if(eCSSUnit.Null != value.Unit &&
					eCSSUnit.Inherit != value.Unit)
				{
					return CssValueConverter.WhiteSpaceFromCSSValue(value);
				}
				if(eCSSUnit.Enumerated == value.Unit)
				{
					switch(value.GetIntValue())
					{
						case 1:
							return ddWhiteSpaceTypes.Pre;
						case 2:
							return ddWhiteSpaceTypes.NoWrap;
					}
				}
				if(eCSSUnit.Normal == value.Unit)
				{
					return ddWhiteSpaceTypes.Normal;
				}
				if (IsParentDeclarationValid())
				{
					return m_parentStyle.WhiteSpace;
				}
				return ddWhiteSpaceTypes.Inherit;
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.White_space, CssValueConverter.CSSValueFromWhiteSpace(value));
			}
		}


		/// <summary>
		/// Converts any set value through CssValueConverter. Unset or inherit values go to the
		/// parent, then to Inherit.
		/// </summary>
		public ddWrapModeTypes WrapMode
		{
			get
			{
				if (m_declaration == null)
				{
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.WrapMode;
					}
					return ddWrapModeTypes.Inherit;
				}

				CSSValue value = this.m_declaration.m_pText.m_vWrapMode;
				if(eCSSUnit.Null != value.Unit &&
					eCSSUnit.Inherit != value.Unit)
				{
					return CssValueConverter.WrapModeFromCSSValue(value);
				}
				if(eCSSUnit.Enumerated == value.Unit)
				{
					switch(value.GetIntValue())
					{
						case 1:
							return ddWrapModeTypes.CharWrap;
						case 0:
							return ddWrapModeTypes.WordWrap;
						case 2:
							return ddWrapModeTypes.NoWrap;
					}
				}

				if (IsParentDeclarationValid())
				{
					return m_parentStyle.WrapMode;
				}
				return ddWrapModeTypes.Inherit;
			}
			set
			{
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Text_wrap_mode, CssValueConverter.CSSValueFromWrapMode(value));
			}
		}

		/// <summary>
		/// Falls back to the parent's value, then to Auto. The setter stores the enum's integer as
		/// an Enumerated value.
		/// </summary>
		public ddKinsokuTypes Kinsoku
		{
			get
			{
				if (m_declaration != null)
				{
					if (eCSSUnit.Null != this.m_declaration.m_pText.m_vEnableKinsoku.Unit &&
						eCSSUnit.Inherit != this.m_declaration.m_pText.m_vEnableKinsoku.Unit)
					{
						return CssValueConverter.KinsokuFromCSSValue(this.m_declaration.m_pText.m_vEnableKinsoku);
					}
					else if (IsParentDeclarationValid())
					{
						return m_parentStyle.Kinsoku;
					}
				}
				else if (IsParentDeclarationValid())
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
				m_declaration.AppendValue(eCSSProperty.Text_enable_kinsoku,
					new CSSValue((int)value, eCSSUnit.Enumerated));
			}
		}

		/// <summary>
		/// The getter serializes the declaration. The setter resets the existing declaration and
		/// parses into that same instance, so anyone holding Declaration sees the new values, and
		/// it marks the font dirty.
		/// </summary>
		public string CSSText
		{
			get
			{
				if (m_declaration != null)
				{
					return m_declaration.ToString();
				}
				return String.Empty;
			}
			set
			{
				m_isFontDirty = true;
				m_declaration.Reset();
				CssValueParser parser = new CssValueParser();
				parser.ParseDeclarationBlock(value, m_declaration);
			}
		}

		/// <summary>
		/// Used by most getters to decide whether falling back to the parent is possible: a parent
		/// must exist and have a declaration.
		/// </summary>
		private bool IsParentDeclarationValid()
		{
			if (m_parentStyle != null)
			{
				if (m_parentStyle.Declaration != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the vertical-font value is unset or inherit, or, with no declaration, when a
		/// parent exists.
		/// </summary>
		public bool InheritsFontVertical
		{
			get
			{
				if (m_declaration != null)
				{
					CSSValue vValue = this.m_declaration.m_pFont.m_vVerticalFont;

					if (eCSSUnit.Null == vValue.Unit)
						return true;
					if (eCSSUnit.Inherit == vValue.Unit)
						return true;
					return false;
				}
				else
				{
					if (this.m_parentStyle != null)
						return true;
				}
				return false;
			}
		}


		/// <summary>
		/// Resolves own value, then the parent's, then None. The setter marks the font dirty
		/// because rebuildFontObject reads this value.
		/// </summary>
		public ddVerticalFontStyles DdVerticalFont
		{
			get
			{
				if (m_declaration == null)
				{
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.DdVerticalFont;
					}

					return ddVerticalFontStyles.None;
				}
				else
				{
					CSSValue value = this.m_declaration.m_pFont.m_vVerticalFont;
					if (eCSSUnit.Null != value.Unit &&
						eCSSUnit.Inherit != value.Unit)
					{
						return CssValueConverter.FontVerticalFromCSSValue(value);
					}
					if (IsParentDeclarationValid())
					{
						return m_parentStyle.DdVerticalFont;
					}
					return ddVerticalFontStyles.None;
				}
			}
			set
			{
				m_isFontDirty = true;
				if (m_declaration == null)
				{
					m_declaration = new CSSDeclaration();
				}
				m_declaration.AppendValue(eCSSProperty.Ddo_font_vertical, CssValueConverter.CSSValueFromFontVertical(value));
			}
		}
		#endregion Properties

		
		#region local data 
		/// <summary>
		/// Can become null only through the Declaration setter. Every property setter recreates it
		/// when null; the InheritsFontSize setter and the CSSText setter do not.
		/// </summary>
		CSSDeclaration m_declaration;

		/// <summary>
		/// Next rule in the cascade. Getters recurse through it until a rule has a value set.
		/// </summary>
		IStyleSheetRule m_parentStyle;
		GrapeCity.ActiveReports.Document.Drawing.Font m_font;

		StyleSheet m_parentStyleSheet;

		/// <summary>
		/// Starts true so the first Font read builds the font.
		/// </summary>
		bool m_isFontDirty = true;

		string m_className = string.Empty;

		/// <summary>
		/// The parent's class name, resolved through ParentStyleSheet. It stays empty unless the
		/// parent-name constructor sets it.
		/// </summary>
		readonly string m_parentStyleName = string.Empty;
		#endregion local data

		/// <summary>
		/// Only drops the cached font reference. A later Font read rebuilds it, because the getter
		/// checks for null.
		/// </summary>
		public void Dispose()
		{
			if (null != m_font)
			{
				m_font = null;
			}
		}
	}
}

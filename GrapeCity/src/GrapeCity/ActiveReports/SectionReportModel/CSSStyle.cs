using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using MivoVia;

namespace GrapeCity.ActiveReports.SectionReportModel
{
    /// <summary>
    /// The style definition.
    /// </summary>
	public class Style
	{
		/// <summary>
		/// A Style holds a reference to the live rule and copies nothing, so every setter edits the
		/// underlying stylesheet rule.
		/// </summary>
		private readonly IStyleSheetRule m_rule;

		internal Style(IStyleSheetRule rule)
		{
			this.m_rule = rule;
		}

        /// <summary>
        /// Gets the style's parent or null if there is no parent style.
        /// </summary>
		public Style Parent
		{
			get
			{
                // Each read of Parent builds a fresh wrapper. Two reads give equal content but
                // different object references.
                if (m_rule.ParentStyleSheetRule != null)
                    return new Style(m_rule.ParentStyleSheetRule);
                return null;
			}
		}

        /// <summary>
        /// Gets the style definition name.
        /// </summary>
		public string Name
		{
			get
			{
				return this.m_rule.ClassName;
			}
		}

        /// <summary>
        /// Gets or sets css definition of the current style.
        /// </summary>
		public string Value
		{
			get
			{
				return this.m_rule.CSSText;
			}
			set
			{
				m_rule.CSSText = value;
			}
		}

        /// <summary>
        /// Gets or sets the name of the style's font.
        /// </summary>
		public object FontName
		{
			get
			{
				// Style members that cast m_rule to StyleSheetRule throw InvalidCastException if
				// the rule is another IStyleSheetRule type.
				if (((StyleSheetRule)m_rule).InheritsFontFamily)
					return null;
				return m_rule.FontFamily;
			}
			set
			{
				// A value that is not a string, for example a boxed number, becomes null through
				// 'as'.
				m_rule.FontFamily = value as string;
			}
		}

        /// <summary>
        /// Gets or sets the value in point for the square style's font.
        /// </summary>
		public object FontSize
		{
			get
			{
				if (((StyleSheetRule)m_rule).InheritsFontSize)
					return null;
				return m_rule.FontSize;
			}
			set
			{		
				// Null means "inherit". Any other value must be a boxed float: a boxed int such as
				// 10 fails on unboxing.
				if (value == null)
				{
					((StyleSheetRule)m_rule).InheritsFontSize = true;
				}
				else
				{
					m_rule.FontSize = (float)value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the squared style's font bold parameter value.
        /// </summary>
		public object FontBold
		{
			get
			{
				if (((StyleSheetRule)m_rule).InheritsFontWeight)
					return null;
				// Only Bold reads back as true. Every other non-inherited weight reads as false.
				if (m_rule.FontWeight == ddFontWeightTypes.Bold)
					return true;
				return false;
			}
			set
			{			
				if (value == null)
				{
					m_rule.FontWeight = ddFontWeightTypes.Inherit;
				}
				else
				{
					m_rule.FontWeight = ((bool)value) ? ddFontWeightTypes.Bold : ddFontWeightTypes.Normal;
				}
			}
		}

        /// <summary>
        /// Gets or sets the squared style's font italic parameter value.
        /// </summary>
		public object FontItalic
		{
			get
			{
				if (((StyleSheetRule)m_rule).InheritsFontStyle)
					return null;
                // From CSS2.1 specification:
                // Values have the following meanings:
                // normal, italic
                // Select font that is labeled 'italic' or 'oblique'.
                // An italic font is a slanted variant with a more "italic" design (compared
                // with a simple slanted version of the normal variant).
                if ((m_rule.FontStyle & ddFontStyleTypes.Italic) != 0)
					return true;
				return false;
			}
			set
			{
				StyleSheetRule styleRule = (StyleSheetRule)m_rule;
				if (value == null)
				{
					styleRule.FontStyle = ddFontStyleTypes.Inherit;
				}
				else
				{
					styleRule.FontStyle = ((bool)value) ? ddFontStyleTypes.Italic : ddFontStyleTypes.Normal;
				}
			}
		}

		/// <summary>
		/// This returns null both when the decoration is inherited and when the rule's flag equals
		/// the parent's. Only a real difference from the parent surfaces as a bool. Example: parent
		/// underlined and rule underlined gives null, while parent not underlined gives true.
		/// </summary>
		private object GetTextDecoration(ddTextDecorationTypes textDecorationType)
		{
			StyleSheetRule styleRule = (StyleSheetRule)m_rule;
			if (styleRule.InheritsTextDecoration)
				return null;
			bool isDecorated = (m_rule.TextDecoration & textDecorationType) != 0;
			bool? isParentDecorated = styleRule.GetParentTextDecoration(textDecorationType);
			if (isParentDecorated == isDecorated)
			{
				return null;
			}
			return isDecorated;
		}

		/// <summary>
		/// Underline and line-through share one flags value. This method changes one of them and
		/// keeps the other as it was.
		/// </summary>
		private void SetTextDecoration(bool? newValue, ddTextDecorationTypes changeValue, ddTextDecorationTypes anotherValue)
		{
			StyleSheetRule styleRule = (StyleSheetRule)m_rule;
			bool hasOtherDecoration = (m_rule.TextDecoration & anotherValue) != 0;
			// The rule reverts to Inherit only when the cleared flag is null and the other flag is
			// off. Otherwise the other flag would be lost.
			if (newValue == null && !hasOtherDecoration)
			{
				styleRule.TextDecoration = ddTextDecorationTypes.Inherit;
			}
			else
			{
				// A null newValue with the other flag set takes this branch. Example: clearing
				// underline while line-through is on stores Linethrough alone.
				ddTextDecorationTypes cssFlags = newValue.GetValueOrDefault() ? changeValue : ddTextDecorationTypes.None;
				if (hasOtherDecoration)
				{
					cssFlags |= anotherValue;
				}
				styleRule.TextDecoration = cssFlags;
			}
		}

		/// <summary>
		/// Gets or sets the squared style's font underline parameter value.
		/// </summary>
		public object FontUnderline
		{
			get
			{
				return GetTextDecoration(ddTextDecorationTypes.Underline);
			}
			set
			{
				// A value that is not a bool or null throws InvalidCastException in this cast.
				SetTextDecoration((bool?)value, ddTextDecorationTypes.Underline, ddTextDecorationTypes.Linethrough);
			}
		}

		/// <summary>
		/// Gets or sets the squared style's font strike through parameter value.
		/// </summary>
		public object FontStrikeThrough
		{
			get
			{
				return GetTextDecoration(ddTextDecorationTypes.Linethrough);
			}
			set
			{
				SetTextDecoration((bool?)value, ddTextDecorationTypes.Linethrough, ddTextDecorationTypes.Underline);
			}
		}

		/// <summary>
		/// Gets or sets the value determining whether the squared style's font is vertical or not.
		/// </summary>
		public object FontVertical
		{
			get
			{
				if (((StyleSheetRule)m_rule).InheritsFontVertical)
					return null;
				if (m_rule.DdVerticalFont == ddVerticalFontStyles.True)
					return true;
				return false;
			}
			set
			{
				StyleSheetRule styleRule = (StyleSheetRule)m_rule;
				if (value == null)
				{
					styleRule.DdVerticalFont = ddVerticalFontStyles.Inherit;
				}
				else
				{
					styleRule.DdVerticalFont = ((bool)value) ? ddVerticalFontStyles.True : ddVerticalFontStyles.False;
				}
			}
		}

        /// <summary>
        /// Gets or sets the fill color.
        /// </summary>
		public object BackColor
		{
			get
			{
				StyleSheetRule styleRule = (StyleSheetRule)m_rule;
				if (styleRule.InheritsBackColor)
					return null;
				return styleRule.BackColor;
			}
			
			set
			{
				// Null is written as Color.Empty. Any other value must be a boxed Color.
				m_rule.BackColor = value == null ? System.Drawing.Color.Empty : (Color)value;
			}
		}

        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
		public object ForeColor
		{
			get
			{
				StyleSheetRule styleRule = (StyleSheetRule)m_rule;
				if (styleRule.InheritsForeColor)
					return null;
				return styleRule.ForeColor;
			}
			set
			{
				m_rule.ForeColor = value == null? System.Drawing.Color.Empty : (Color)value;
			}
		}

        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
		public object Alignment
		{
			get
			{
				StyleSheetRule styleRule = (StyleSheetRule)m_rule;
				if (styleRule.InheritsTextAlign)
					return null;
                // Any text-align value not listed here, other than inherit, reads back as Left.
                switch (styleRule.TextAlign)
                {
                    case ddTextAlignTypes.Center:
                        return TextAlignment.Center;
                    case ddTextAlignTypes.Right:
                        return TextAlignment.Right;
                    case ddTextAlignTypes.Justify:
                        return TextAlignment.Justify;
                    default:
                        return TextAlignment.Left;
                }
			}
			set
			{
                if (value == null)
                {
                    m_rule.TextAlign = ddTextAlignTypes.Inherit;
                }
                else
                {
                    // An undefined TextAlignment value matches no case and leaves the rule
                    // unchanged.
                    switch ((TextAlignment)value)
                    {
                        case TextAlignment.Left:
                            m_rule.TextAlign = ddTextAlignTypes.Left;
                            break;
                        case TextAlignment.Right:
                            m_rule.TextAlign = ddTextAlignTypes.Right;
                            break;
                        case TextAlignment.Center:
                            m_rule.TextAlign = ddTextAlignTypes.Center;
                            break;
                        case TextAlignment.Justify:
                            m_rule.TextAlign = ddTextAlignTypes.Justify;
                            break;
                    }
                }
			}
		}

        /// <summary>
        /// Gets or sets the vertical alignment.
        /// </summary>
		public object VerticalAlignment
		{
			get
			{
				StyleSheetRule styleRule = (StyleSheetRule)m_rule;
				if (styleRule.InheritsVerticalAlign)
					return null;
                switch (styleRule.VerticalAlign)
                {
                    case ddVerticalAlignTypes.Middle:
                        return VerticalTextAlignment.Middle;
                    case ddVerticalAlignTypes.Bottom:
                        return VerticalTextAlignment.Bottom;
                    default:
                        return VerticalTextAlignment.Top;
                }
			}
			set
			{
                if (value == null)
                {
                    m_rule.VerticalAlign = ddVerticalAlignTypes.Inherit;
                }
                else
                {
                    // Values outside Top, Middle and Bottom are silently ignored.
                    switch ((VerticalTextAlignment)value)
                    {
                        case VerticalTextAlignment.Top:
                            m_rule.VerticalAlign = ddVerticalAlignTypes.Top;
                            break;
                        case VerticalTextAlignment.Middle:
                            m_rule.VerticalAlign = ddVerticalAlignTypes.Middle;
                            break;
                        case VerticalTextAlignment.Bottom:
                            m_rule.VerticalAlign = ddVerticalAlignTypes.Bottom;
                            break;
                    }
                }
			}
		}

        /// <summary>
        /// Gets or sets the character set of the style.
        /// </summary>
		public object CharacterSet
		{
			get
			{
                byte val;
                // A missing or unparsable charset string reads back as 1.
                if (!byte.TryParse(((StyleSheetRule)m_rule).DdCharset, out val))
                    val = 1;
                return val;
			}
			set
			{
                // Null is ignored rather than mapped to inherit, so the stored charset stays
                // unchanged.
                if (value != null)
                {
                    var val = (byte)value;
                    m_rule.DdCharset = val.ToString();
                }
			}
		}
	}

    /// <summary>
    /// The collection of style definitions.
    /// </summary>
	public sealed class StyleSheet : System.Collections.IList
	{
		private readonly MivoVia.StyleSheet m_styles;

		internal StyleSheet(MivoVia.StyleSheet styles)
		{
			this.m_styles = styles;
		}

		internal MivoVia.StyleSheet Styles
		{
			get
			{
				return m_styles;
			}
		}

        /// <summary>
        /// Gets an instance of the <see cref="Style"></see> class specified by index.
        /// </summary>
		public Style this[int index]
		{
			get
			{
				// Bounds are checked here so out-of-range access throws this resource-based
				// exception.
				if (index < 0 || index >= m_styles.Count)
					throw new ArgumentOutOfRangeException(Resources.StyleException1, Resources.StyleException2);
                // The typed indexers return new Style wrappers, while the IList indexer below
                // returns the raw rule.
                return new Style(m_styles[index]);
			}
		}

        /// <summary>
        /// Gets an instance of the <see cref="Style"></see> class specified by name.
        /// </summary>
		public Style this[string name]
		{
			get
			{
				StyleSheetRule rule = m_styles.GetRuleByClassName(name);
				if (rule == null)
					throw new ArgumentException(Resources.StyleException3, Resources.StyleException4);
                return new Style(rule);
			}
		}


        /// <summary>
        /// Gets the count of styles in the collection.
        /// </summary>
		public int Count
		{
			get
			{
				return m_styles.Count;
			}
		}

        /// <summary>
        /// Returns a value indicating if a collection is read-only.
        /// </summary>
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return m_styles[index];
			}
			set
			{
				// A value that is not a StyleSheetRule is stored as null through 'as'.
				m_styles[index] = value as StyleSheetRule;
			}
		}
        
        /// <summary>
        /// Removes the <see cref="System.Collections.IList"></see> item at the
        /// specified index.
        /// </summary>
		public void RemoveAt(int index)
		{
			m_styles.RemoveAt(index);
            OnChanged();
		}

        /// <summary>
        /// Inserts the value of the <see cref="System.Collections.IList"></see> item
        /// at the specified index.
        /// </summary>
		public void Insert(int index, object value)
		{
			m_styles.Insert(index, value);
            OnChanged();
		}

		void System.Collections.IList.Remove(object value)
		{
			m_styles.Remove(value);
            OnChanged();
		}

        /// <summary>
        /// Determines whether a collection contains the value of the StyleRule type.
        /// </summary>
		public bool Contains(object value)
		{
			return m_styles.Contains(value);
		}

        /// <summary>
        /// Removes all style definitions from the collection.
        /// </summary>
		public void Clear()
		{
			m_styles.Clear();
            OnChanged();
		}

        /// <summary>
        /// Gets the index of the matched value in the collection or -1 if no value is found.
        /// </summary>
		public int IndexOf(object value)
		{
			return m_styles.IndexOf(value);
		}

        /// <summary>
        /// Adds the specified value to the collection.
        /// </summary>
		int System.Collections.IList.Add(object value)
		{
			int index = m_styles.Add(value as StyleSheetRule);
            OnChanged();
			return index;
		}

        /// <summary>
        /// Returns a value indicating if a collection has a fixed size.
        /// </summary>
		public bool IsFixedSize
		{
			get 
			{ 
				return false; 
			}
		}

        /// <summary>
        /// Returns a value indicating if access to the collection is synchronized.
        /// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Copies the style definitions to an array starting at the specified index.
        /// </summary>
		public void CopyTo(Array array, int index)
		{
			m_styles.CopyTo(array, index);
		}


        /// <summary>
        /// Gets an object to synchronize access to the collection.
        /// </summary>
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

        /// <summary>
        /// Returns an enumerator over the style definitions.
        /// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_styles.GetEnumerator();
		}


        /// <summary>
        /// Editing notification.
        /// </summary>
		public event System.EventHandler Changed;

        /// <summary>
        /// Removes style reference from the collection.
        /// </summary>
		public void Remove(int index)
		{
			if (index < 0 || index >= m_styles.Count)
				throw new ArgumentOutOfRangeException(Resources.StyleException1);
			// Removal goes by the class name of the rule found at that index.
			m_styles.RemoveRule(m_styles[index].ClassName);
            OnChanged();
		}

        /// <summary>
        /// Removes style reference from the collection.
        /// </summary>
		public void Remove(string name)
		{
			if (m_styles.GetRuleByClassName(name) == null)
				throw new ArgumentException(Resources.StyleException3, Resources.StyleException4);
			m_styles.RemoveRule(name);
            OnChanged();
		}

        /// <summary>
        /// Adds a style reference setting a name of a new style.
        /// </summary>
		public void Add(string name)
		{
			// A new style starts as a copy of the first style's CSS text, or empty text when the
			// sheet has no styles.
			m_styles.Add(name, m_styles.Count == 0 ? "" : m_styles[0].CSSText);
            OnChanged();
		}

        /// <summary>
        /// Adds a style reference setting a name of a new style and its parent's name.
        /// </summary>
		public void Add(string name, string nameOfParent)
		{
            // Both names are checked before anything is added, so a failed call leaves the sheet
            // and Changed untouched.
            StyleSheetRule rule = m_styles.GetRuleByClassName(name);
            if (rule != null)
				throw new ArgumentException(Resources.StyleException3, Resources.StyleException5);
            rule = m_styles.GetRuleByClassName(nameOfParent);
            if (rule == null)
				throw new ArgumentException(Resources.StyleException6, Resources.StyleException7);
			m_styles.Add(name, "");
			// This relies on Add appending, so the rule at Count - 1 is the one just created.
			m_styles[m_styles.Count - 1].ParentStyleSheetRule = rule;
            OnChanged();
		}

        /// <summary>
        /// Adds a style reference to the collection.
        /// </summary>
        public int Add(MivoVia.StyleSheetRule value)
        {
            int index = m_styles.Add(value);
            OnChanged();
            return index;
        }

		private void OnChanged()
		{
			// Copying the delegate first keeps the null check and the call on the same handler
			// list, even if a subscriber detaches in between.
			var handler = Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}

}

using System;
using System.Collections;
using System.Drawing;

using MivoVia;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents a style in a report stylesheet.
	/// </summary>
	public class Style
	{
		/// <summary>
		/// Every property reads and writes through this rule, so a Style holds no state of its own
		/// and edits go straight into the stylesheet.
		/// </summary>
		readonly IStyleSheetRule m_rule;

		internal Style(IStyleSheetRule rule)
		{
			m_rule = rule;
		}

		/// <summary>
		/// Gets the parent of the style object.
		/// </summary>
		public Style Parent
		{
			get
			{
				if (m_rule.ParentStyleSheetRule == null)
					return null;
				// Builds a fresh wrapper on each call, so two reads are never the same object even
				// for the same rule.
				return new Style(m_rule.ParentStyleSheetRule);
			}
		}

		/// <summary>
		/// Gets the class name of the style.
		/// </summary>
		public string Name
		{
			get { return m_rule.ClassName; }
		}

		/// <summary>
		/// Gets or sets the value of the style.
		/// </summary>
		public string Value
		{
			get { return m_rule.CSSText; }
			set { m_rule.CSSText = value; }
		}

		/// <summary>
		/// Gets or sets the font name of the style.
		/// </summary>
		public object FontName
		{
			get
			{
				// Null means the font family is inherited; callers treat null as unset across all
				// these object-typed properties.
				if (((StyleSheetRule) m_rule).InheritsFontFamily)
					return null;
				return m_rule.FontFamily;
			}
			// Anything that is not a string is stored as null.
			set { m_rule.FontFamily = value as string; }
		}

		/// <summary>
		/// Gets or sets the font size of the style.
		/// </summary>
		public object FontSize
		{
			get
			{
				if (((StyleSheetRule) m_rule).InheritsFontSize)
					return null;
				return m_rule.FontSize;
			}
			set
			{
				StyleSheetRule rule = (StyleSheetRule) m_rule;
				// Null marks the size as inherited instead of storing a number.
				if (value == null)
				{
					rule.InheritsFontSize = true;
					return;
				}
				// the conversion works only if value is float, writing value = 2 will cause runtime exception
				m_rule.FontSize = (float) value;
			}
		}

		/// <summary>
		/// Gets or sets the bold of the style.
		/// </summary>
		public object FontBold
		{
			get
			{
				if (((StyleSheetRule) m_rule).InheritsFontWeight)
					return null;
				// Only Bold counts as true; any other weight reads as false.
				if (m_rule.FontWeight == ddFontWeightTypes.Bold)
					return true;
				// it can be ddFontWeightTypes.Normal
				return false;
			}
			set
			{
				StyleSheetRule rule = (StyleSheetRule) m_rule;
				if (value == null)
				{
					// Null stores Inherit so the weight comes from the parent style.
					rule.FontWeight = ddFontWeightTypes.Inherit;
					return;
				}
				rule.FontWeight = (bool) value
				                  	? ddFontWeightTypes.Bold
				                  	: ddFontWeightTypes.Normal;
			}
		}

		/// <summary>
		/// Gets or sets the italic of the style.
		/// </summary>
		public object FontItalic
		{
			get
			{
				if (((StyleSheetRule) m_rule).InheritsFontStyle)
					return null;
				// Tested as a bit flag, so any style value that includes Italic reads as true.
				if ((m_rule.FontStyle & ddFontStyleTypes.Italic) != 0)
					return true;
				// it can be ddFontStyleTypes.Regular
				return false;
			}
			set
			{
				StyleSheetRule rule = (StyleSheetRule) m_rule;
				if (value == null)
				{
					rule.FontStyle = ddFontStyleTypes.Inherit;
					return;
				}
				// ddFontStyleTypes.Regular has value 0
				rule.FontStyle = (bool) value
				                 	? ddFontStyleTypes.Italic
				                 	: ddFontStyleTypes.Regular;
			}
		}

		private object GetTextDecoration(ddTextDecorationTypes textDecorationType)
		{
			StyleSheetRule rule = (StyleSheetRule) m_rule;
			// Underline and strike-through share one decoration value, so inheriting it clears
			// both.
			if (rule.InheritsTextDecoration)
				return null;
			bool underline = (m_rule.TextDecoration & textDecorationType) !=
			                 0;
			bool? parent =
				rule.GetParentTextDecoration(textDecorationType);
			bool curUnderline = underline;
			// Returns null when the parent already has the same setting, so a value matching the
			// parent reads as not set locally.
			if (parent.GetValueOrDefault() == curUnderline && parent.HasValue)
				return null;
			// it can be ddTextDecorationTypes.Regular
			return underline;
		}

		private void SetTextDecoration(bool? value, ddTextDecorationTypes
		                                            	textDecorationType,
		                               ddTextDecorationTypes otherTextDecorationType)
		{
			StyleSheetRule rule =
				(StyleSheetRule) m_rule;
			// The other decoration is kept, so setting underline does not drop an existing
			// strike-through.
			bool otherDecoration =
				(m_rule.TextDecoration &
				 otherTextDecorationType) != 0;
			// Null switches to Inherit only when the other decoration is off; otherwise inheriting
			// would erase it too.
			if (value == null)
				if (!otherDecoration)
				{
					rule.TextDecoration = ddTextDecorationTypes.Inherit;
					return;
				}
			// A null value falling through here counts as false, leaving only the other decoration
			// set.
			ddTextDecorationTypes newTextDecoration = 
				(value.GetValueOrDefault() ? 
				textDecorationType : ddTextDecorationTypes.Regular);
			if (otherDecoration)
				newTextDecoration |= otherTextDecorationType;
			rule.TextDecoration = newTextDecoration;
		}

		/// <summary>
		/// Gets or sets the underline of the style.
		/// </summary>
		public object FontUnderline
		{
			get
			{
				return GetTextDecoration(ddTextDecorationTypes.Underline);
			}
			set
			{
				// The cast accepts only a bool or null; any other type throws.
				SetTextDecoration((bool?) value,
				                  ddTextDecorationTypes.Underline,
				                  ddTextDecorationTypes.Linethrough);
			}
		}

		/// <summary>
		/// Gets or sets the strike through of the style.
		/// </summary>
		public object FontStrikeThrough
		{
			get { return GetTextDecoration(ddTextDecorationTypes.Linethrough); }
			set
			{
				SetTextDecoration(
					(bool?) value,
					ddTextDecorationTypes.Linethrough,
					ddTextDecorationTypes.Underline);
			}
		}

		/// <summary>
		/// Gets or sets the vertical of the style.
		/// </summary>
		public object FontVertical
		{
			get
			{
				if (((StyleSheetRule) m_rule).InheritsFontVertical)
					return null;
				if (m_rule.DdVerticalFont == ddVerticalFontStyles.True)
					return true;
				// it can be ddVerticalFontStyles.False
				return false;
			}
			set
			{
				StyleSheetRule rule = (StyleSheetRule) (m_rule);
				if (value == null)
				{
					// Null stores Inherit so the vertical setting comes from the parent.
					rule.DdVerticalFont = ddVerticalFontStyles.Inherit;
					return;
				}
				// ddVerticalFontStyles.False has value 0
				rule.DdVerticalFont = (bool) value
				                      	? ddVerticalFontStyles.True
				                      	: ddVerticalFontStyles.False;
			}
		}

		/// <summary>
		/// Gets or sets the background color of the style.
		/// </summary>
		public object BackColor
		{
			get
			{
				StyleSheetRule rule = (StyleSheetRule) (m_rule);
				if (rule.InheritsBackColor)
					return null;
				return rule.BackColor;
			}
			set
			{
				// Null stores Color.Empty, while the getter reports inheritance through
				// InheritsBackColor.
				m_rule.BackColor = value == null
				                   	? Color.Empty
				                   	: (Color) value;
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of the style.
		/// </summary>
		public object ForeColor
		{
			get
			{
				StyleSheetRule rule = (StyleSheetRule) (m_rule);
				if (rule.InheritsForeColor)
					return null;
				return rule.ForeColor;
			}
			set
			{
				// Null stores Color.Empty, the same rule as BackColor.
				m_rule.ForeColor = value == null ? Color.Empty : (Color) value;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the style.
		/// </summary>
		public object Alignment
		{
			get
			{
				StyleSheetRule rule = (StyleSheetRule) (m_rule);
				if (rule.InheritsTextAlign)
					return null;
				switch (rule.TextAlign)
				{
					case ddTextAlignTypes.Center:
						return TextAlignment.Center;
					case ddTextAlignTypes.Right:
						return TextAlignment.Right;
					case ddTextAlignTypes.Justify:
						return TextAlignment.Justify;
					// Left and any other value not handled above read as Left.
					default :
						return TextAlignment.Left;
				}
			}
			set
			{
				if (value == null)
				{
					m_rule.TextAlign = ddTextAlignTypes.Inherit;
					return;
				}
				// A value outside the four cases leaves the stored alignment unchanged.
				switch ((TextAlignment) value)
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

		/// <summary>
		/// Gets or sets the vertical alignment of the style.
		/// </summary>
		public object VerticalAlignment
		{
			get
			{
				StyleSheetRule rule = (StyleSheetRule) (m_rule);
				if (rule.InheritsVerticalAlign)
					return null;
				switch (rule.VerticalAlign)
				{
					case ddVerticalAlignTypes.Middle:
						return VerticalTextAlignment.Middle;
					case ddVerticalAlignTypes.Bottom:
						return VerticalTextAlignment.Bottom;
					// Top and any value not handled above read as Top.
					default : // it can be ddVerticalAlignTypes.Top
						return VerticalTextAlignment.Top;
				}
			}
			set
			{
				if (value == null)
				{
					m_rule.VerticalAlign = ddVerticalAlignTypes.Inherit;
					return;
				}
				// A value outside the three cases leaves the stored alignment unchanged.
				switch ((VerticalTextAlignment) value)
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

		/// <summary>
		/// Gets or sets the character set of the style.
		/// </summary>
		public object CharacterSet
		{
			get
			{
				byte charSet;
				// A missing or non-numeric stored charset reads as 1, so this getter never returns
				// null.
				if (!byte.TryParse(
				     ((StyleSheetRule)m_rule).DdCharset, out charSet))
					charSet = 1;
				return charSet;
			}
			set
			{
				// Null is ignored and the stored charset is kept, unlike the other properties
				// where null means inherit; a non-byte value throws on the cast.
				if (value != null)
				{
					byte charSet = (byte)value;
					m_rule.DdCharset = charSet.ToString();
				}

			}
		}
	}

	/// <summary>
	/// Represents a collection of <see cref="Style"/> objects.
	/// </summary>
	public sealed class StyleSheet : IList, ICollection, IEnumerable
	{
		/// <summary>
		/// The wrapper holds no copy of its own; every change goes straight to this stylesheet.
		/// </summary>
		private readonly MivoVia.StyleSheet m_styles;

		internal StyleSheet(MivoVia.StyleSheet styleSheet)
		{
			m_styles = styleSheet;
		}

		internal MivoVia.StyleSheet Styles
		{
			get { return m_styles; }
		}

		/// <summary>
		/// Gets the <see cref="Style"/> at a given index.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The index is out of range.
		/// </exception>
		public Style this[int index]
		{
			get
			{
				if (index < 0 || index >= m_styles.Count)
				{
					throw new ArgumentOutOfRangeException(
						Resources.StyleException1,
						Resources.StyleException2);
				}
				// Index access returns a new Style wrapper around the live rule each time.
				return new Style(m_styles[index]);
			}
		}

		/// <summary>
		/// Gets the <see cref="Style"/> by name.
		/// </summary>
		/// <exception cref="ArgumentException">
		/// The style name was not found in the collection.
		/// </exception>
		public Style this[string name]
		{
			get
			{
				StyleSheetRule rule = m_styles.GetRuleByClassName(name);
				if (rule == null)
					throw new ArgumentException(
						Resources.StyleException3,
						Resources.StyleException4);
				return new Style(rule);
			}
		}

		/// <summary>
		/// Gets a value indicating the number of records in the stylesheet.
		/// </summary>
		public int Count
		{
			get { return m_styles.Count; }
		}

		/// <summary>
		/// Gets whether the collection is read-only.
		/// Always returns false.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		object IList.this[int index]
		{
			// The non-generic indexer returns the raw rule, not a Style, and sets nothing
			// range-checked here.
			get { return m_styles[index]; }
			// A value that is not a StyleSheetRule is stored as null.
			set { m_styles[index] = value as StyleSheetRule; }
		}

		/// <summary>
		/// Removes the <see cref="Style"/> at the specificed index.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			m_styles.RemoveAt(index);
			OnChanged();
		}

		/// <summary>
		/// Inserts the style at the specified position.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert(int index, object value)
		{
			m_styles.Insert(index, value);
			OnChanged();
		}

		/// <summary>
		/// Removes the specified style from the collecton.
		/// </summary>
		/// <param name="value"></param>
		void IList.Remove(object value) 
		{ 
			m_styles.Remove(value);
			OnChanged();
		}

		/// <summary>
		/// Determines whether the collection contains the specified style.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool Contains(object value)
		{
			return m_styles.Contains(value);
		}

		/// <summary>
		/// Clears all records in the collection.
		/// </summary>
		public void Clear()
		{
			m_styles.Clear();
			OnChanged();
		}

		/// <summary>
		/// Gets the index of the specified style in the collection.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int IndexOf(object value)
		{
			return m_styles.IndexOf(value);
		}

		int IList.Add(object value)
		{
			// Changed is raised after the add, so handlers see the collection with the new
			// rule.
			int index = m_styles.Add((object)(value as StyleSheetRule));
			OnChanged();
			return index;
		}

		/// <summary>
		/// Gets a value indicating whether the collection is fixed size. 
		/// Always returns false.
		/// </summary>
		public bool IsFixedSize
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the collection is synchronized.
		/// Always returns false.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Copies all records from the collection to an array
		/// at the specified index.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(Array array, int index)
		{
			m_styles.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize collection access.  
		/// Always returns null.
		/// </summary>
		public object SyncRoot
		{
			get { return null; }
		}

		/// <summary>
		/// Gets an enumerator for the collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return m_styles.GetEnumerator();
		}

		/// <summary>
		/// Occurs when the collection has been changed.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Removes the style at the specified index.
		/// </summary>
		/// <param name="index"></param>
		public void Remove(int index)
		{
			if (index < 0 || index >= m_styles.Count)
			{
				throw new ArgumentOutOfRangeException(Resources.StyleException1);
			}
			// Removes by class name, so with duplicate names the first match may not be the rule
			// at this index.
			m_styles.RemoveRule(m_styles[index].ClassName);
			OnChanged();
		}

		/// <summary>
		/// Removes the style with the specified name from the collection.
		/// </summary>
		/// <param name="name"></param>
		public void Remove(string name)
		{
			// Checked before removal, so an unknown name throws and Changed is not raised.
			if (m_styles.GetRuleByClassName(name) == null)
				throw new ArgumentException(Resources.StyleException3,
				                            Resources.StyleException4);
			m_styles.RemoveRule(name);
			OnChanged();
		}

		/// <summary>
		/// Adds a new style to the stylesheet.
		/// </summary>
		/// <param name="name">The name of the style.</param>
		public void Add(string name)
		{
			// A new style copies the CSS text of the first style, or the default text when the
			// sheet is empty; no duplicate-name check is made here.
			m_styles.Add(name, m_styles.Count == 0 ? MivoVia.StyleSheet.DefaultCSSText : m_styles[0].CSSText);
			OnChanged();
		}

		/// <summary>
		/// Adds a new style to the stylesheet.
		/// </summary>
		/// <param name="name">The name of the new style.</param>
		/// <param name="nameOfParent">The name of the parent of the new style.</param>
		public void Add(string name, string nameOfParent)
		{
			// Unlike Add(string), a duplicate name throws here.
			StyleSheetRule rule = m_styles.GetRuleByClassName(name);
			if (rule != null)
				throw new ArgumentException(Resources.StyleException3,
				                            Resources.StyleException5);
			rule = m_styles.GetRuleByClassName(nameOfParent);
			if (rule == null)
				throw new ArgumentException(Resources.StyleException6,
				                            Resources.StyleException7);
			m_styles.Add(name, MivoVia.StyleSheet.DefaultCSSText);
			// The new rule is the last one, so its parent is linked after it is appended.
			m_styles[m_styles.Count - 1].ParentStyleSheetRule = rule;
			OnChanged();
		}

		/// <summary>
		/// Adds a new style to the stylesheet.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int Add(StyleSheetRule value)
		{
			// Raised after the add, so handlers see the collection with the new rule.
			int index = m_styles.Add((object)value);
			OnChanged();
			return index;
		}

		private void OnChanged()
		{
			// A local copy keeps a handler removed on another thread from causing a null call.
			var handler = Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}

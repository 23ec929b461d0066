using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.AR.CSS;

namespace MivoVia
{
	/// <summary>
	/// CSS Style Sheet.
	/// </summary>
	public class StyleSheet : IDisposable, System.Collections.ICollection, System.Collections.IEnumerable, System.Collections.IList
	{
		/// <summary>
		/// Lookups by class name ignore case, so ".Title" and ".title" share one slot and the
		/// second Add(string, string) of either throws.
		/// </summary>
		private System.Collections.Hashtable m_stylesTable = 
			new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default); // HashTable вместо SortedList
		/// <summary>
		/// Keeps insertion order for index access and enumeration; the table gives name lookup.
		/// Every path that changes one collection must keep the other in step.
		/// </summary>
		private ArrayList m_list = new System.Collections.ArrayList();

		public StyleSheet()
		{
		}

		public StyleSheet(bool CreateDefault)
		{
			if (CreateDefault) CreateStandardARStyleSheet();
		}

		//
		// The default CSS style sheet required by the AR.
		//
		void CreateStandardARStyleSheet()
		{
			// The body rule is created first so that the three headings can name it as their
			// parent.
			StyleSheetRule cssStyle = Add(CSSResources.NormalStyle_Name, "");
			cssStyle.FontFamily = CSSResources.NormalStyle_FontFamily;
			// Enum.Parse throws if a resource value does not name a member, so a bad resource
			// stops construction.
			cssStyle.FontStyle = (ddFontStyleTypes)Enum.Parse(typeof(ddFontStyleTypes), CSSResources.NormalStyle_FontStyle);
			cssStyle.TextDecoration = (ddTextDecorationTypes)Enum.Parse(typeof(ddTextDecorationTypes), CSSResources.NormalStyle_FontDecoration);
			cssStyle.FontWeight = (ddFontWeightTypes)Enum.Parse(typeof(ddFontWeightTypes), CSSResources.NormalStyle_FontWeight);
			// Font sizes are parsed with the invariant culture so that a resource value like
			// "10.5" reads the same under every UI culture.
			cssStyle.FontSize = Single.Parse(CSSResources.NormalStyle_FontSize, System.Globalization.CultureInfo.InvariantCulture);
			cssStyle.BackColor = Color.FromName(CSSResources.NormalStyle_BackColor);
			cssStyle.ForeColor = Color.FromName(CSSResources.NormalStyle_ForeColor);
			cssStyle.TextAlign = (ddTextAlignTypes)Enum.Parse(typeof(ddTextAlignTypes), CSSResources.NormalStyle_TextAlignment);
			cssStyle.VerticalAlign = (ddVerticalAlignTypes)Enum.Parse(typeof(ddVerticalAlignTypes), CSSResources.NormalStyle_VerticalAlignment);
			cssStyle.DdCharset = CSSResources.NormalStyle_GdiCharSet;

			StyleSheetRule cssStyleH1 = Add(CSSResources.Heading1Style_Name, "");
			// The headings set only family, size, style and weight; the remaining properties are
			// left to the body rule.
			cssStyleH1.ParentStyleSheetRule = cssStyle;
			cssStyleH1.FontFamily = CSSResources.Heading1Style_FontFamily;
			cssStyleH1.FontSize = Single.Parse(CSSResources.Heading1Style_FontSize, System.Globalization.CultureInfo.InvariantCulture);
			cssStyleH1.FontStyle = (ddFontStyleTypes)Enum.Parse(typeof(ddFontStyleTypes), CSSResources.Heading1Style_FontStyle);
			cssStyleH1.FontWeight = (ddFontWeightTypes)Enum.Parse(typeof(ddFontWeightTypes), CSSResources.Heading1Style_FontWeight);

			StyleSheetRule cssStyleH2 = Add(CSSResources.Heading2Style_Name, "");
			cssStyleH2.ParentStyleSheetRule = cssStyle;
			cssStyleH2.FontFamily = CSSResources.Heading2Style_FontFamily;
			cssStyleH2.FontSize = Single.Parse(CSSResources.Heading2Style_FontSize, System.Globalization.CultureInfo.InvariantCulture);
			cssStyleH2.FontStyle = (ddFontStyleTypes)Enum.Parse(typeof(ddFontStyleTypes), CSSResources.Heading2Style_FontStyle);
			cssStyleH2.FontWeight = (ddFontWeightTypes)Enum.Parse(typeof(ddFontWeightTypes), CSSResources.Heading2Style_FontWeight);

			StyleSheetRule cssStyleH3 = Add(CSSResources.Heading3Style_Name, "");
			cssStyleH3.ParentStyleSheetRule = cssStyle;
			cssStyleH3.FontFamily = CSSResources.Heading3Style_FontFamily;
			cssStyleH3.FontSize = Single.Parse(CSSResources.Heading3Style_FontSize, System.Globalization.CultureInfo.InvariantCulture);
			cssStyleH3.FontStyle = (ddFontStyleTypes)Enum.Parse(typeof(ddFontStyleTypes), CSSResources.Heading3Style_FontStyle);
			cssStyleH3.FontWeight = (ddFontWeightTypes)Enum.Parse(typeof(ddFontWeightTypes), CSSResources.Heading3Style_FontWeight);
		}


		/// <summary>
		/// Adds a new style to the style sheet.
		/// </summary>
		/// <param name="className">CSS class name. Should start with "."</param>
		/// <param name="cssText">A set of CSS attributes of the class. Example: "font-family: Tahoma;font-size:8pt;border-style:solid"</param>
		public StyleSheetRule Add(string className, string cssText)
		{
			return Add(className, cssText, null);
		}

		public StyleSheetRule Add(string className,  string cssText, string parentStyle)
		{
			// A null className throws NullReferenceException here rather than ArgumentException.
			if (string.Empty == className.Trim())
				throw new ArgumentException(GrapeCity.ActiveReports.Resources.CSSException10, GrapeCity.ActiveReports.Resources.CSSException11);
			// Rule text holds declarations only; braces would let it open or close another block.
			// Null text passes both checks.
			if (cssText != null && -1 != cssText.IndexOf('{'))
				throw new ArgumentException(GrapeCity.ActiveReports.Resources.CSSException12, GrapeCity.ActiveReports.Resources.CSSException12);
			if(cssText != null && -1 != cssText.IndexOf('}'))
				throw new ArgumentException(GrapeCity.ActiveReports.Resources.CSSException12, GrapeCity.ActiveReports.Resources.CSSException12);
			StyleSheetRule rule = (parentStyle == null) ? new StyleSheetRule(cssText, className) : new StyleSheetRule(cssText, className, parentStyle);
			// Hashtable.Add throws on a duplicate name before the rule reaches the list, so a
			// failed add leaves both collections unchanged.
			m_stylesTable.Add(className, rule);
			m_list.Add(rule);
			rule.ParentStyleSheet = this;
			return rule;
		}

		/// <summary>
		/// Gets the number of the style sheets defined in this style sheet.
		/// </summary>
		public int Count
		{
			get { return m_list.Count; }
		}

		/// <summary>
		/// Gets and sets the CssStyle by its index.
		/// </summary>
		public StyleSheetRule this[int index]
		{
			get { return (m_list[index] as StyleSheetRule); }
			// The explicit IList indexer below changes only the list, so name lookup can
			// disagree with index access after it is used.
			set
			{
				StyleSheetRule old = m_list[index] as StyleSheetRule;
				if (old != null && m_stylesTable[old.ClassName] == (object)old) m_stylesTable.Remove(old.ClassName);
				m_list[index] = value;
				if (value != null) m_stylesTable[value.ClassName] = value;
			}
		}

		/// <summary>
		/// Gets the CssStyle by its class name.
		/// </summary>
		public StyleSheetRule GetRuleByClassName(string className)
		{
			// A null name falls back to the "Normal" rule; an unknown name returns null.
			return (StyleSheetRule) m_stylesTable[(className == null) ? "Normal" : className] ;
		}

		/// <summary>
		/// Получить CSS правило по имени его класса. Не генерить исключений в случае отсутствия правила.
		/// </summary>
		/// <param name="className">Имя CSS класса</param>
		/// <returns>CSS правило или null</returns>
		internal StyleSheetRule GetRuleByClassNameOrNull(string className)
		{
			// Hashtable throws on a null key, so null is handled before the lookup.
			if (className != null)
				return m_stylesTable[className] as StyleSheetRule;
			else
				return null;
		}

		/// <summary>
		/// Removes the style from the style sheet.
		/// </summary>
		/// <param name="className">Name of the class</param>
		public void RemoveRule(string className)
		{
			// The list entry is found through the table first, so this order matters; swapping the
			// two lines would leave the rule in the list.
			m_list.Remove(m_stylesTable[className]);
			m_stylesTable.Remove(className);
		}

		/// <summary>
		/// Removes all styles from the style sheet.
		/// </summary>
		public void Clear()
		{
			m_stylesTable.Clear();
			m_list.Clear();
		}

		/// <summary>
		/// Releases all resources used by this <see cref="StyleSheet"/>.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_list != null)
				{
					// Each rule is disposed here and again below when it is still in the table, so
					// a rule may receive Dispose twice.
					int count = m_list.Count;
					for (int i = 0; i < count; i++)
					{
						((IDisposable)m_list[i]).Dispose();
					}
					m_list.Clear();
					m_list = null;
				}

				if (m_stylesTable != null)
				{
					// Entries in the table are disposed even when they have left the list.
					foreach (StyleSheetRule rule in m_stylesTable.Values)
					{
						if (rule != null) ((IDisposable)rule).Dispose();
					}
					m_stylesTable.Clear();
					m_stylesTable = null;
				}
			}

		}

		/// <summary>
		/// Releases all resources used by this <see cref="StyleSheet"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true /*disposing*/);
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get { return false; }
		}

		public void CopyTo(Array array, int index)
		{
			m_list.CopyTo(array, index);
		}

		public object SyncRoot
		{
			// Callers cannot lock on this null value; the collection gives no synchronization.
			get { return null; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		#endregion

		#region IList Members

		public bool IsReadOnly
		{
			get { return false; }
		}

		object System.Collections.IList.this[int index]
		{
			get { return m_list[index]; }
			set { m_list[index] = value; }
		}


		public void RemoveAt(int index)
		{
			StyleSheetRule rule = m_list[index] as StyleSheetRule;
			m_list.RemoveAt(index);
			if (rule != null && m_stylesTable[rule.ClassName] == (object)rule) m_stylesTable.Remove(rule.ClassName);
		}

		public void Insert(int index, object value)
		{
			StyleSheetRule rule = value as StyleSheetRule;
			if (rule != null) m_stylesTable[rule.ClassName] = rule;
			m_list.Insert(index, value);
		}

		public void Remove(object value)
		{
			m_list.Remove(value);
			StyleSheetRule rule = value as StyleSheetRule;
			if (rule != null && m_stylesTable[rule.ClassName] == (object)rule) m_stylesTable.Remove(rule.ClassName);
		}

		public bool Contains(object value)
		{
			return m_list.Contains(value);
		}

		public int IndexOf(object value)
		{
			return m_list.IndexOf(value);
		}

		public int Add(object value)
		{
			StyleSheetRule rule = value as StyleSheetRule;
			if (rule == null)
				return -1;

			// The rule is attached to this sheet before any replacement, including the path that
			// returns -1 only for non-rules.
			rule.ParentStyleSheet = this;

			// A case-insensitive table hit can still miss here, because this scan compares names
			// with case-sensitive CompareTo; the rule is then appended and the list holds two
			// entries for one table key.
			if (m_stylesTable.ContainsKey(rule.ClassName))
			{
				m_stylesTable[rule.ClassName] = rule;

				//
				// Is it the rule with the same name?
				//
				bool exist = false;
				int index = 0;
				foreach (object list_value in m_list)
				{
					if (((StyleSheetRule)list_value).ClassName.CompareTo(rule.ClassName) == 0)
					{
						exist = true;
						break;
					}
					index++;
				}

				if (exist)
				{
					// Replacing in place keeps the old rule's position; the replaced rule is not
					// disposed.
					m_list[index] = rule;
					return index;
				}
				else
					return m_list.Add(rule);
			}
			else
			{
				m_stylesTable.Add(rule.ClassName, rule);
				return m_list.Add(rule);
			}

		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		#endregion

	}

}

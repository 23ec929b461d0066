namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// A CSS style sheet of an HtmlDocument: the user agent's (HtmlParser.DefaultStyles) or an author's
	/// (a style element's text). Written from its callers. It reads rule sets (at-rules are skipped),
	/// each declaration expanded by CssPropertyRegistry; selectors are type, universal, class, id and
	/// attribute selectors ([a], [a=v], [a~=v]), the pseudo-classes link, visited and first-child (the
	/// others never match on a page), the pseudo-elements before, after, first-line and first-letter,
	/// and the descendant, child and adjacent sibling combinators. Names match without regard to case.
	/// </summary>
	internal sealed class UserAgentStyleSheet
	{
		private readonly List<Rule> _rules = new List<Rule>();

		public UserAgentStyleSheet(string cssText, CssStyleSheetType origin)
		{
			Origin = origin;
			string text = Regex.Replace(cssText ?? string.Empty, @"/\*.*?\*/", " ", RegexOptions.Singleline);
			int position = 0;
			while (position < text.Length)
			{
				int open = text.IndexOf('{', position);
				if (open < 0)
				{
					break;
				}
				int close = MatchingBrace(text, open);
				string prelude = text.Substring(position, open - position).Trim();
				string block = text.Substring(open + 1, Math.Max(0, close - open - 1));
				position = close + 1;
				if (prelude.StartsWith("@", StringComparison.Ordinal))
				{
					continue;
				}
				var selectors = prelude.Split(',').Select(s => Selector.Parse(s.Trim())).Where(s => s != null).ToList();
				if (selectors.Count > 0)
				{
					_rules.Add(new Rule(selectors, ParseDeclarations(block, origin)));
				}
			}
		}

		public CssStyleSheetType Origin { get; }

		/// <summary>Reads "name: value [!important]; ..." into longhand declarations (unknown or invalid ones dropped).</summary>
		internal static List<CssDeclaration2> ParseDeclarations(string text, CssStyleSheetType origin)
		{
			var result = new List<CssDeclaration2>();
			foreach (string part in SplitOutside(text, ';'))
			{
				int colon = part.IndexOf(':');
				if (colon <= 0)
				{
					continue;
				}
				string name = part.Substring(0, colon).Trim();
				string value = part.Substring(colon + 1).Trim();
				var priority = PropertyPriority.None;
				var important = Regex.Match(value, @"!\s*important\s*$", RegexOptions.IgnoreCase);
				if (important.Success)
				{
					priority = PropertyPriority.Important;
					value = value.Substring(0, important.Index).Trim();
				}
				if (name.Length > 0 && value.Length > 0)
				{
					result.AddRange(CssPropertyRegistry.CreateDeclarations(name, value, priority, origin).Cast<CssDeclaration2>());
				}
			}
			return result;
		}

		/// <summary>Hands the declarations of the rules whose selectors match the element in the pseudo context to the collector.</summary>
		internal void Collect(StyledElement element, PseudoSelectors pseudoSelector, CssPropertyResolverBase collector)
		{
			foreach (var rule in _rules)
			{
				foreach (var selector in rule.Selectors)
				{
					if (selector.PseudoElement == pseudoSelector && selector.Matches(element))
					{
						foreach (var declaration in rule.Declarations)
						{
							collector.CollectProperty(declaration.Name, selector.Specificity, CssValueItem.GetCssValue(declaration.Value), declaration.Origin, declaration.Priority);
						}
					}
				}
			}
		}

		internal PseudoSelectors MatchPseudoElements(StyledElement element)
		{
			var result = PseudoSelectors.None;
			foreach (var rule in _rules)
			{
				foreach (var selector in rule.Selectors)
				{
					if (selector.PseudoElement != PseudoSelectors.None && selector.Matches(element))
					{
						result |= selector.PseudoElement;
					}
				}
			}
			return result;
		}

		private static int MatchingBrace(string text, int open)
		{
			int depth = 0;
			for (int i = open; i < text.Length; i++)
			{
				if (text[i] == '{')
				{
					depth++;
				}
				else if (text[i] == '}' && --depth == 0)
				{
					return i;
				}
			}
			return text.Length;
		}

		/// <summary>Splits at the separator where it stands outside quotes and parentheses.</summary>
		private static IEnumerable<string> SplitOutside(string text, char separator)
		{
			var part = new StringBuilder();
			char quote = '\0';
			int depth = 0;
			foreach (char c in text ?? string.Empty)
			{
				if (quote != '\0')
				{
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '"' || c == '\'')
				{
					quote = c;
				}
				else if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
				}
				else if (c == separator && depth <= 0)
				{
					yield return part.ToString();
					part.Clear();
					continue;
				}
				part.Append(c);
			}
			yield return part.ToString();
		}

		private sealed class Rule
		{
			public Rule(List<Selector> selectors, List<CssDeclaration2> declarations)
			{
				Selectors = selectors;
				Declarations = declarations;
			}

			public List<Selector> Selectors { get; }

			public List<CssDeclaration2> Declarations { get; }
		}

		/// <summary>A compound selector and the combinator that joins it to the one on its left.</summary>
		private sealed class Compound
		{
			public string Type;
			public readonly List<Func<XmlElement, bool>> Conditions = new List<Func<XmlElement, bool>>();
			public char Combinator;
		}

		private sealed class Selector
		{
			private static readonly Regex Token = new Regex(@"\G(?:(?<ws>\s*(?<comb>[>+~])\s*|\s+)|(?<type>\*|[A-Za-z_][\w-]*)|\.(?<class>[\w-]+)|#(?<id>[\w-]+)|\[\s*(?<attr>[\w-]+)\s*(?:(?<op>[~|^$*]?=)\s*(?:""(?<val>[^""]*)""|'(?<val>[^']*)'|(?<val>[^\]\s]*))\s*)?\]|::?(?<pseudo>[\w-]+))", RegexOptions.Compiled);

			private readonly List<Compound> _compounds = new List<Compound>();

			public PseudoSelectors PseudoElement { get; private set; }

			public int Specificity { get; private set; }

			public static Selector Parse(string text)
			{
				if (text.Length == 0)
				{
					return null;
				}
				var selector = new Selector();
				var compound = new Compound();
				bool empty = true;
				int position = 0;
				while (position < text.Length)
				{
					var m = Token.Match(text, position);
					if (!m.Success || m.Length == 0)
					{
						return null;
					}
					position += m.Length;
					if (m.Groups["ws"].Success)
					{
						if (!empty)
						{
							selector._compounds.Add(compound);
							compound = new Compound();
							empty = true;
						}
						compound.Combinator = m.Groups["comb"].Success ? m.Groups["comb"].Value[0] : ' ';
						continue;
					}
					empty = false;
					if (m.Groups["type"].Success)
					{
						if (m.Groups["type"].Value != "*")
						{
							compound.Type = m.Groups["type"].Value;
							selector.Specificity += 1;
						}
					}
					else if (m.Groups["class"].Success)
					{
						string name = m.Groups["class"].Value;
						compound.Conditions.Add(e => e.GetAttribute("class").Split(' ', '\t', '\n', '\r').Contains(name, StringComparer.OrdinalIgnoreCase));
						selector.Specificity += 10;
					}
					else if (m.Groups["id"].Success)
					{
						string id = m.Groups["id"].Value;
						compound.Conditions.Add(e => string.Equals(e.GetAttribute("id"), id, StringComparison.OrdinalIgnoreCase));
						selector.Specificity += 100;
					}
					else if (m.Groups["attr"].Success)
					{
						compound.Conditions.Add(Attribute(m.Groups["attr"].Value, m.Groups["op"].Value, m.Groups["val"].Value));
						selector.Specificity += 10;
					}
					else
					{
						string pseudo = m.Groups["pseudo"].Value.ToLowerInvariant();
						switch (pseudo)
						{
							case "before": selector.PseudoElement = PseudoSelectors.Before; selector.Specificity += 1; break;
							case "after": selector.PseudoElement = PseudoSelectors.After; selector.Specificity += 1; break;
							case "first-line": selector.PseudoElement = PseudoSelectors.FirstLine; selector.Specificity += 1; break;
							case "first-letter": selector.PseudoElement = PseudoSelectors.FirstLetter; selector.Specificity += 1; break;
							case "link":
							case "visited":
								compound.Conditions.Add(e => e.LocalName.Equals("a", StringComparison.OrdinalIgnoreCase) && e.HasAttribute("href"));
								selector.Specificity += 10;
								break;
							case "first-child":
								compound.Conditions.Add(e => e.PreviousSibling == null || !(e.ParentNode?.ChildNodes.Cast<XmlNode>().TakeWhile(n => n != e).Any(n => n is XmlElement) ?? false));
								selector.Specificity += 10;
								break;
							default:
								compound.Conditions.Add(e => false);
								selector.Specificity += 10;
								break;
						}
					}
				}
				if (empty)
				{
					return selector._compounds.Count > 0 && compound.Combinator == ' ' ? selector : null;
				}
				selector._compounds.Add(compound);
				return selector;
			}

			private static Func<XmlElement, bool> Attribute(string name, string op, string value)
			{
				switch (op)
				{
					case "=": return e => e.HasAttribute(name) && string.Equals(e.GetAttribute(name), value, StringComparison.OrdinalIgnoreCase);
					case "~=": return e => e.GetAttribute(name).Split(' ').Contains(value);
					case "|=": return e => e.GetAttribute(name) == value || e.GetAttribute(name).StartsWith(value + "-", StringComparison.Ordinal);
					case "^=": return e => value.Length > 0 && e.GetAttribute(name).StartsWith(value, StringComparison.Ordinal);
					case "$=": return e => value.Length > 0 && e.GetAttribute(name).EndsWith(value, StringComparison.Ordinal);
					case "*=": return e => value.Length > 0 && e.GetAttribute(name).Contains(value);
					default: return e => e.HasAttribute(name);
				}
			}

			public bool Matches(XmlElement element)
			{
				return Matches(element, _compounds.Count - 1);
			}

			private bool Matches(XmlElement element, int index)
			{
				var compound = _compounds[index];
				if (compound.Type != null && !string.Equals(element.LocalName, compound.Type, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				if (!compound.Conditions.All(c => c(element)))
				{
					return false;
				}
				if (index == 0)
				{
					return true;
				}
				switch (compound.Combinator)
				{
					case '>':
						return element.ParentNode is XmlElement parent && Matches(parent, index - 1);
					case '+':
					case '~':
						for (var sibling = element.PreviousSibling; sibling != null; sibling = sibling.PreviousSibling)
						{
							if (sibling is XmlElement previous)
							{
								if (Matches(previous, index - 1))
								{
									return true;
								}
								if (compound.Combinator == '+')
								{
									return false;
								}
							}
						}
						return false;
					default:
						for (var ancestor = element.ParentNode as XmlElement; ancestor != null; ancestor = ancestor.ParentNode as XmlElement)
						{
							if (Matches(ancestor, index - 1))
							{
								return true;
							}
						}
						return false;
				}
			}
		}
	}
}

/*
 * Resolves CSS property values for an HTML element, falling back to HTML presentation attributes
 * such as align, bgcolor, border and nowrap. GetPropertyCssValue caches results in one dictionary
 * per pseudo context and calls ResolvePropertyValue on a miss. Collecting a property, setting
 * property values or changing PseudoContext clears every cache first, so later reads recompute
 * against the new declarations.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class HtmlStyleResolver : CssStyleBase
	{
		public HtmlStyleResolver(XmlElement elm) : base(elm)
		{
		}

		public override void CollectProperty(string name, int specificity, CssValue cssValue,
			CssStyleSheetType origin, PropertyPriority priority)
		{
			// A new declaration can change any resolved value, so all cached results are dropped.
			// The two pseudo-element caches may still be null, hence the null-conditional calls.
			_cssValues.Clear();
			_firstLineCssValues?.Clear();
			_firstLetterCssValues?.Clear();

			base.CollectProperty(name, specificity, cssValue, origin, priority);
		}

		public override void SetPropertyCssValues(string propertyName, string value)
		{
			_cssValues.Clear();
			_firstLineCssValues?.Clear();
			_firstLetterCssValues?.Clear();

			base.SetPropertyCssValues(propertyName, value);
		}

		public override PseudoSelectors PseudoContext
		{
			get { return base.PseudoContext; }
			protected set
			{
				// Cached values depend on the pseudo context, so switching it discards them before
				// the base setter runs.
				_cssValues.Clear();
				_firstLineCssValues?.Clear();
				_firstLetterCssValues?.Clear();

				base.PseudoContext = value;
			}
		}

		public override ICssValueBase GetPropertyCssValue(string propertyName)
		{
			ICssValueBase result;
			// None, FirstLine and FirstLetter each have their own cache, and the last two are
			// created on first use. Any other context is resolved on every call without caching.
			switch (PseudoContext)
			{
				case PseudoSelectors.None:
				{
					if (!_cssValues.TryGetValue(propertyName, out result))
					{
						return _cssValues[propertyName] = ResolvePropertyValue(propertyName);
					}
					return result;
				}
				case PseudoSelectors.FirstLine:
				{
					if (_firstLineCssValues == null)
					{
						_firstLineCssValues = new Dictionary<string, ICssValueBase>();
					}
					if (_firstLineCssValues.TryGetValue(propertyName, out result))
					{
						return result;
					}
					return _firstLineCssValues[propertyName] = ResolvePropertyValue(propertyName);
				}
				case PseudoSelectors.FirstLetter:
				{
					if (_firstLetterCssValues == null)
					{
						_firstLetterCssValues = new Dictionary<string, ICssValueBase>();
					}
					if (_firstLetterCssValues.TryGetValue(propertyName, out result))
					{
						return result;
					}
					return _firstLetterCssValues[propertyName] = ResolvePropertyValue(propertyName);
				}
				default:
				{
					return ResolvePropertyValue(propertyName);
				}
			}
		}

		private ICssValueBase ResolvePropertyValue(string propertyName)
		{
			// These five properties skip every attribute fallback below and resolve only through
			// the base class.
			switch (propertyName)
			{
				case "font-family":
				case "font-weight":
				case "font-style":
				case "text-decoration":
				case "background-image":
				{
					return base.GetPropertyCssValue(propertyName);
				}
			}
			// Attribute fallbacks apply only when dpq holds no entry for the property with a
			// nonzero value type, so an explicit CSS declaration wins.
			if (!HasDeclaredValue(propertyName))
			{
				// For example, a table with align="right" yields float right. An align of "center"
				// is not turned into a float and falls through to the later checks.
				if (dpp.Name == "table" && propertyName == "float" && dpp.HasAttribute("align"))
				{
					string attribute = dpp.GetAttribute("align");
					if (!string.IsNullOrEmpty(attribute) && attribute != "center")
					{
						return CssValue.GetCssValue(attribute);
					}
				}
				if (dpp.Name == "img")
				{
					// On img, align="left" or "right" maps only to float, and align="top",
					// "middle" or "bottom" maps only to vertical-align. Any other align value
					// falls through.
					if (propertyName == "float" || propertyName == "vertical-align")
					{
						if (dpp.HasAttribute("align"))
						{
							string attribute2 = dpp.GetAttribute("align");
							if (
								!string.IsNullOrEmpty(attribute2)
								&& (attribute2 == "left" || attribute2 == "right")
								&& propertyName == "float")
							{
								return (attribute2 == "left") ? Left : Right;
							}
							if ((attribute2 == "top" ||attribute2 == "middle" ||attribute2 == "bottom")
								&& propertyName == "vertical-align")
							{
								return (attribute2 == "top") ? Top
									:
									(attribute2 == "bottom") ? Bottom : Middle;
							}
						}
					}
				}
				// Generic mapping through _attributeMap: bgcolor="#ccc" becomes background-color,
				// and border="2" becomes each border-*-width. An empty attribute is ignored.
				if (_attributeMap.TryGetValue(propertyName, out var value) && dpp.HasAttribute(value))
				{
					string attribute3 = dpp.GetAttribute(value);
					if (!string.IsNullOrEmpty(attribute3))
					{
						return CssValue.GetCssValue(attribute3);
					}
				}
				if (propertyName.Equals("white-space", StringComparison.InvariantCultureIgnoreCase) &&
					dpp.HasAttribute("nowrap"))
				{
					return NoWrap;
				}
				// Each side's border style becomes solid when border is present and not "0", or
				// when bordercolor is non-empty. So border="0" alone leaves the style to the base
				// class.
				if ((propertyName.Equals("border-top-style", StringComparison.InvariantCultureIgnoreCase) ||
						propertyName.Equals("border-left-style", StringComparison.InvariantCultureIgnoreCase) ||
						propertyName.Equals("border-right-style", StringComparison.InvariantCultureIgnoreCase) ||
						propertyName.Equals("border-bottom-style", StringComparison.InvariantCultureIgnoreCase)) &&
					((dpp.HasAttribute("border") && dpp.GetAttribute("border") != "0") ||
						(dpp.HasAttribute("bordercolor") &&
							!string.IsNullOrEmpty(dpp.GetAttribute("bordercolor")))))
				{
					return Solid;
				}
			}
			// These list checks sit outside the declared-value test, so an ol or ul type attribute
			// overrides declared CSS. An unknown ol type such as "x" maps to null and falls back
			// to the base value.
			if (propertyName.Equals("list-style-type", StringComparison.InvariantCultureIgnoreCase)
				&& dpp.Name == "ol" && dpp.HasAttribute("type"))
			{
				string text = MapOrderedListType(dpp.GetAttribute("type"));
				if (text != null)
				{
					return CssValue.GetCssValue(text);
				}
			}
			if (propertyName.Equals("list-style-type", StringComparison.InvariantCultureIgnoreCase)
				&& dpp.Name == "ul" && dpp.HasAttribute("type"))
			{
				return CssValue.GetCssValue(dpp.GetAttribute("type"));
			}
			return base.GetPropertyCssValue(propertyName);
		}

		private string MapOrderedListType(string type)
		{
#pragma warning disable CSE0006
			switch (type)
			{
				case "A":
				{
					return "upper-alpha";
				}
				case "a":
				{
					return "lower-alpha";
				}
				case "1":
				{
					return "decimal";
				}
				case "I":
				{
					return "upper-roman";
				}
				case "i":
				{
					return "lower-roman";
				}
			}
#pragma warning restore CSE0006
			return null;
		}

		private bool HasDeclaredValue(string propertyName)
		{
			return dpq.TryGetValue(propertyName, out var value) &&
				value.CssValue.CssValueType != 0;
		}

		/// <summary>
		/// Maps a CSS property name to the HTML attribute consulted for it; several border
		/// properties share one attribute.
		/// </summary>
		private static readonly IDictionary<string, string> _attributeMap = new Dictionary<string, string>
		{
			{"text-align", "align"},
			{"vertical-align", "valign"},
			{"width", "width"},
			{"height", "height"},
			{"background-color", "bgcolor"},
			{"padding", "cellpadding"},
			{"border-spacing", "cellspacing"},
			{"border-top-width", "border"},
			{"border-bottom-width", "border"},
			{"border-left-width", "border"},
			{"border-right-width", "border"},
			{"border-top-color", "bordercolor"},
			{"border-bottom-color", "bordercolor"},
			{"border-left-color", "bordercolor"},
			{"border-right-color", "bordercolor"}
		};

		private static readonly CssValue Left = new CssValue(CssValueType.Custom, "left");

		private static readonly CssValue Right = new CssValue(CssValueType.Custom, "right");

		private static readonly CssValue Top = new CssValue(CssValueType.Custom, "top");

		private static readonly CssValue Middle = new CssValue(CssValueType.Custom, "middle");

		private static readonly CssValue Bottom = new CssValue(CssValueType.Custom, "bottom");

		private static readonly CssValue NoWrap = new CssValue(CssValueType.Custom, "nowrap");

		private static readonly CssValue Solid = new CssValue(CssValueType.Custom, "solid");

		/// <summary>
		/// Cache for PseudoSelectors.None, allocated eagerly, unlike the two pseudo-element caches,
		/// which start as null.
		/// </summary>
		private readonly IDictionary<string, ICssValueBase> _cssValues = new Dictionary<string, ICssValueBase>();

		private IDictionary<string, ICssValueBase> _firstLineCssValues;

		private IDictionary<string, ICssValueBase> _firstLetterCssValues;
	}
}

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// An element of an HtmlDocument with its CSS style (written from its callers: the boxes read its
	/// computed style and its pseudo-elements, StyleResolver sets collapsed margins on it).
	/// </summary>
	internal class StyledElement : XmlElement
	{
		private HtmlCssPropertyResolver _style;
		private PseudoSelectors _pseudoElements;
		private bool _pseudoElementsMatched;
		private Dictionary<PseudoSelectors, StyledElement> _pseudoParents;

		internal StyledElement(string prefix, string localName, string namespaceURI, HtmlDocument document)
			: base(prefix, localName, namespaceURI, document)
		{
		}

		/// <summary>
		/// The pseudo-elements (before, after, first-letter, first-line) that a style sheet rule gives
		/// this element, and those handed down to it from its parent.
		/// </summary>
		public PseudoSelectors PseudoElements
		{
			get
			{
				if (!_pseudoElementsMatched)
				{
					_pseudoElementsMatched = true;
					_pseudoElements |= (OwnerDocument as HtmlDocument)?.MatchPseudoElements(this) ?? PseudoSelectors.None;
				}
				return _pseudoElements;
			}
			set
			{
				_pseudoElements = value;
			}
		}

		/// <summary>The element whose pseudo-element rules (e.g. first-letter) this element takes on.</summary>
		public void SetPseudoParent(PseudoSelectors pseudoSelector, StyledElement parent)
		{
			if (_pseudoParents == null)
			{
				_pseudoParents = new Dictionary<PseudoSelectors, StyledElement>();
			}
			_pseudoParents[pseudoSelector] = parent;
			_style = null;
		}

		/// <summary>The element's style: what the cascade declares for it.</summary>
		public ICssStyleDeclaration Style => GetComputedStyle(PseudoSelectors.None);

		public ICssStyleDeclaration GetComputedStyle(PseudoSelectors pseudoSelector)
		{
			if (_style == null)
			{
				_style = new HtmlCssPropertyResolver(this);
			}
			return _style.InContext(pseudoSelector);
		}

		public string GetComputedStringValue(string propertyName, PseudoSelectors pseudoSelector)
		{
			return GetComputedStyle(pseudoSelector).GetPropertyValue(propertyName);
		}

		public void SetPropertyCssValues(string propertyName, string cssValues)
		{
			GetComputedStyle(PseudoSelectors.None);
			_style.SetPropertyCssValues(propertyName, cssValues);
		}

		/// <summary>Hands the declarations that apply to this element in a pseudo context to its cascade.</summary>
		internal void CollectStyles(CssPropertyResolverBase collector, PseudoSelectors pseudoSelector)
		{
			var document = OwnerDocument as HtmlDocument;
			if (document == null)
			{
				return;
			}
			StyledElement parent;
			if (_pseudoParents != null && _pseudoParents.TryGetValue(pseudoSelector, out parent))
			{
				document.CollectStyles(parent, pseudoSelector, collector);
			}
			document.CollectStyles(this, pseudoSelector, collector);
		}
	}
}

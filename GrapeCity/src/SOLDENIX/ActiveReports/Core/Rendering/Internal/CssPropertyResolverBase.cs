namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// The CSS cascade of one element of an HtmlDocument (written from its callers: HtmlCssPropertyResolver
	/// derives from it, StyledElement hands it out as the element's computed style). The declarations
	/// that match the element are collected once per pseudo context, the winner of each property kept in
	/// DeclaredStyles; a property with no declaration inherits from the parent element (or, in a pseudo
	/// context, from the element itself) when the property registry says it is inherited, else it takes
	/// the registry's initial value. Numbers, lengths and the size and weight keywords are given as
	/// CssLengthValue, resolved against the element.
	/// </summary>
	internal abstract class CssPropertyResolverBase : ICssStyleDeclaration
	{
		private static readonly HashSet<string> KeywordLengths = new HashSet<string> { "font-size", "font-weight", "border-top-width", "border-right-width", "border-bottom-width", "border-left-width", "letter-spacing", "word-spacing" };

		private readonly Dictionary<PseudoSelectors, Dictionary<string, CssDeclaration>> _declared = new Dictionary<PseudoSelectors, Dictionary<string, CssDeclaration>>();
		private PseudoSelectors _pseudoContext;

		protected CssPropertyResolverBase(XmlElement xmlElement)
		{
			ElementNode = xmlElement;
		}

		protected XmlElement ElementNode { get; }

		public virtual PseudoSelectors PseudoContext
		{
			get => _pseudoContext;
			protected set => _pseudoContext = value;
		}

		/// <summary>The winning declaration of each property in the present pseudo context.</summary>
		protected IDictionary<string, CssDeclaration> DeclaredStyles
		{
			get
			{
				Dictionary<string, CssDeclaration> declared;
				if (!_declared.TryGetValue(PseudoContext, out declared))
				{
					_declared[PseudoContext] = new Dictionary<string, CssDeclaration>();
					(ElementNode as StyledElement)?.CollectStyles(this, PseudoContext);
					declared = _declared[PseudoContext];
				}
				return declared;
			}
		}

		/// <summary>Turns to the pseudo context asked for and gives this style.</summary>
		internal ICssStyleDeclaration InContext(PseudoSelectors pseudoContext)
		{
			if (PseudoContext != pseudoContext)
			{
				PseudoContext = pseudoContext;
			}
			return this;
		}

		/// <summary>
		/// Keeps the declaration when it ranks at least as high as the one held (origin and importance,
		/// then specificity; of equal ones the later wins).
		/// </summary>
		public virtual void CollectProperty(string propertyName, int specificity, CssValueItem propertyValue, CssStyleSheetType source, PropertyPriority priority)
		{
			var declared = _declared[PseudoContext];
			var candidate = new CssDeclaration(propertyName, propertyValue, specificity, source, priority);
			CssDeclaration held;
			if (!declared.TryGetValue(propertyName, out held) || candidate.Rank > held.Rank || (candidate.Rank == held.Rank && specificity >= held.Specificity))
			{
				declared[propertyName] = candidate;
			}
		}

		/// <summary>Sets a property (a shorthand sets its longhands) over what the style sheets declare.</summary>
		public virtual void SetPropertyCssValues(string propertyName, string cssValues)
		{
			var declared = DeclaredStyles;
			foreach (CssDeclaration2 declaration in CssPropertyRegistry.CreateDeclarations(propertyName, cssValues, PropertyPriority.None, CssStyleSheetType.Author))
			{
				declared[declaration.Name] = new CssDeclaration(declaration.Name, CssValueItem.GetCssValue(declaration.Value), int.MaxValue, declaration.Origin, declaration.Priority);
			}
		}

		public virtual ICssValue GetPropertyCssValue(string propertyName)
		{
			CssDeclaration declared;
			if (DeclaredStyles.TryGetValue(propertyName, out declared) && declared.CssValue.CssValueType != CssValueType.Inherit)
			{
				return ComputedValue(propertyName, declared.CssValue);
			}
			var registry = CssPropertyRegistry.Instance;
			string initial = registry.GetDefaultValue(propertyName);
			if (declared == null && initial == null)
			{
				return null;
			}
			if (declared != null || registry.IsInherited(propertyName))
			{
				var inherited = InheritedValue(propertyName);
				if (inherited != null)
				{
					return inherited;
				}
			}
			return initial == null ? null : ComputedValue(propertyName, CssValueItem.GetCssValue(initial));
		}

		private ICssValue InheritedValue(string propertyName)
		{
			if (PseudoContext != PseudoSelectors.None)
			{
				var context = PseudoContext;
				PseudoContext = PseudoSelectors.None;
				try
				{
					return GetPropertyCssValue(propertyName);
				}
				finally
				{
					PseudoContext = context;
				}
			}
			return (ElementNode.ParentNode as StyledElement)?.GetComputedStyle(PseudoSelectors.None).GetPropertyCssValue(propertyName);
		}

		private ICssValue ComputedValue(string propertyName, CssValueItem value)
		{
			var number = value as CssNumericValue;
			if (number == null || number is CssLengthValue)
			{
				return value;
			}
			switch (number.PrimitiveType)
			{
				case CssPrimitiveType.String:
				case CssPrimitiveType.RgbColor:
					return value;
				case CssPrimitiveType.Ident:
					return KeywordLengths.Contains(propertyName) ? new CssLengthValue(number, propertyName, ElementNode) : value;
				default:
					return new CssLengthValue(number, propertyName, ElementNode);
			}
		}

		public string GetPropertyValue(string propertyName)
		{
			return GetPropertyCssValue(propertyName)?.CssText;
		}

		public PropertyPriority GetPropertyPriority(string propertyName)
		{
			CssDeclaration declared;
			return DeclaredStyles.TryGetValue(propertyName, out declared) ? declared.Priority : PropertyPriority.None;
		}

		public ICssProperty GetProperty(string propertyName)
		{
			CssDeclaration declared;
			return DeclaredStyles.TryGetValue(propertyName, out declared) ? declared : null;
		}

		public bool ContainsProperty(string propertyName)
		{
			return DeclaredStyles.ContainsKey(propertyName);
		}

		public ICssRule ParentRule => null;

		public string CssText => string.Join(" ", DeclaredStyles.Values.Select(d => d.Name + ": " + d.Value + (d.Priority == PropertyPriority.Important ? " !important;" : ";")));

		public IEnumerable<string> PropertyNames => DeclaredStyles.Keys;
	}
}
